// Stand-in for J#'s java.io.FileInputStream: reads a file's bytes, over System.IO.FileStream.
using System;
using System.IO;

namespace java.io
{
    public class FileInputStream : InputStream
    {
        private readonly DotNetInputStream input;

        public FileInputStream(File file) : this(file == null ? null : file.getPath())
        {
        }

        /// <summary>Opens the file; FileNotFoundException if it is missing, a directory or unreadable.</summary>
        public FileInputStream(string name)
        {
            if (name == null)
                throw new java.lang.NullPointerException();
            try
            {
                input = new DotNetInputStream(new FileStream(name, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete));
            }
            catch (Exception e)
            {
                throw IOChecks.TranslateOpen(name, e);
            }
        }

        public override int read() => input.read();

        public override int read(sbyte[] b, int off, int len) => input.read(b, off, len);

        public override long skip(long n) => input.skip(n);

        public override int available() => input.available();

        public override void close() => input.close();
    }
}
