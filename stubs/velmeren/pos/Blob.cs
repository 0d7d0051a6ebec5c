// Stand-in for the object store's velmeren.pos.Blob: a binary value kept in an ObjectStore (log entries, saved sessions).
using System;

namespace velmeren.pos
{
    public class Blob
    {
        private readonly byte[] value;

        public Blob(byte[] value)
        {
            if (value == null)
                throw new java.lang.NullPointerException("value");
            this.value = (byte[])value.Clone();
        }

        public Blob(sbyte[] value)
        {
            if (value == null)
                throw new java.lang.NullPointerException("value");
            this.value = new byte[value.Length];
            Buffer.BlockCopy(value, 0, this.value, 0, value.Length);
        }

        public byte[] getValue() => value;
    }
}
