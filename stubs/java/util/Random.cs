// Stand-in for J#'s java.util.Random: Java's 48-bit linear congruential generator.
namespace java.util
{
    public class Random
    {
        private const long Multiplier = 0x5DEECE66DL;
        private const long Addend = 0xBL;
        private const long Mask = (1L << 48) - 1;

        private long seed = (global::System.Random.Shared.NextInt64() ^ Multiplier) & Mask;

        /// <summary>The next pseudorandom value of the given number of bits (at most 32).</summary>
        protected virtual int next(int bits)
        {
            lock (this)
            {
                seed = (seed * Multiplier + Addend) & Mask;
                return (int)((ulong)seed >> (48 - bits));
            }
        }

        public virtual long nextLong() => ((long)next(32) << 32) + next(32);
    }
}
