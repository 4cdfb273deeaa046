// Stand-in of Android.Widget.TextView (with its text watchers) for the device host.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Text;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public class TextView : View
    {
        private string text = string.Empty;
        private readonly List<ITextWatcher> watchers = new List<ITextWatcher>();

        public TextView(Context context) : base(context)
        {
        }

        public event EventHandler<TextChangedEventArgs> TextChanged;

        public string Text
        {
            get { return text; }
            set { ChangeText(value ?? string.Empty); }
        }

        public virtual string Hint { get; set; }

        public virtual float TextSize { get; set; } = 14;

        public virtual GravityFlags Gravity { get; set; }

        /// <summary>
        /// The buffer type is ignored and the text is stored as plain text.
        /// </summary>
        public void SetText(string text, BufferType type)
        {
            Text = text;
        }

        public int Length()
        {
            return text.Length;
        }

        /// <summary>
        /// Both color setters ignore their arguments, where Android would redraw the text in the
        /// new color.
        /// </summary>
        public virtual void SetTextColor(Color color)
        {
        }

        public virtual void SetTextColor(ColorStateList colors)
        {
        }

        /// <summary>
        /// The typeface and style are ignored, where Android changes the font of the text.
        /// </summary>
        public virtual void SetTypeface(Typeface tf, TypefaceStyle style)
        {
        }

        /// <summary>
        /// The unit is ignored and the size is kept as given, where Android converts it to pixels,
        /// which TextSize then returns.
        /// </summary>
        public virtual void SetTextSize(ComplexUnitType unit, float size)
        {
            TextSize = size;
        }

        public virtual void AddTextChangedListener(ITextWatcher watcher)
        {
            watchers.Add(watcher);
        }

        public virtual void RemoveTextChangedListener(ITextWatcher watcher)
        {
            watchers.Remove(watcher);
        }

        // Used by the inflater: the layout's text, before anyone listens.
        internal void SetTextQuietly(string value)
        {
            text = value ?? string.Empty;
        }

        // Replaces the text the way Android's setText does, calling every watcher synchronously.
        internal void ChangeText(string value)
        {
            Replace(0, text.Length, value);
        }

        // Replaces `before` characters at `start` with `inserted`, as typing or setText does.
        internal void Replace(int start, int before, string inserted)
        {
            string old = text;
            int count = inserted.Length;
            foreach (ITextWatcher w in watchers.ToArray())
            {
                w.BeforeTextChanged(new Java.Lang.String(old), start, before, count);
            }
            text = old.Substring(0, start) + inserted + old.Substring(start + before);
            OnTextReplaced();
            var current = new Java.Lang.String(text);
            foreach (ITextWatcher w in watchers.ToArray())
            {
                w.OnTextChanged(current, start, before, count);
            }
            TextChanged?.Invoke(this, new TextChangedEventArgs());
            var editable = new Editable(current.ToString());
            foreach (ITextWatcher w in watchers.ToArray())
            {
                w.AfterTextChanged(editable);
            }
        }

        internal virtual void OnTextReplaced()
        {
        }

        internal override string Describe()
        {
            return Quote(text);
        }

        public enum BufferType
        {
            Normal = 0
        }
    }

    public class EditText : TextView
    {
        private int selection;

        public EditText(Context context) : base(context)
        {
        }

        public void SetSelection(int index)
        {
            if (index < 0 || index > Length())
            {
                throw new Java.Lang.IndexOutOfBoundsException("setSpan (" + index + " ... " + index + ") ends beyond length " + Length());
            }
            selection = index;
        }

        /// <summary>
        /// Only moves the cursor to the end; unlike Android, no range from the start of the text is
        /// selected.
        /// </summary>
        public void SelectAll()
        {
            selection = Length();
        }

        internal override void OnTextReplaced()
        {
            selection = Math.Min(selection, Length());
        }

        // The host's `type`: one key press appends one character at the end.
        internal void TypeCharacter(char c)
        {
            Replace(Length(), 0, c.ToString());
            selection = Length();
        }

        internal override bool ClickableByDefault
        {
            get { return true; }
        }

        internal override string Describe()
        {
            if (Length() == 0 && !string.IsNullOrEmpty(Hint))
            {
                return "\"\" hint=" + Quote(Hint);
            }
            return base.Describe();
        }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context)
        {
        }

        internal override bool ClickableByDefault
        {
            get { return true; }
        }
    }
}
