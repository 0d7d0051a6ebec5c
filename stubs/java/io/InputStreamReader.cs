// Stand-in for J#'s java.io.InputStreamReader: decodes a byte stream with a Java charset name, over System.Text.Decoder.
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace java.io
{
    public class InputStreamReader : Reader
    {
        private InputStream input;
        private readonly Decoder decoder;
        private readonly sbyte[] bytes = new sbyte[8192];
        private int byteStart;
        private int byteEnd;
        private readonly char[] chars = new char[8192 + 16];
        private int charPos;
        private int charEnd;
        private bool eof;

        /// <summary>UnsupportedEncodingException if the charset is unknown.</summary>
        public InputStreamReader(InputStream @in, string charsetName)
        {
            if (@in == null)
                throw new java.lang.NullPointerException();
            input = @in;
            decoder = Charsets.forName(charsetName).GetDecoder();
        }

        /// <summary>Decodes at least one more char into the buffer; false at the end of the stream.</summary>
        private bool Fill()
        {
            charPos = charEnd = 0;
            while (true)
            {
                if (byteStart < byteEnd || eof)
                {
                    ReadOnlySpan<byte> pending = MemoryMarshal.Cast<sbyte, byte>(bytes.AsSpan(byteStart, byteEnd - byteStart));
                    decoder.Convert(pending, chars, eof, out int used, out int produced, out _);
                    byteStart += used;
                    charEnd = produced;
                    if (produced > 0)
                        return true;
                    if (eof)
                        return false;
                }
                if (byteStart > 0)
                {
                    Array.Copy(bytes, byteStart, bytes, 0, byteEnd - byteStart);
                    byteEnd -= byteStart;
                    byteStart = 0;
                }
                int n = input.read(bytes, byteEnd, bytes.Length - byteEnd);
                if (n == -1)
                    eof = true;
                else
                    byteEnd += n;
            }
        }

        public override int read(char[] cbuf, int off, int len)
        {
            lock (this)
            {
                if (input == null)
                    throw new IOException("Stream closed");
                IOChecks.Range(cbuf, off, len);
                if (len == 0)
                    return 0;
                if (charPos >= charEnd && !Fill())
                    return -1;
                int n = Math.Min(len, charEnd - charPos);
                Array.Copy(chars, charPos, cbuf, off, n);
                charPos += n;
                return n;
            }
        }

        public override void close()
        {
            InputStream toClose;
            lock (this)
            {
                toClose = input;
                input = null;
            }
            toClose?.close();
        }
    }
}
