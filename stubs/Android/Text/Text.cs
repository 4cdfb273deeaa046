// Stand-in of Android.Text (ITextWatcher, IEditable, the text change event args, InputTypes) for the device host.
using System;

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

    // The text as it stands after a change: a char sequence like Java.Lang.String.
    internal sealed class Editable : Java.Lang.String, IEditable
    {
        internal Editable(string value) : base(value)
        {
        }
    }

    public class TextChangedEventArgs : EventArgs
    {
    }

}
