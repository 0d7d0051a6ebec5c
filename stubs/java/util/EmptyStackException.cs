// Stand-in for J#'s java.util.EmptyStackException, thrown by Stack.pop and peek.
namespace java.util
{
    public class EmptyStackException : java.lang.RuntimeException
    {
        public EmptyStackException() { }
    }
}
