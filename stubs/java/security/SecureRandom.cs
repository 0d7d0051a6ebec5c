// Stand-in for J#'s java.security.SecureRandom: a java.util.Random whose bits come from the system's
// cryptographic generator (System.Security.Cryptography.RandomNumberGenerator), as session ids need.
using RandomNumberGenerator = System.Security.Cryptography.RandomNumberGenerator;

namespace java.security
{
    public class SecureRandom : java.util.Random
    {
        public SecureRandom() { }

        /// <summary>As Java's SecureRandom: every value of Random (nextLong, nextInt, ...) is built from these bits.</summary>
        protected override int next(int bits)
        {
            global::System.Span<byte> bytes = stackalloc byte[4];
            RandomNumberGenerator.Fill(bytes);
            return (int)(global::System.BitConverter.ToUInt32(bytes) >> (32 - bits));
        }
    }
}
