// Stand-in for J#'s java.io.PrintWriter: prints text on a Writer; I/O errors are swallowed.
using System;

namespace java.io
{
    public class PrintWriter : Writer
    {
        protected Writer @out;

        public PrintWriter(Writer @out)
        {
            this.@out = @out ?? throw new java.lang.NullPointerException();
        }

        private Writer Out() => @out ?? throw new IOException("Stream closed");

        public override void flush()
        {
            lock (this)
            {
                // Errors are dropped without a trace here and below; Java's PrintWriter records
                // them in a flag that checkError() reports, and this stub offers no checkError().
                try
                {
                    Out().flush();
                }
                catch (Exception e) when (IOChecks.IsIOError(e))
                {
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
                catch (Exception e) when (IOChecks.IsIOError(e))
                {
                }
                @out = null;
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
                catch (Exception e) when (IOChecks.IsIOError(e))
                {
                }
            }
        }

        public override void write(string s, int off, int len)
        {
            lock (this)
            {
                try
                {
                    Out().write(s, off, len);
                }
                catch (Exception e) when (IOChecks.IsIOError(e))
                {
                }
            }
        }

        private void Text(string s, bool newLine)
        {
            lock (this)
            {
                write(s, 0, s.Length);
                if (newLine)
                    write(Environment.NewLine, 0, Environment.NewLine.Length);
            }
        }

        public virtual void print(string s) => Text(s ?? "null", false);
        public virtual void println(string s) => Text(s ?? "null", true);
    }
}
