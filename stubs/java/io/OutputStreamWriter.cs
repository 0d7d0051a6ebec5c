// Stand-in for J#'s java.io.OutputStreamWriter: encodes chars with a Java charset name into a byte stream, buffered as in Java.
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace java.io
{
    public class OutputStreamWriter : Writer
    {
        private OutputStream output;
        private readonly Encoder encoder;
        private readonly sbyte[] bytes = new sbyte[8192];
        private int count;

        /// <summary>UnsupportedEncodingException if the charset is unknown.</summary>
        public OutputStreamWriter(OutputStream @out, string charsetName)
        {
            if (@out == null)
                throw new java.lang.NullPointerException();
            output = @out;
            encoder = Charsets.forName(charsetName).GetEncoder();
        }

        private void Check()
        {
            if (output == null)
                throw new IOException("Stream closed");
        }

        private void FlushBuffer()
        {
            if (count > 0)
            {
                output.write(bytes, 0, count);
                count = 0;
            }
        }

        private void Encode(ReadOnlySpan<char> text, bool last)
        {
            while (true)
            {
                if (bytes.Length - count < 32)
                    FlushBuffer();
                Span<byte> room = MemoryMarshal.Cast<sbyte, byte>(bytes.AsSpan(count));
                encoder.Convert(text, room, last, out int used, out int produced, out bool completed);
                count += produced;
                text = text.Slice(used);
                if (text.IsEmpty && completed)
                    return;
                if (text.IsEmpty && !last)
                    return;
                FlushBuffer();
            }
        }

        public override void write(char[] cbuf, int off, int len)
        {
            lock (this)
            {
                Check();
                IOChecks.Range(cbuf, off, len);
                Encode(cbuf.AsSpan(off, len), false);
            }
        }

        public override void write(string str, int off, int len)
        {
            lock (this)
            {
                Check();
                IOChecks.Range(str, off, len);
                Encode(str.AsSpan(off, len), false);
            }
        }

        public override void flush()
        {
            lock (this)
            {
                Check();
                FlushBuffer();
                output.flush();
            }
        }

        public override void close()
        {
            lock (this)
            {
                if (output == null)
                    return;
                try
                {
                    Encode(ReadOnlySpan<char>.Empty, true);
                    FlushBuffer();
                }
                finally
                {
                    OutputStream toClose = output;
                    output = null;
                    toClose.close();
                }
            }
        }
    }
}
