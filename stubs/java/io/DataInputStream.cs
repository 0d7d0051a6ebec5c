// Stand-in for J#'s java.io.DataInputStream: reads Java's binary primitives and (deprecated) byte lines from a stream.
namespace java.io
{
    public class DataInputStream : FilterInputStream
    {
        // One byte read ahead by readLine after a '\r' that was not followed by '\n'.
        private int pushedBack = -1;

        public DataInputStream(InputStream @in) : base(@in)
        {
        }

        public override int read()
        {
            if (pushedBack >= 0)
            {
                int c = pushedBack;
                pushedBack = -1;
                return c;
            }
            return @in.read();
        }

        public override int read(sbyte[] b, int off, int len)
        {
            IOChecks.Range(b, off, len);
            if (len == 0)
                return 0;
            if (pushedBack >= 0)
            {
                b[off] = (sbyte)pushedBack;
                pushedBack = -1;
                if (len == 1 || @in.available() <= 0)
                    return 1;
                int n = @in.read(b, off + 1, len - 1);
                return n <= 0 ? 1 : n + 1;
            }
            return @in.read(b, off, len);
        }

        public override long skip(long n)
        {
            if (n <= 0)
                return 0;
            if (pushedBack >= 0)
            {
                pushedBack = -1;
                return 1 + @in.skip(n - 1);
            }
            return @in.skip(n);
        }

        public override int available() => (pushedBack >= 0 ? 1 : 0) + @in.available();

        public override bool markSupported() => false;

        public virtual void readFully(sbyte[] b) => readFully(b, 0, b.Length);

        public virtual void readFully(sbyte[] b, int off, int len)
        {
            IOChecks.Range(b, off, len);
            int n = 0;
            while (n < len)
            {
                int count = read(b, off + n, len - n);
                if (count < 0)
                    throw new EOFException();
                n += count;
            }
        }

        private int ReadByteOrEOF()
        {
            int c = read();
            if (c < 0)
                throw new EOFException();
            return c;
        }

        public virtual bool readBoolean() => ReadByteOrEOF() != 0;

        public virtual sbyte readByte() => (sbyte)ReadByteOrEOF();

        public virtual int readUnsignedByte() => ReadByteOrEOF();

        public virtual short readShort() => (short)((ReadByteOrEOF() << 8) | ReadByteOrEOF());

        public virtual int readInt() => (ReadByteOrEOF() << 24) | (ReadByteOrEOF() << 16) | (ReadByteOrEOF() << 8) | ReadByteOrEOF();

        public virtual long readLong() => ((long)readInt() << 32) | (uint)readInt();

        /// <summary>Java's deprecated readLine: bytes taken as ISO-8859-1 chars up to "\n", "\r\n" or "\r"; null at the end.</summary>
        public virtual string readLine()
        {
            var sb = new global::System.Text.StringBuilder();
            int c;
            while (true)
            {
                c = read();
                if (c == -1 || c == '\n')
                    break;
                if (c == '\r')
                {
                    int next = read();
                    if (next != '\n' && next != -1)
                        pushedBack = next;
                    break;
                }
                sb.Append((char)c);
            }
            if (c == -1 && sb.Length == 0)
                return null;
            return sb.ToString();
        }
    }
}
