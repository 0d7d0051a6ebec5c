// Stand-in for J#'s java.lang.IllegalThreadStateException: thrown by Thread.start on a started thread and Thread.setDaemon on a live one.
namespace java.lang
{
    public class IllegalThreadStateException : IllegalArgumentException
    {
        public IllegalThreadStateException() { }
    }
}
