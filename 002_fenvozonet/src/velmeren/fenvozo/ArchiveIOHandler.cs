/*
 * Resolves a path to an entry inside a zip archive and answers file-style queries about it:
 * existence, size, time, directory listing and an input stream. Each constructor picks an archive
 * and a path, then init normalizes the path, opens the archive and looks up the entry, falling
 * back to the same name with a trailing slash so directory entries stored as "name/" are found.
 * Every query reads the resolved path and entry fields. An empty path stands for the archive root,
 * which exists, is a directory and takes its time from the archive file.
 */
using System;
using java.io;
using java.util;
using java.util.zip;

namespace velmeren.fenvozo
{
  public sealed class ArchiveIOHandler : IOHandler
  {
    private ZipFile zip_file = null;
    private ZipEntry zip_entry = null;
    public string archive;
    public string path;
    public bool absolute;

    /// <summary>
    /// An absolute path whose canonical form starts with fenvozo.basedir keeps only the remainder
    /// as the entry path. For example, with basedir "/srv/a.zip" and path "/srv/a.zip/x/y", the
    /// remainder "/x/y" becomes "x/y". Every other path is used as given, with basedir as the
    /// archive.
    /// </summary>
    public ArchiveIOHandler(string path)
    {
      if (Utils.isAbsolute(path))
      {
        string canonical = Utils.getCanonicalPath(path);
        if (canonical.StartsWith(fenvozo.basedir, StringComparison.Ordinal))
        {
          canonical = canonical.Substring(fenvozo.basedir.Length);
          init(fenvozo.basedir, canonical);
        }
        else
        {
          init(fenvozo.basedir, path);
        }
      }
      else
      {
        init(fenvozo.basedir, path);
      }
    }

    public ArchiveIOHandler(string archive, string path)
    {
      init(Utils.getCanonicalPath(archive), path);
    }

    /// <summary>
    /// Resolves path against the other handler's entry path in the same archive; the handler must
    /// be an ArchiveIOHandler or the cast throws.
    /// </summary>
    public ArchiveIOHandler(IOHandler handler, string path)
    {
      path = Utils.concatPaths(((ArchiveIOHandler) handler).path, path);
      init(((ArchiveIOHandler) handler).archive, path);
    }

    private void init(string _archive, string _path)
    {
      archive = _archive;
      string t = _path.Replace('\\', '/');
      // Absoluteness is judged before stripping: an empty path or one with a leading slash counts
      // as absolute.
      if (t.Length == 0)
      {
        absolute = true;
      }
      else if (t[0] == '/')
      {
        absolute = true;
      }
      else
      {
        absolute = false;
      }
      bool stripped;
      // Zip entry names carry no leading separator, so leading "/", "./" and "../" are stripped
      // repeatedly. "/./../a/b" becomes "./../a/b", then "../a/b", then "a/b"; parent steps are
      // dropped, not resolved.
      do
      {
        if (t.Length == 0)
        {
          stripped = false;
        }
        else if (t[0] == '/')
        {
          t = t.Substring(1);
          stripped = true;
        }
        else if (t.StartsWith("./", StringComparison.Ordinal))
        {
          t = t.Substring(2);
          stripped = true;
        }
        else if (t.StartsWith("../", StringComparison.Ordinal))
        {
          t = t.Substring(3);
          stripped = true;
        }
        else
        {
          stripped = false;
        }
      }
      while (stripped);
      path = t;
      File tfile = new File(archive);
      zip_file = new ZipFile(tfile);
      zip_entry = zip_file.getEntry(t);
      if (zip_entry == null)
      {
        // With no exact match, the directory form is tried and its trailing slash is kept in path.
        zip_entry = zip_file.getEntry(t + '/');
        if (zip_entry != null)
        {
          path = path + '/';
        }
      }
      else
      {
        // An empty exact match without a trailing slash gives way to a "name/" directory entry
        // when the archive also holds one.
        if ((zip_entry.getSize() == 0) && (!t.EndsWith("/", StringComparison.Ordinal)))
        {
          ZipEntry entry = zip_file.getEntry(t + '/');
          if (entry != null)
          {
            zip_entry = entry;
            path = path + '/';
          }
        }
      }
    }

    public InputStream getInputStream()
    {
      if (zip_entry == null) throw new FileNotFoundException();
      return zip_file.getInputStream(zip_entry);
    }

    public string getItem()
    {
      if (zip_entry == null) return null;
      return Utils.getItem(getInputStream());
    }

    /// <summary>
    /// An empty path is the root, so the archive file's own timestamp is returned; -1 marks a
    /// missing entry.
    /// </summary>
    public long lastModified()
    {
      if (path.Length == 0)
      {
        File archive_file = new File(archive);
        return archive_file.lastModified();
      }
      if (zip_entry == null) return -1;
      return zip_entry.getTime();
    }

    public long length()
    {
      if (path.Length == 0) return 0;
      if (zip_entry == null) return -1;
      return zip_entry.getSize();
    }

    public bool exists()
    {
      if (path.Length == 0) return true;
      if (zip_entry == null) return false;
      return true;
    }

    /// <summary>
    /// Entries match by case-insensitive prefix on path, and only direct children are kept: a
    /// remainder with no slash is a file, and one whose only slash is last is a subdirectory,
    /// returned without it. With path "docs/", "docs/a.txt" gives "a.txt", "docs/img/" gives "img",
    /// and "docs/img/b.png" is skipped.
    /// </summary>
    public string[] list()
    {
      Vector v = new Vector();
      string p = path.ToLower();
      int l = p.Length;

      Enumeration e = zip_file.entries();
      while (e.hasMoreElements())
      {
        ZipEntry ze = (ZipEntry) e.nextElement();
        string name = ze.getName();
        string lower = name.ToLower();
        if (lower.StartsWith(p, StringComparison.Ordinal) && (lower.Length > l))
        {
          name = name.Substring(l);
          int i = name.IndexOf('/');
          if (i == -1)
          {
            v.addElement(name);
          }
          else if (i == (name.Length - 1))
          {
            v.addElement(name.Substring(0, i));
          }
        }
      }
      string[] files = new string[v.size()];
      v.copyInto(files);
      return files;
    }

    /// <summary>
    /// When an entry was found, its stored name is used rather than the normalized path.
    /// </summary>
    public string getCanonicalPath()
    {
      if (zip_entry == null)
      {
        return Utils.normalizePath(Utils.concatPaths(archive, path));
      }
      else
      {
        return Utils.normalizePath(Utils.concatPaths(archive, zip_entry.getName()));
      }
    }

    public bool isDirectory()
    {
      if (path.Length == 0) return true;
      if (zip_entry == null) return false;
      return zip_entry.isDirectory();
    }

    public bool isFile()
    {
      if (zip_entry == null) return false;
      return !zip_entry.isDirectory();
    }

    public bool isAbsolute()
    {
      return Utils.isAbsolute(path);
    }
  }
}
