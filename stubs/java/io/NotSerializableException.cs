// Stand-in for J#'s java.io.NotSerializableException: ObjectOutputStream was given an object of a class that is not serializable.
namespace java.io
{
    public class NotSerializableException : IOException
    {
        public NotSerializableException(string className) : base(className) { }
    }
}
