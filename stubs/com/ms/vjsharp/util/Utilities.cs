// Stand-in for J#'s com.ms.vjsharp.util.Utilities: what J# runs when a program's main returns.
namespace com.ms.vjsharp.util
{
    public sealed class Utilities
    {
        private Utilities() { }

        /// <summary>
        /// Java's end of main: flushes System.out and System.err, then waits until every started
        /// non-daemon java.lang.Thread has ended (those run on background .NET threads).
        /// </summary>
        public static void cleanupAfterMainReturns()
        {
            java.lang.System.@out.flush();
            java.lang.System.err.flush();
            java.lang.Thread.joinNonDaemonThreads();
            java.lang.System.@out.flush();
            java.lang.System.err.flush();
        }
    }
}
