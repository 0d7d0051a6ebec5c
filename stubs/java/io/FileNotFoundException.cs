// Stand-in for J#'s java.io.FileNotFoundException.
namespace java.io
{
    public class FileNotFoundException : IOException
    {
        public FileNotFoundException() { }
        public FileNotFoundException(string message) : base(message) { }
    }
}
