// Stand-in for the Servlet 2.2 API's javax.servlet.SingleThreadModel: marks a servlet that serves one request at a time.
namespace javax.servlet
{
    public interface SingleThreadModel
    {
    }
}
