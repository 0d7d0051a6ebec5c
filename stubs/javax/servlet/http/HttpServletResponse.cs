// Stand-in for the Servlet 2.2 API's javax.servlet.http.HttpServletResponse, with its SC_* status codes.
namespace javax.servlet.http
{
    public interface HttpServletResponse : ServletResponse
    {
        /// <summary>
        /// Only some of the API's status codes are declared here; others, such as SC_BAD_REQUEST
        /// (400) and SC_INTERNAL_SERVER_ERROR (500), are not.
        /// </summary>
        const int SC_OK = 200;
        const int SC_PARTIAL_CONTENT = 206;
        const int SC_MOVED_TEMPORARILY = 302;
        const int SC_NOT_MODIFIED = 304;
        const int SC_FORBIDDEN = 403;
        const int SC_NOT_FOUND = 404;
        const int SC_METHOD_NOT_ALLOWED = 405;
        const int SC_NOT_ACCEPTABLE = 406;
        const int SC_NOT_IMPLEMENTED = 501;

        void addCookie(Cookie cookie);
        bool containsHeader(string name);
        string encodeURL(string url);
        string encodeRedirectURL(string url);
        string encodeUrl(string url);
        string encodeRedirectUrl(string url);
        void sendError(int sc, string msg);
        void sendError(int sc);
        void sendRedirect(string location);
        void setDateHeader(string name, long date);
        void addDateHeader(string name, long date);
        void setHeader(string name, string value);
        void addHeader(string name, string value);
        void setIntHeader(string name, int value);
        void addIntHeader(string name, int value);
        void setStatus(int sc);
        void setStatus(int sc, string sm);
    }
}
