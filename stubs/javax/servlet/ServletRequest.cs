// Stand-in for the Servlet 2.2 API's javax.servlet.ServletRequest: a client request, whatever the protocol.
namespace javax.servlet
{
    public interface ServletRequest
    {
        object getAttribute(string name);
        java.util.Enumeration getAttributeNames();
        string getCharacterEncoding();
        int getContentLength();
        string getContentType();
        ServletInputStream getInputStream();
        string getParameter(string name);
        java.util.Enumeration getParameterNames();
        string[] getParameterValues(string name);
        string getProtocol();
        string getScheme();
        string getServerName();
        int getServerPort();
        java.io.BufferedReader getReader();
        string getRemoteAddr();
        string getRemoteHost();
        void setAttribute(string name, object o);
        void removeAttribute(string name);
        java.util.Locale getLocale();
        java.util.Enumeration getLocales();
        bool isSecure();
        RequestDispatcher getRequestDispatcher(string path);
        string getRealPath(string path);
    }
}
