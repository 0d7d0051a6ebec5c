// Stand-in for the Servlet 2.2 API's javax.servlet.Servlet: what the server calls on every servlet.
namespace javax.servlet
{
    public interface Servlet
    {
        void init(ServletConfig config);
        void service(ServletRequest request, ServletResponse response);
        void destroy();
    }
}
