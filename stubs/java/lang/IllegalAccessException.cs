// Stand-in for J#'s java.lang.IllegalAccessException: thrown by Class.newInstance when the no-argument constructor is not public.
namespace java.lang
{
    public class IllegalAccessException : Exception
    {
        public IllegalAccessException(string message) : base(message) { }
    }
}
