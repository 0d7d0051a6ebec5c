// Stand-in for J#'s java.text.ParseException, thrown when a date does not match its format.
namespace java.text
{
    public class ParseException : java.lang.Exception
    {
        private readonly int errorOffset;

        public ParseException(string s, int errorOffset) : base(s)
        {
            this.errorOffset = errorOffset;
        }

        public virtual int getErrorOffset() => errorOffset;
    }
}
