// Stand-in for J#'s java.io.File: a file or directory path (with '/' as separator) and its queries, over System.IO.
using System;
using System.IO;

namespace java.io
{
    public class File : Serializable
    {
        public static readonly string separator = "/";
        public static readonly char separatorChar = '/';

        private readonly string path;

        public File(string pathname)
        {
            if (pathname == null)
                throw new java.lang.NullPointerException();
            path = Normalize(pathname);
        }

        public File(string parent, string child)
        {
            if (child == null)
                throw new java.lang.NullPointerException();
            if (parent == null)
                path = Normalize(child);
            else if (parent.Length == 0)
                path = Resolve("/", Normalize(child));
            else
                path = Resolve(Normalize(parent), Normalize(child));
        }

        public File(File parent, string child)
        {
            if (child == null)
                throw new java.lang.NullPointerException();
            if (parent == null)
                path = Normalize(child);
            else if (parent.path.Length == 0)
                path = Resolve("/", Normalize(child));
            else
                path = Resolve(parent.path, Normalize(child));
        }

        /// <summary>Java's path form: '\' taken as a separator too (the code was written for Windows), no doubled or trailing separators.</summary>
        private static string Normalize(string p)
        {
            p = p.Replace('\\', '/');
            var sb = new System.Text.StringBuilder(p.Length);
            char prev = '\0';
            foreach (char c in p)
            {
                if (c == '/' && prev == '/')
                    continue;
                sb.Append(c);
                prev = c;
            }
            if (sb.Length > 1 && sb[sb.Length - 1] == '/')
                sb.Length--;
            return sb.ToString();
        }

        private static string Resolve(string parent, string child)
        {
            if (child.Length == 0)
                return parent;
            if (child[0] == '/')
                return parent == "/" ? child : parent + child;
            return parent == "/" ? parent + child : parent + "/" + child;
        }

        public virtual string getPath() => path;

        public virtual string getName()
        {
            int i = path.LastIndexOf('/');
            return path.Substring(i + 1);
        }

        /// <summary>
        /// Only a leading '/' counts as absolute, so a drive-letter path such as C:/data is
        /// relative here and getAbsolutePath puts the current directory in front of it. J# on
        /// Windows takes such a path as absolute.
        /// </summary>
        public virtual bool isAbsolute() => path.StartsWith("/", StringComparison.Ordinal);

        public virtual string getAbsolutePath() => isAbsolute() ? path : Resolve(Normalize(Environment.CurrentDirectory), path);

        /// <summary>The full path with "." and ".." resolved and no trailing separator.</summary>
        public virtual string getCanonicalPath()
        {
            try
            {
                // Path.GetFullPath resolves "." and ".." only as text. Unlike Java's
                // getCanonicalPath, it does not follow symbolic links.
                string full = Path.GetFullPath(getAbsolutePath());
                return Normalize(full);
            }
            catch (Exception e) when (e is ArgumentException || e is NotSupportedException || e is System.IO.IOException || e is System.Security.SecurityException)
            {
                throw new IOException(e.Message);
            }
        }

        public virtual bool exists() => System.IO.File.Exists(path) || Directory.Exists(path);

        public virtual bool isDirectory() => Directory.Exists(path);

        public virtual bool isFile() => System.IO.File.Exists(path);

        /// <summary>Milliseconds since 1970-01-01 UTC of the last change, or 0 if there is no such file.</summary>
        public virtual long lastModified()
        {
            try
            {
                DateTime utc;
                if (System.IO.File.Exists(path))
                    utc = System.IO.File.GetLastWriteTimeUtc(path);
                else if (Directory.Exists(path))
                    utc = Directory.GetLastWriteTimeUtc(path);
                else
                    return 0;
                return new DateTimeOffset(utc).ToUnixTimeMilliseconds();
            }
            catch (Exception e) when (e is System.IO.IOException || e is UnauthorizedAccessException)
            {
                return 0;
            }
        }

        public virtual long length()
        {
            try
            {
                return System.IO.File.Exists(path) ? new FileInfo(path).Length : 0;
            }
            catch (Exception e) when (e is System.IO.IOException || e is UnauthorizedAccessException)
            {
                return 0;
            }
        }

        /// <summary>The names of the entries of this directory (in ordinal order), or null if it is not a directory.</summary>
        public virtual string[] list()
        {
            string dir = path;
            if (!Directory.Exists(dir))
                return null;
            try
            {
                string[] entries = Directory.GetFileSystemEntries(dir);
                for (int i = 0; i < entries.Length; i++)
                    entries[i] = Path.GetFileName(entries[i]);
                Array.Sort(entries, StringComparer.Ordinal);
                return entries;
            }
            catch (Exception e) when (e is System.IO.IOException || e is UnauthorizedAccessException)
            {
                return null;
            }
        }

        /// <summary>Deletes the file, or the directory if it is empty; false if that could not be done.</summary>
        public virtual bool delete()
        {
            try
            {
                if (System.IO.File.Exists(path))
                {
                    System.IO.File.Delete(path);
                    return true;
                }
                if (Directory.Exists(path))
                {
                    Directory.Delete(path, false);
                    return true;
                }
                return false;
            }
            catch (Exception e) when (e is System.IO.IOException || e is UnauthorizedAccessException)
            {
                return false;
            }
        }

        /// <summary>Creates this directory and any missing parents; false if it already exists or could not be made.</summary>
        public virtual bool mkdirs()
        {
            if (path.Length == 0 || exists())
                return false;
            try
            {
                Directory.CreateDirectory(path);
                return true;
            }
            catch (Exception e) when (e is System.IO.IOException || e is UnauthorizedAccessException || e is ArgumentException)
            {
                return false;
            }
        }

        public virtual bool renameTo(File dest)
        {
            if (dest == null)
                throw new java.lang.NullPointerException();
            try
            {
                if (Directory.Exists(path))
                    Directory.Move(path, dest.path);
                else if (System.IO.File.Exists(path))
                    System.IO.File.Move(path, dest.path, true);
                else
                    return false;
                return true;
            }
            catch (Exception e) when (e is System.IO.IOException || e is UnauthorizedAccessException || e is ArgumentException)
            {
                return false;
            }
        }

        /// <summary>
        /// Paths are compared with case, as Java does on Unix; Java on Windows compares them
        /// ignoring case.
        /// </summary>
        public override bool Equals(object obj) => obj is File other && other.path == path;

        /// <summary>
        /// string.GetHashCode is randomized per process in .NET, so unlike Java's File.hashCode
        /// this value differs from run to run.
        /// </summary>
        public override int GetHashCode() => path.GetHashCode() ^ 1234321;

        public override string ToString() => path;
    }
}
