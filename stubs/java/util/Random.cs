// Stand-in for J#'s java.util.Random: Java's 48-bit linear congruential generator.
namespace java.util
{
    public class Random
    {
        private const long Multiplier = 0x5DEECE66DL;
        private const long Addend = 0xBL;
        private const long Mask = (1L << 48) - 1;

        private long seed;

        public Random() : this(global::System.Random.Shared.NextInt64()) { }

        public Random(long seed)
        {
            setSeed(seed);
        }

        public virtual void setSeed(long seed)
        {
            lock (this)
                this.seed = (seed ^ Multiplier) & Mask;
        }

        /// <summary>The next pseudorandom value of the given number of bits (at most 32).</summary>
        protected virtual int next(int bits)
        {
            lock (this)
            {
                seed = (seed * Multiplier + Addend) & Mask;
                return (int)((ulong)seed >> (48 - bits));
            }
        }

        public virtual int nextInt() => next(32);

        public virtual int nextInt(int bound)
        {
            if (bound <= 0)
                throw new java.lang.IllegalArgumentException("bound must be positive");
            if ((bound & -bound) == bound)
                return (int)((bound * (long)next(31)) >> 31);
            int bits, val;
            do
            {
                bits = next(31);
                val = bits % bound;
            }
            while (bits - val + (bound - 1) < 0);
            return val;
        }

        public virtual long nextLong() => ((long)next(32) << 32) + next(32);

        public virtual bool nextBoolean() => next(1) != 0;

        public virtual double nextDouble() => (((long)next(26) << 27) + next(27)) * (1.0 / (1L << 53));

        public virtual void nextBytes(sbyte[] bytes)
        {
            for (int i = 0; i < bytes.Length;)
            {
                for (int rnd = nextInt(), n = global::System.Math.Min(bytes.Length - i, 4); n-- > 0; rnd >>= 8)
                    bytes[i++] = (sbyte)rnd;
            }
        }
    }
}
