// Stand-in for J#'s java.lang.System: out/err over the console, the clock, arraycopy and the system properties.
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace java.lang
{
    public sealed class System
    {
        private System() { }

        public static readonly java.io.PrintStream @out = new java.io.PrintStream(new java.io.DotNetOutputStream(global::System.Console.OpenStandardOutput()), true);

        public static readonly java.io.PrintStream err = new java.io.PrintStream(new java.io.DotNetOutputStream(global::System.Console.OpenStandardError()), true);

        /// <summary>Milliseconds since 1970-01-01T00:00:00Z.</summary>
        public static long currentTimeMillis() => global::System.DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

        /// <summary>Java's arraycopy: copies as if through a temporary array, so src and dest may overlap.</summary>
        public static void arraycopy(object src, int srcPos, object dest, int destPos, int length)
        {
            if (src == null || dest == null)
                throw new NullPointerException();
            if (!(src is global::System.Array source) || !(dest is global::System.Array destination))
                throw new IllegalArgumentException("arraycopy: source and destination must be arrays");
            if (srcPos < 0 || destPos < 0 || length < 0 || srcPos > source.Length - length || destPos > destination.Length - length)
                throw new IndexOutOfBoundsException("arraycopy: last source index " + ((long)srcPos + length) + " of " + source.Length
                    + ", last destination index " + ((long)destPos + length) + " of " + destination.Length);
            global::System.Array.Copy(source, srcPos, destination, destPos, length);
        }

        /// <summary>The Java system property of that name, or null.</summary>
        public static string getProperty(string key)
        {
            if (key == null)
                throw new NullPointerException("key can't be null");
            if (key.Length == 0)
                throw new IllegalArgumentException("key can't be empty");
            return properties().TryGetValue(key, out string value) ? value : null;
        }

        private static Dictionary<string, string> properties()
        {
            string osName = global::System.OperatingSystem.IsWindows() ? "Windows" : global::System.OperatingSystem.IsLinux() ? "Linux"
                : global::System.OperatingSystem.IsMacOS() ? "Mac OS X" : RuntimeInformation.OSDescription;
            string osArch = RuntimeInformation.OSArchitecture switch
            {
                Architecture.X64 => "amd64",
                Architecture.X86 => "x86",
                Architecture.Arm64 => "aarch64",
                Architecture.Arm => "arm",
                Architecture other => other.ToString().ToLowerInvariant(),
            };
            return new Dictionary<string, string>
            {
                ["file.separator"] = Path.DirectorySeparatorChar.ToString(),
                ["line.separator"] = global::System.Environment.NewLine,
                ["path.separator"] = Path.PathSeparator.ToString(),
                ["java.io.tmpdir"] = Path.GetTempPath(),
                ["os.arch"] = osArch,
                ["os.name"] = osName,
                ["os.version"] = global::System.Environment.OSVersion.Version.ToString(),
                ["user.dir"] = global::System.Environment.CurrentDirectory,
                ["user.home"] = global::System.Environment.GetFolderPath(global::System.Environment.SpecialFolder.UserProfile),
                ["user.name"] = global::System.Environment.UserName,
            };
        }
    }
}
