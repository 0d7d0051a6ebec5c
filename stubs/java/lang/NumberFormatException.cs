// Stand-in for J#'s java.lang.NumberFormatException: thrown by Integer.parseInt and Long.parseLong.
namespace java.lang
{
    public class NumberFormatException : IllegalArgumentException
    {
        public NumberFormatException(string message) : base(message) { }
    }
}
