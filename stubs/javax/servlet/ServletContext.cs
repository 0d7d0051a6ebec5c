// Stand-in for the Servlet 2.2 API's javax.servlet.ServletContext: a web application as its servlets see it.
namespace javax.servlet
{
    public interface ServletContext
    {
        ServletContext getContext(string uripath);
        int getMajorVersion();
        int getMinorVersion();
        string getMimeType(string file);
        java.net.URL getResource(string path);
        java.io.InputStream getResourceAsStream(string path);
        RequestDispatcher getRequestDispatcher(string path);
        RequestDispatcher getNamedDispatcher(string name);
        Servlet getServlet(string name);
        java.util.Enumeration getServlets();
        java.util.Enumeration getServletNames();
        void log(string msg);
        void log(java.lang.Exception exception, string msg);
        void log(string message, java.lang.Throwable throwable);
        string getRealPath(string path);
        string getServerInfo();
        string getInitParameter(string name);
        java.util.Enumeration getInitParameterNames();
        object getAttribute(string name);
        java.util.Enumeration getAttributeNames();
        void setAttribute(string name, object @object);
        void removeAttribute(string name);
    }
}
