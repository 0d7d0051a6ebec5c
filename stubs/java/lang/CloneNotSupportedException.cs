// Stand-in for J#'s java.lang.CloneNotSupportedException.
namespace java.lang
{
    public class CloneNotSupportedException : java.lang.Exception
    {
        public CloneNotSupportedException(string message) : base(message) { }
    }
}
