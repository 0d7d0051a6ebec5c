// Stand-in for J#'s java.lang.StringBuffer, over System.Text.StringBuilder, with Java's text for null and numbers.
using System.Text;
using com.ms.vjsharp.lang;

namespace java.lang
{
    /// <summary>
    /// Unlike Java's StringBuffer, whose methods are synchronized, none of these methods takes a
    /// lock, so one instance shared between threads needs locking by its callers.
    /// </summary>
    public sealed class StringBuffer
    {
        private readonly StringBuilder builder;

        public StringBuffer()
        {
            builder = new StringBuilder(16);
        }

        public StringBuffer(int capacity)
        {
            if (capacity < 0)
                throw new NegativeArraySizeException();
            builder = new StringBuilder(capacity);
        }

        public StringBuffer(string str)
        {
            if (str == null)
                throw new NullPointerException();
            builder = new StringBuilder(str, str.Length + 16);
        }

        public StringBuffer append(string str)
        {
            builder.Append(str ?? "null");
            return this;
        }

        public StringBuffer append(char c)
        {
            builder.Append(c);
            return this;
        }

        public StringBuffer append(int i) => append(StringImpl.valueOf(i));

        /// <summary>StringBuilder's name for append(String), used by two admin files.</summary>
        public StringBuffer Append(string str) => append(str);

        public StringBuffer insert(int offset, string str)
        {
            checkOffset(offset);
            builder.Insert(offset, str ?? "null");
            return this;
        }

        public StringBuffer insert(int offset, char c)
        {
            checkOffset(offset);
            builder.Insert(offset, c);
            return this;
        }

        public int length() => builder.Length;

        /// <summary>StringBuilder's name for length()/setLength(int), used by two admin files.</summary>
        public int Length
        {
            get => builder.Length;
            set => setLength(value);
        }

        /// <summary>Cuts the text, or pads it with '\0', to that length.</summary>
        public void setLength(int newLength)
        {
            if (newLength < 0)
                throw new StringIndexOutOfBoundsException("length " + newLength);
            builder.Length = newLength;
        }

        public override string ToString() => builder.ToString();

        private void checkOffset(int offset)
        {
            if (offset < 0 || offset > builder.Length)
                throw new StringIndexOutOfBoundsException("offset " + offset + ", length " + builder.Length);
        }
    }
}
