// Stand-in for the Servlet 2.2 API's javax.servlet.RequestDispatcher: hands a request on to another resource.
namespace javax.servlet
{
    public interface RequestDispatcher
    {
        void forward(ServletRequest request, ServletResponse response);
        void include(ServletRequest request, ServletResponse response);
    }
}
