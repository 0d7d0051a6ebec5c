// Stand-in for J#'s java.io.PrintStream: prints text (default charset) on a byte stream; I/O errors are swallowed.
using System;
using System.Runtime.InteropServices;

namespace java.io
{
    public class PrintStream : FilterOutputStream
    {
        private readonly bool autoFlush;
        private bool closing;

        public PrintStream(OutputStream @out) : this(@out, false)
        {
        }

        public PrintStream(OutputStream @out, bool autoFlush) : base(@out ?? throw new java.lang.NullPointerException("Null output stream"))
        {
            this.autoFlush = autoFlush;
        }

        public override void flush()
        {
            lock (this)
            {
                // I/O errors here and in the methods below are dropped without a trace; Java's
                // PrintStream instead sets an error flag that checkError() reports, and this stub
                // neither keeps such a flag nor offers checkError().
                try
                {
                    @out?.flush();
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
                if (closing || @out == null)
                    return;
                closing = true;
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
                catch (Exception e) when (IOChecks.IsIOError(e))
                {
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
                catch (Exception e) when (IOChecks.IsIOError(e))
                {
                }
            }
        }

        private OutputStream Out() => @out ?? throw new IOException("Stream closed");

        private void Text(string s, bool newLine)
        {
            if (newLine)
                s += Environment.NewLine;
            lock (this)
            {
                try
                {
                    sbyte[] bytes = new sbyte[Charsets.Default.GetByteCount(s)];
                    Charsets.Default.GetBytes(s, MemoryMarshal.Cast<sbyte, byte>(bytes.AsSpan()));
                    Out().write(bytes, 0, bytes.Length);
                    if (autoFlush && s.IndexOf('\n') >= 0)
                        @out.flush();
                }
                catch (Exception e) when (IOChecks.IsIOError(e))
                {
                }
            }
        }

        public virtual void print(string s) => Text(s ?? "null", false);
        public virtual void println(string s) => Text(s ?? "null", true);
    }
}
