// Stand-in for J#'s java.io.ByteArrayOutputStream: collects written bytes in a growing array.
using System;
using System.Runtime.InteropServices;

namespace java.io
{
    public class ByteArrayOutputStream : OutputStream
    {
        protected sbyte[] buf;
        protected int count;

        public ByteArrayOutputStream() : this(32)
        {
        }

        public ByteArrayOutputStream(int size)
        {
            if (size < 0)
                throw new java.lang.IllegalArgumentException("Negative initial size: " + size);
            buf = new sbyte[size];
        }

        private void Ensure(int needed)
        {
            // Growth is to at least 32 bytes and at least twice the old size, so new
            // ByteArrayOutputStream(0) gets a 32-byte buf on its first write. Java instead doubles
            // the buffer, or grows it to exactly the size needed if doubling is too small, which
            // gives 1 byte here. Subclasses that read buf.Length can see the difference.
            if (needed > buf.Length)
                Array.Resize(ref buf, Math.Max(needed, Math.Max(buf.Length * 2, 32)));
        }

        public override void write(int b)
        {
            lock (this)
            {
                Ensure(count + 1);
                buf[count++] = (sbyte)b;
            }
        }

        public override void write(sbyte[] b, int off, int len)
        {
            lock (this)
            {
                IOChecks.Range(b, off, len);
                Ensure(count + len);
                Array.Copy(b, off, buf, count, len);
                count += len;
            }
        }

        public virtual void reset()
        {
            lock (this)
            {
                count = 0;
            }
        }

        public virtual sbyte[] toByteArray()
        {
            lock (this)
            {
                sbyte[] copy = new sbyte[count];
                Array.Copy(buf, copy, count);
                return copy;
            }
        }

        public virtual int size()
        {
            lock (this)
            {
                return count;
            }
        }

        /// <summary>The bytes decoded with the default charset.</summary>
        public override string ToString()
        {
            lock (this)
            {
                return Charsets.Default.GetString(MemoryMarshal.Cast<sbyte, byte>(buf.AsSpan(0, count)));
            }
        }
    }
}
