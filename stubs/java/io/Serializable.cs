// Stand-in for J#'s java.io.Serializable: the marker interface of classes whose objects ObjectOutputStream may write.
namespace java.io
{
    public interface Serializable
    {
    }
}
