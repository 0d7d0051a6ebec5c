// Stand-in for J#'s java.util.EmptyStackException, thrown by Stack.pop.
namespace java.util
{
    public class EmptyStackException : java.lang.RuntimeException
    {
        public EmptyStackException() { }
    }
}
