// Stand-in for J#'s java.lang.Math (the members the project calls).
namespace java.lang
{
    public sealed class Math
    {
        private Math() { }

        /// <summary>Java's abs: no overflow check, abs(int.MinValue) is int.MinValue.</summary>
        public static int abs(int a) => a < 0 ? unchecked(-a) : a;
    }
}
