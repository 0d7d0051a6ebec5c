// Stand-in for J#'s java.io.BufferedReader: buffers a Reader and reads lines ended by "\n", "\r\n" or "\r".
using System;
using System.Text;

namespace java.io
{
    public class BufferedReader : Reader
    {
        private Reader input;
        private readonly char[] cb;
        private int nChars;
        private int nextChar;
        private bool skipLF;

        public BufferedReader(Reader @in)
        {
            input = @in ?? throw new java.lang.NullPointerException();
            cb = new char[8192];
        }

        private void Check()
        {
            if (input == null)
                throw new IOException("Stream closed");
        }

        /// <summary>Refills the buffer when it is used up; false at the end of the stream.</summary>
        private bool Fill()
        {
            if (nextChar < nChars)
                return true;
            int n;
            do
            {
                n = input.read(cb, 0, cb.Length);
            }
            while (n == 0);
            if (n < 0)
                return false;
            nChars = n;
            nextChar = 0;
            return true;
        }

        /// <summary>Drops a '\n' that follows a '\r' already taken as a line end.</summary>
        private bool FillSkippingLF()
        {
            while (Fill())
            {
                if (skipLF)
                {
                    skipLF = false;
                    if (cb[nextChar] == '\n')
                    {
                        nextChar++;
                        continue;
                    }
                }
                return true;
            }
            return false;
        }

        public override int read(char[] cbuf, int off, int len)
        {
            lock (this)
            {
                Check();
                IOChecks.Range(cbuf, off, len);
                if (len == 0)
                    return 0;
                if (!FillSkippingLF())
                    return -1;
                // Gives at most what is left in the buffer after one refill. Java's BufferedReader
                // goes on reading while the wrapped Reader is ready, and it reads a large request
                // straight into cbuf.
                int n = Math.Min(len, nChars - nextChar);
                Array.Copy(cb, nextChar, cbuf, off, n);
                nextChar += n;
                return n;
            }
        }

        /// <summary>The next line without its line end, or null at the end of the stream.</summary>
        public virtual string readLine()
        {
            lock (this)
            {
                Check();
                StringBuilder s = null;
                while (true)
                {
                    if (!FillSkippingLF())
                        return s != null && s.Length > 0 ? s.ToString() : null;
                    int i = nextChar;
                    while (i < nChars && cb[i] != '\n' && cb[i] != '\r')
                        i++;
                    if (i < nChars)
                    {
                        string line = s == null ? new string(cb, nextChar, i - nextChar) : s.Append(cb, nextChar, i - nextChar).ToString();
                        skipLF = cb[i] == '\r';
                        nextChar = i + 1;
                        return line;
                    }
                    s ??= new StringBuilder();
                    s.Append(cb, nextChar, nChars - nextChar);
                    nextChar = nChars;
                }
            }
        }

        public override void close()
        {
            Reader toClose;
            lock (this)
            {
                toClose = input;
                input = null;
            }
            toClose?.close();
        }
    }
}
