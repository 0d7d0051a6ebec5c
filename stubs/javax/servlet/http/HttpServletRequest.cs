// Stand-in for the Servlet 2.2 API's javax.servlet.http.HttpServletRequest (plus 2.3's getRequestURL, which the server offers).
namespace javax.servlet.http
{
    public interface HttpServletRequest : ServletRequest
    {
        string getAuthType();
        Cookie[] getCookies();
        long getDateHeader(string name);
        string getHeader(string name);
        java.util.Enumeration getHeaders(string name);
        java.util.Enumeration getHeaderNames();
        int getIntHeader(string name);
        string getMethod();
        string getPathInfo();
        string getPathTranslated();
        string getContextPath();
        string getQueryString();
        string getRemoteUser();
        bool isUserInRole(string role);
        java.security.Principal getUserPrincipal();
        string getRequestedSessionId();
        string getRequestURI();
        java.lang.StringBuffer getRequestURL();
        string getServletPath();
        HttpSession getSession(bool create);
        HttpSession getSession();
        bool isRequestedSessionIdValid();
        bool isRequestedSessionIdFromCookie();
        bool isRequestedSessionIdFromURL();
        bool isRequestedSessionIdFromUrl();
    }
}
