// Stand-in for J#'s java.util.zip.ZipEntry: the name, size and time of one entry of a ZipFile.
namespace java.util.zip
{
    public class ZipEntry
    {
        private readonly string name;
        private readonly long size;
        private readonly long time;

        internal ZipEntry(string name, long size, long time)
        {
            this.name = name;
            this.size = size;
            this.time = time;
        }

        public virtual string getName() => name;

        /// <summary>The uncompressed size in bytes.</summary>
        public virtual long getSize() => size;

        /// <summary>The modification time in milliseconds since 1970.</summary>
        public virtual long getTime() => time;

        /// <summary>True for a directory entry, whose name ends with '/'.</summary>
        public virtual bool isDirectory() => name.EndsWith('/');
    }
}
