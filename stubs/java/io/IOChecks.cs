// Helper for the java.io stand-ins (not a Java type): argument checks and the translation of .NET I/O errors to Java's.
using System;

namespace java.io
{
    internal static class IOChecks
    {
        /// <summary>Java's checks on (array, offset, length) arguments.</summary>
        internal static void Range(Array b, int off, int len)
        {
            if (b == null)
                throw new java.lang.NullPointerException();
            if (off < 0 || len < 0 || len > b.Length - off)
                throw new java.lang.IndexOutOfBoundsException();
        }

        internal static void Range(string s, int off, int len)
        {
            if (s == null)
                throw new java.lang.NullPointerException();
            if (off < 0 || len < 0 || len > s.Length - off)
                throw new java.lang.IndexOutOfBoundsException();
        }

        /// <summary>An I/O failure, which PrintStream and PrintWriter swallow.</summary>
        internal static bool IsIOError(Exception e) =>
            e is IOException || e is System.IO.IOException || e is ObjectDisposedException || e is System.Net.Sockets.SocketException;

        /// <summary>Gives the Java exception for a .NET one thrown while reading or writing.</summary>
        internal static Exception Translate(Exception e)
        {
            switch (e)
            {
                case IOException:
                case java.lang.RuntimeException:
                    return e;
                case ObjectDisposedException:
                    return new IOException("Stream closed");
                case System.IO.IOException when e.InnerException is System.Net.Sockets.SocketException:
                case System.Net.Sockets.SocketException:
                    return java.net.Socket.Translate(e);
                case System.IO.IOException:
                case UnauthorizedAccessException:
                case NotSupportedException:
                    return new IOException(e.Message);
                default:
                    return e;
            }
        }

        /// <summary>Gives the Java exception for a .NET one thrown while opening a file.</summary>
        internal static Exception TranslateOpen(string path, Exception e)
        {
            switch (e)
            {
                case System.IO.FileNotFoundException:
                case System.IO.DirectoryNotFoundException:
                    return new FileNotFoundException(path + " (No such file or directory)");
                case UnauthorizedAccessException:
                    return new FileNotFoundException(path + (System.IO.Directory.Exists(path) ? " (Is a directory)" : " (Permission denied)"));
                case System.IO.IOException:
                case ArgumentException:
                case NotSupportedException:
                    return new FileNotFoundException(path + " (" + e.Message + ")");
                default:
                    return e;
            }
        }
    }
}
