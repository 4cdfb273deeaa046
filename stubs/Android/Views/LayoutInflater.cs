// Stand-in of Android.Views.LayoutInflater for the device host: builds view objects from the app's layout XML (Resources/layout/NAME.xml).
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using Android.Content;
using Android.Host;
using Android.Widget;

namespace Android.Views
{
    public abstract class LayoutInflater : Java.Lang.Object
    {
        private static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";

        private static readonly Dictionary<string, Func<Context, View>> Factories = new Dictionary<string, Func<Context, View>>
        {
            { "View", c => new View(c) },
            { "LinearLayout", c => new LinearLayout(c) },
            { "RelativeLayout", c => new RelativeLayout(c) },
            { "FrameLayout", c => new FrameLayout(c) },
            { "ScrollView", c => new ScrollView(c) },
            { "HorizontalScrollView", c => new ScrollView(c) },
            { "TableLayout", c => new TableLayout(c) },
            { "TableRow", c => new TableRow(c) },
            { "TextView", c => new TextView(c) },
            { "EditText", c => new EditText(c) },
            { "Button", c => new Button(c) },
            { "ImageButton", c => new ImageButton(c) },
            { "ImageView", c => new ImageView(c) },
            { "CheckBox", c => new CheckBox(c) },
            { "RadioButton", c => new RadioButton(c) },
            { "RadioGroup", c => new RadioGroup(c) },
            { "Switch", c => new Switch(c) },
            { "ListView", c => new ListView(c) },
            { "Spinner", c => new Spinner(c) },
            { "SeekBar", c => new SeekBar(c) },
            { "ProgressBar", c => new ProgressBar(c) },
            { "WebView", c => new Android.Webkit.WebView(c) },
            { "android.support.v7.widget.Toolbar", c => new Android.Support.V7.Widget.Toolbar(c) },
            { "android.support.v7.widget.RecyclerView", c => new Android.Support.V7.Widget.RecyclerView(c) },
            { "android.support.v7.widget.CardView", c => new Android.Support.V7.Widget.CardView(c) },
            { "android.support.v4.widget.DrawerLayout", c => new Android.Support.V4.Widget.DrawerLayout(c) },
        };

        protected LayoutInflater(Context context)
        {
            Context = context;
        }

        public virtual Context Context { get; private set; }

        public static LayoutInflater From(Context context)
        {
            return new DeviceLayoutInflater(context);
        }

        public static LayoutInflater FromContext(Context context)
        {
            return From(context);
        }

        public virtual View Inflate(int resource, ViewGroup root)
        {
            return Inflate(resource, root, root != null);
        }

        public virtual View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            string name = Device.Name(resource);
            string path = name == null ? null : Device.ResourcePath("layout", name + ".xml");
            if (path == null || !File.Exists(path))
            {
                throw new Android.Content.Res.Resources.NotFoundException("Resource ID #0x" + resource.ToString("x") + (name == null ? "" : " (layout " + name + ": no file " + path + ")"));
            }
            XElement element = XDocument.Load(path).Root;
            // Build ignores the parent it is given, so even with attachToRoot false the inflated
            // view gets no layout parameters from root, unlike Android, which builds them from
            // root.
            View view = Build(element, root as View);
            if (root != null && attachToRoot)
            {
                root.AddView(view);
                return root;
            }
            return view;
        }

        private View Build(XElement element, View parent)
        {
            string tag = element.Name.LocalName;
            Func<Context, View> factory;
            if (!Factories.TryGetValue(tag, out factory))
            {
                string shortName = tag.Substring(tag.LastIndexOf('.') + 1);
                if (!Factories.TryGetValue(shortName, out factory))
                {
                    // An unknown tag becomes a LinearLayout if it has child elements and a plain
                    // View otherwise; Android throws InflateException for a class it cannot find.
                    // Tags such as merge and include take this path as well, where Android merges
                    // children into root or inflates the included layout.
                    factory = element.HasElements ? (Func<Context, View>)(c => new LinearLayout(c)) : c => new View(c);
                }
            }
            View view = factory(Context);
            // Only id, visibility, enabled, layout_gravity, text, hint and checked are read;
            // Android also applies sizes, margins, padding, styles and every other attribute,
            // which this stub ignores.
            string id = (string)element.Attribute(AndroidNs + "id");
            if (id != null)
            {
                view.Id = Device.Id("Id", id.Substring(id.IndexOf('/') + 1));
            }
            string visibility = (string)element.Attribute(AndroidNs + "visibility");
            if (visibility == "invisible")
            {
                view.Visibility = ViewStates.Invisible;
            }
            else if (visibility == "gone")
            {
                view.Visibility = ViewStates.Gone;
            }
            if ((string)element.Attribute(AndroidNs + "enabled") == "false")
            {
                view.Enabled = false;
            }
            view.DrawerGravity = (string)element.Attribute(AndroidNs + "layout_gravity");
            var textView = view as TextView;
            if (textView != null)
            {
                string text = (string)element.Attribute(AndroidNs + "text");
                if (text != null)
                {
                    textView.SetTextQuietly(Device.Text(text));
                }
                string hint = (string)element.Attribute(AndroidNs + "hint");
                if (hint != null)
                {
                    textView.Hint = Device.Text(hint);
                }
            }
            var compound = view as CompoundButton;
            if (compound != null && (string)element.Attribute(AndroidNs + "checked") == "true")
            {
                compound.SetCheckedQuietly(true);
            }
            var group = view as ViewGroup;
            if (group != null)
            {
                foreach (XElement child in element.Elements())
                {
                    group.AddView(Build(child, group));
                }
            }
            return view;
        }

        private sealed class DeviceLayoutInflater : LayoutInflater
        {
            internal DeviceLayoutInflater(Context context) : base(context)
            {
            }
        }
    }
}
