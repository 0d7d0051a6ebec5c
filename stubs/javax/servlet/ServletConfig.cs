// Stand-in for the Servlet 2.2 API's javax.servlet.ServletConfig: a servlet's name, init parameters and context.
namespace javax.servlet
{
    public interface ServletConfig
    {
        string getInitParameter(string name);
        java.util.Enumeration getInitParameterNames();
        ServletContext getServletContext();
        string getServletName();
    }
}
