// Stand-in for J#'s java.lang.Runnable.
namespace java.lang
{
    public interface Runnable
    {
        void run();
    }
}
