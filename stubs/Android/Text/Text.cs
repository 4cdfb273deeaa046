// Stand-in of Android.Text (ITextWatcher, IEditable, the text change event args, InputTypes) for the device host.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Android.Text
{
    public interface ITextWatcher
    {
        void AfterTextChanged(IEditable s);
        void BeforeTextChanged(Java.Lang.ICharSequence s, int start, int count, int after);
        void OnTextChanged(Java.Lang.ICharSequence s, int start, int before, int count);
    }

    public interface IEditable : Java.Lang.ICharSequence
    {
    }

    internal sealed class Editable : Java.Lang.Object, IEditable
    {
        private readonly string value;

        internal Editable(string value)
        {
            this.value = value ?? string.Empty;
        }

        public int Length()
        {
            return value.Length;
        }

        public override string ToString()
        {
            return value;
        }

        public IEnumerator<char> GetEnumerator()
        {
            return value.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return value.GetEnumerator();
        }
    }

    public class TextChangedEventArgs : EventArgs
    {
    }

}
