// Stand-in for J#'s java.util.zip.ZipException, thrown when a file is not a readable zip archive.
namespace java.util.zip
{
    public class ZipException : java.io.IOException
    {
        public ZipException(string message) : base(message) { }
    }
}
