// Stand-in for J#'s java.lang.StringIndexOutOfBoundsException: thrown by the StringImpl and StringBuffer helpers.
namespace java.lang
{
    public class StringIndexOutOfBoundsException : IndexOutOfBoundsException
    {
        public StringIndexOutOfBoundsException(string message) : base(message) { }
    }
}
