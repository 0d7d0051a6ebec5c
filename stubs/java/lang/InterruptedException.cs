// Stand-in for J#'s java.lang.InterruptedException.
namespace java.lang
{
    public class InterruptedException : java.lang.Exception
    {
        public InterruptedException() { }
        public InterruptedException(string message) : base(message) { }
    }
}
