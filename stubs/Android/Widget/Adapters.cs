// Stand-in of Android.Widget's adapters (IAdapter, IListAdapter, ISpinnerAdapter, BaseAdapter, BaseAdapter<T>, ArrayAdapter<T>, ISectionIndexer) for the device host.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Views;

namespace Android.Widget
{
    public interface IAdapter
    {
        int Count { get; }
        Java.Lang.Object GetItem(int position);
        View GetView(int position, View convertView, ViewGroup parent);
    }

    public interface IListAdapter : IAdapter
    {
        bool IsEnabled(int position);
    }

    public interface ISpinnerAdapter : IAdapter
    {
    }

    public interface ISectionIndexer
    {
        int GetPositionForSection(int sectionIndex);
        int GetSectionForPosition(int position);
        Java.Lang.Object[] GetSections();
    }

    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter, ISpinnerAdapter
    {
        protected BaseAdapter()
        {
        }

        public abstract int Count { get; }

        public abstract Java.Lang.Object GetItem(int position);

        public abstract long GetItemId(int position);

        public abstract View GetView(int position, View convertView, ViewGroup parent);

        public virtual bool IsEnabled(int position)
        {
            return true;
        }

    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        protected BaseAdapter()
        {
        }

        public abstract T this[int position] { get; }

        public override Java.Lang.Object GetItem(int position)
        {
            return JavaValue.Wrap(this[position]);
        }
    }

    public class ArrayAdapter<T> : BaseAdapter<T>
    {
        private readonly Context context;
        private readonly int resource;
        private readonly List<T> objects;

        public ArrayAdapter(Context context, int textViewResourceId, T[] objects) : this(context, textViewResourceId, (IList<T>)objects)
        {
        }

        public ArrayAdapter(Context context, int textViewResourceId, IList<T> objects)
        {
            this.context = context;
            resource = textViewResourceId;
            this.objects = objects.ToList();
        }

        public override T this[int position]
        {
            get { return objects[position]; }
        }

        public override int Count
        {
            get { return objects.Count; }
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // Android requires the inflated view to be a TextView and throws IllegalStateException
            // when it is not; here the first TextView found in the view's tree is used instead,
            // and the text is skipped when there is none.
            View view = convertView ?? LayoutInflater.From(context).Inflate(resource, parent, false);
            var text = view as TextView ?? view.Descendants().OfType<TextView>().FirstOrDefault();
            if (text != null)
            {
                text.Text = Convert.ToString(objects[position]);
            }
            return view;
        }
    }

    // Wraps a .NET value handed to Java APIs (adapter items) so ToString and Equals keep the value's.
    internal static class JavaValue
    {
        internal static Java.Lang.Object Wrap(object value)
        {
            if (value == null)
            {
                return null;
            }
            var java = value as Java.Lang.Object;
            if (java != null)
            {
                return java;
            }
            var text = value as string;
            if (text != null)
            {
                return new Java.Lang.String(text);
            }
            return new Holder(value);
        }

        private sealed class Holder : Java.Lang.Object
        {
            private readonly object value;

            internal Holder(object value)
            {
                this.value = value;
            }

            public override string ToString()
            {
                return Convert.ToString(value);
            }

            public override bool Equals(object obj)
            {
                var other = obj as Holder;
                return other != null ? Equals(value, other.value) : Equals(value, obj);
            }

            public override int GetHashCode()
            {
                return value.GetHashCode();
            }
        }
    }
}
