// Stand-in for J#'s java.util.zip.ZipFile, over System.IO.Compression.ZipArchive.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace java.util.zip
{
    /// <remarks>
    /// The entry list is read when the file is opened and the archive is then closed again, so that a ZipFile
    /// that is never closed holds no file handle; getInputStream opens the archive for the time of one read.
    /// A directory that holds entries but has no entry of its own gets one (named "dir/"), so that it can be found and listed.
    /// </remarks>
    public class ZipFile
    {
        private readonly string name;
        private readonly List<ZipEntry> entryList = new List<ZipEntry>();
        private readonly Dictionary<string, ZipEntry> byName = new Dictionary<string, ZipEntry>(StringComparer.Ordinal);

        public ZipFile(java.io.File file)
        {
            name = file.getCanonicalPath();
            if (!File.Exists(name))
                throw new java.io.FileNotFoundException(name + " (No such file or directory)");
            try
            {
                using ZipArchive archive = openArchive(name);
                foreach (ZipArchiveEntry e in archive.Entries)
                {
                    if (!byName.ContainsKey(e.FullName))
                        add(new ZipEntry(e.FullName, e.Length, e.LastWriteTime.ToUnixTimeMilliseconds()));
                }
            }
            catch (InvalidDataException e)
            {
                throw new ZipException(e.Message);
            }
            catch (IOException e)
            {
                throw new java.io.IOException(e.Message);
            }
            catch (UnauthorizedAccessException e)
            {
                throw new java.io.FileNotFoundException(name + " (" + e.Message + ")");
            }
            foreach (ZipEntry entry in entryList.ToArray())
            {
                string entryName = entry.getName();
                for (int slash = entryName.IndexOf('/'); slash > 0 && slash < entryName.Length - 1; slash = entryName.IndexOf('/', slash + 1))
                {
                    string dir = entryName.Substring(0, slash + 1);
                    if (!byName.ContainsKey(dir))
                        add(new ZipEntry(dir, 0, entry.getTime()));
                }
            }
        }

        private static ZipArchive openArchive(string path)
        {
            FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
            try
            {
                return new ZipArchive(stream, ZipArchiveMode.Read, false);
            }
            catch
            {
                stream.Dispose();
                throw;
            }
        }

        private void add(ZipEntry entry)
        {
            entryList.Add(entry);
            byName[entry.getName()] = entry;
        }

        public virtual Enumeration entries()
        {
            return new ArrayEnumeration(entryList.ToArray());
        }

        /// <summary>The entry of that name, or the directory entry "name/"; null if there is neither.</summary>
        public virtual ZipEntry getEntry(string name)
        {
            if (name == null)
                throw new java.lang.NullPointerException();
            if (byName.TryGetValue(name, out ZipEntry entry))
                return entry;
            if (!name.EndsWith('/') && byName.TryGetValue(name + "/", out entry))
                return entry;
            return null;
        }

        /// <summary>The entry's uncompressed bytes, read whole into a ByteArrayInputStream; null if the archive has no such entry.</summary>
        public virtual java.io.InputStream getInputStream(ZipEntry entry)
        {
            if (entry == null)
                throw new java.lang.NullPointerException();
            if (!byName.ContainsKey(entry.getName()))
                return null;
            byte[] bytes;
            try
            {
                using ZipArchive archive = openArchive(name);
                ZipArchiveEntry e = archive.GetEntry(entry.getName());
                if (e == null)
                {
                    bytes = Array.Empty<byte>();
                }
                else
                {
                    using Stream stream = e.Open();
                    using MemoryStream memory = new MemoryStream();
                    stream.CopyTo(memory);
                    bytes = memory.ToArray();
                }
            }
            catch (InvalidDataException e)
            {
                throw new ZipException(e.Message);
            }
            catch (IOException e)
            {
                throw new java.io.IOException(e.Message);
            }
            return new java.io.ByteArrayInputStream((sbyte[])(object)bytes);
        }
    }
}
