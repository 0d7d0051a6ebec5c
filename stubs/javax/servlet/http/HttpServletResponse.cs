// Stand-in for the Servlet 2.2 API's javax.servlet.http.HttpServletResponse, with its SC_* status codes.
namespace javax.servlet.http
{
    public interface HttpServletResponse : ServletResponse
    {
        const int SC_CONTINUE = 100;
        const int SC_SWITCHING_PROTOCOLS = 101;
        const int SC_OK = 200;
        const int SC_CREATED = 201;
        const int SC_ACCEPTED = 202;
        const int SC_NON_AUTHORITATIVE_INFORMATION = 203;
        const int SC_NO_CONTENT = 204;
        const int SC_RESET_CONTENT = 205;
        const int SC_PARTIAL_CONTENT = 206;
        const int SC_MULTIPLE_CHOICES = 300;
        const int SC_MOVED_PERMANENTLY = 301;
        const int SC_MOVED_TEMPORARILY = 302;
        const int SC_SEE_OTHER = 303;
        const int SC_NOT_MODIFIED = 304;
        const int SC_USE_PROXY = 305;
        const int SC_BAD_REQUEST = 400;
        const int SC_UNAUTHORIZED = 401;
        const int SC_PAYMENT_REQUIRED = 402;
        const int SC_FORBIDDEN = 403;
        const int SC_NOT_FOUND = 404;
        const int SC_METHOD_NOT_ALLOWED = 405;
        const int SC_NOT_ACCEPTABLE = 406;
        const int SC_PROXY_AUTHENTICATION_REQUIRED = 407;
        const int SC_REQUEST_TIMEOUT = 408;
        const int SC_CONFLICT = 409;
        const int SC_GONE = 410;
        const int SC_LENGTH_REQUIRED = 411;
        const int SC_PRECONDITION_FAILED = 412;
        const int SC_REQUEST_ENTITY_TOO_LARGE = 413;
        const int SC_REQUEST_URI_TOO_LONG = 414;
        const int SC_UNSUPPORTED_MEDIA_TYPE = 415;
        const int SC_INTERNAL_SERVER_ERROR = 500;
        const int SC_NOT_IMPLEMENTED = 501;
        const int SC_BAD_GATEWAY = 502;
        const int SC_SERVICE_UNAVAILABLE = 503;
        const int SC_GATEWAY_TIMEOUT = 504;
        const int SC_HTTP_VERSION_NOT_SUPPORTED = 505;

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
