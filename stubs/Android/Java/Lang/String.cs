// Stand-in of Java.Lang.String and Java.Lang.ICharSequence for the device host.
using System.Collections;
using System.Collections.Generic;

namespace Java.Lang
{
    /// <summary>
    /// Only Length and ToString are declared; the Java interface also has charAt and subSequence.
    /// </summary>
    public interface ICharSequence : IEnumerable<char>
    {
        int Length();
        string ToString();
    }

    public class String : Object, ICharSequence
    {
        private readonly string value;

        public String(string original)
        {
            value = original ?? string.Empty;
        }

        public int Length()
        {
            return value.Length;
        }

        public override string ToString()
        {
            return value;
        }

        public override bool Equals(object obj)
        {
            if (obj is String || obj is string)
            {
                return obj.ToString() == value;
            }
            return false;
        }

        public override int GetHashCode()
        {
            return value.GetHashCode();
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
}
