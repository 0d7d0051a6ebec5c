// Stand-in for J#'s java.io.FileOutputStream: writes a file's bytes (unbuffered, as in Java), over System.IO.FileStream.
using System;
using System.IO;

namespace java.io
{
    public class FileOutputStream : OutputStream
    {
        private readonly DotNetOutputStream output;

        public FileOutputStream(File file) : this(file == null ? null : file.getPath(), false)
        {
        }

        public FileOutputStream(string name) : this(name, false)
        {
        }

        /// <summary>Creates or truncates the file (or appends to it); FileNotFoundException if it cannot be opened.</summary>
        public FileOutputStream(string name, bool append)
        {
            if (name == null)
                throw new java.lang.NullPointerException();
            try
            {
                var stream = new FileStream(name, append ? FileMode.Append : FileMode.Create, FileAccess.Write, FileShare.ReadWrite | FileShare.Delete, 1);
                output = new DotNetOutputStream(stream);
            }
            catch (Exception e)
            {
                throw IOChecks.TranslateOpen(name, e);
            }
        }

        public override void write(int b) => output.write(b);

        public override void write(sbyte[] b, int off, int len) => output.write(b, off, len);

        /// <summary>
        /// Throws IOException once closed, unlike Java, whose FileOutputStream.flush does nothing.
        /// </summary>
        public override void flush() => output.flush();

        public override void close() => output.close();
    }
}
