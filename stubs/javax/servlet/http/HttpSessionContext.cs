// Stand-in for the Servlet 2.2 API's javax.servlet.http.HttpSessionContext (deprecated there): the sessions by id.
namespace javax.servlet.http
{
    public interface HttpSessionContext
    {
        HttpSession getSession(string sessionId);
        java.util.Enumeration getIds();
    }
}
