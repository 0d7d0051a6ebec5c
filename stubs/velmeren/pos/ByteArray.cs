// Stand-in for the object store's velmeren.pos.ByteArray: packs numbers and strings into byte[] records.
// Numbers are big-endian; a string is its UTF-8 byte count as a 4-byte big-endian int followed by the bytes,
// so strings packed back to back can be read again.
using System;
using System.Buffers.Binary;
using System.Text;

namespace velmeren.pos
{
    public static class ByteArray
    {
        /// <summary>The bytes setUtf8String writes for s: 4 + its UTF-8 length.</summary>
        public static int getUtf8StringLength(string s) => 4 + Encoding.UTF8.GetByteCount(s);

        public static void setUtf8String(byte[] buf, int off, string s)
        {
            int length = Encoding.UTF8.GetByteCount(s);
            BinaryPrimitives.WriteInt32BigEndian(buf.AsSpan(off, 4), length);
            Encoding.UTF8.GetBytes(s, buf.AsSpan(off + 4, length));
        }

        public static void setLong(byte[] buf, int off, long v) => BinaryPrimitives.WriteInt64BigEndian(buf.AsSpan(off, 8), v);

        public static void setInt(byte[] buf, int off, int v) => BinaryPrimitives.WriteInt32BigEndian(buf.AsSpan(off, 4), v);

        public static sbyte[] toSignedByteArray(byte[] bytes)
        {
            sbyte[] result = new sbyte[bytes.Length];
            Buffer.BlockCopy(bytes, 0, result, 0, bytes.Length);
            return result;
        }
    }
}
