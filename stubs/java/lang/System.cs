// Stand-in for J#'s java.lang.System: out/err over the console, the clock and arraycopy.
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
            // A non-array argument gives IllegalArgumentException here; Java throws
            // ArrayStoreException.
            if (!(src is global::System.Array source) || !(dest is global::System.Array destination))
                throw new IllegalArgumentException("arraycopy: source and destination must be arrays");
            if (srcPos < 0 || destPos < 0 || length < 0 || srcPos > source.Length - length || destPos > destination.Length - length)
                throw new IndexOutOfBoundsException("arraycopy: last source index " + ((long)srcPos + length) + " of " + source.Length
                    + ", last destination index " + ((long)destPos + length) + " of " + destination.Length);
            // Array.Copy widens primitives, such as int[] into long[], where Java throws
            // ArrayStoreException.
            global::System.Array.Copy(source, srcPos, destination, destPos, length);
        }
    }
}
