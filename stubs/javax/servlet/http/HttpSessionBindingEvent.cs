// Stand-in for the Servlet 2.2 API's javax.servlet.http.HttpSessionBindingEvent: what a bound or unbound listener is handed (no listener here reads it).
namespace javax.servlet.http
{
    public class HttpSessionBindingEvent
    {
        public HttpSessionBindingEvent(HttpSession session, string name)
        {
        }
    }
}
