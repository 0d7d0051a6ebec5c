// Stand-in for J#'s java.io.PrintStream: prints values as text (default charset) on a byte stream; errors only set checkError().
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace java.io
{
    public class PrintStream : FilterOutputStream
    {
        private readonly bool autoFlush;
        private readonly Encoding encoding;
        private bool trouble;
        private bool closing;

        public PrintStream(OutputStream @out) : this(@out, false)
        {
        }

        public PrintStream(OutputStream @out, bool autoFlush) : base(@out ?? throw new java.lang.NullPointerException("Null output stream"))
        {
            this.autoFlush = autoFlush;
            encoding = Charsets.Default;
        }

        /// <summary>UnsupportedEncodingException if the charset is unknown.</summary>
        public PrintStream(OutputStream @out, bool autoFlush, string encoding) : base(@out ?? throw new java.lang.NullPointerException("Null output stream"))
        {
            this.autoFlush = autoFlush;
            this.encoding = Charsets.forName(encoding);
        }

        private static bool IsIOError(Exception e) =>
            e is IOException || e is System.IO.IOException || e is ObjectDisposedException || e is System.Net.Sockets.SocketException;

        public override void flush()
        {
            lock (this)
            {
                try
                {
                    @out?.flush();
                }
                catch (Exception e) when (IsIOError(e))
                {
                    trouble = true;
                }
            }
        }

        public override void close()
        {
            lock (this)
            {
                if (closing || @out == null)
                    return;
                closing = true;
                try
                {
                    @out.close();
                }
                catch (Exception e) when (IsIOError(e))
                {
                    trouble = true;
                }
                @out = null;
            }
        }

        /// <summary>Flushes, then tells whether an I/O error has happened.</summary>
        public virtual bool checkError()
        {
            if (@out != null)
                flush();
            return trouble;
        }

        public override void write(int b)
        {
            lock (this)
            {
                try
                {
                    Out().write(b);
                    if (b == '\n' && autoFlush)
                        @out.flush();
                }
                catch (Exception e) when (IsIOError(e))
                {
                    trouble = true;
                }
            }
        }

        public override void write(sbyte[] buf, int off, int len)
        {
            lock (this)
            {
                try
                {
                    Out().write(buf, off, len);
                    if (autoFlush)
                        @out.flush();
                }
                catch (Exception e) when (IsIOError(e))
                {
                    trouble = true;
                }
            }
        }

        private OutputStream Out() => @out ?? throw new IOException("Stream closed");

        private void Text(string s, bool newLine)
        {
            if (newLine)
                s += JavaText.LineSeparator;
            lock (this)
            {
                try
                {
                    sbyte[] bytes = new sbyte[encoding.GetByteCount(s)];
                    encoding.GetBytes(s, MemoryMarshal.Cast<sbyte, byte>(bytes.AsSpan()));
                    Out().write(bytes, 0, bytes.Length);
                    if (autoFlush && s.IndexOf('\n') >= 0)
                        @out.flush();
                }
                catch (Exception e) when (IsIOError(e))
                {
                    trouble = true;
                }
            }
        }

        public virtual void print(string s) => Text(JavaText.Of(s), false);
        public virtual void print(object obj) => Text(JavaText.Of(obj), false);
        public virtual void print(char c) => Text(c.ToString(), false);
        public virtual void print(char[] s) => Text(JavaText.Of(s), false);
        public virtual void print(int i) => Text(JavaText.Of(i), false);
        public virtual void print(long l) => Text(JavaText.Of(l), false);
        public virtual void print(bool b) => Text(JavaText.Of(b), false);
        public virtual void print(double d) => Text(JavaText.Of(d), false);

        public virtual void println() => Text("", true);
        public virtual void println(string s) => Text(JavaText.Of(s), true);
        public virtual void println(object obj) => Text(JavaText.Of(obj), true);
        public virtual void println(char c) => Text(c.ToString(), true);
        public virtual void println(char[] s) => Text(JavaText.Of(s), true);
        public virtual void println(int i) => Text(JavaText.Of(i), true);
        public virtual void println(long l) => Text(JavaText.Of(l), true);
        public virtual void println(bool b) => Text(JavaText.Of(b), true);
        public virtual void println(double d) => Text(JavaText.Of(d), true);
    }
}
