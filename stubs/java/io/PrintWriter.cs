// Stand-in for J#'s java.io.PrintWriter: prints values as text on a Writer; errors only set checkError().
using System;

namespace java.io
{
    public class PrintWriter : Writer
    {
        protected Writer @out;
        private readonly bool autoFlush;
        private bool trouble;

        public PrintWriter(Writer @out) : this(@out, false)
        {
        }

        public PrintWriter(Writer @out, bool autoFlush)
        {
            this.@out = @out ?? throw new java.lang.NullPointerException();
            this.autoFlush = autoFlush;
        }

        /// <summary>Prints through an OutputStreamWriter in the default charset.</summary>
        public PrintWriter(OutputStream @out) : this(@out, false)
        {
        }

        public PrintWriter(OutputStream @out, bool autoFlush) : this(new OutputStreamWriter(@out), autoFlush)
        {
        }

        private static bool IsIOError(Exception e) =>
            e is IOException || e is System.IO.IOException || e is ObjectDisposedException || e is System.Net.Sockets.SocketException;

        private Writer Out() => @out ?? throw new IOException("Stream closed");

        public override void flush()
        {
            lock (this)
            {
                try
                {
                    Out().flush();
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
                if (@out == null)
                    return;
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

        public override void write(int c)
        {
            lock (this)
            {
                try
                {
                    Out().write(c);
                }
                catch (Exception e) when (IsIOError(e))
                {
                    trouble = true;
                }
            }
        }

        public override void write(char[] buf, int off, int len)
        {
            lock (this)
            {
                try
                {
                    Out().write(buf, off, len);
                }
                catch (Exception e) when (IsIOError(e))
                {
                    trouble = true;
                }
            }
        }

        public override void write(char[] buf) => write(buf, 0, buf.Length);

        public override void write(string s, int off, int len)
        {
            lock (this)
            {
                try
                {
                    Out().write(s, off, len);
                }
                catch (Exception e) when (IsIOError(e))
                {
                    trouble = true;
                }
            }
        }

        public override void write(string s) => write(s, 0, s.Length);

        private void Text(string s, bool newLine)
        {
            lock (this)
            {
                write(s, 0, s.Length);
                if (newLine)
                {
                    write(JavaText.LineSeparator, 0, JavaText.LineSeparator.Length);
                    if (autoFlush)
                        flush();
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
