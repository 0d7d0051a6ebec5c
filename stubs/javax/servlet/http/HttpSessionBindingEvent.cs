// Stand-in for the Servlet 2.2 API's javax.servlet.http.HttpSessionBindingEvent: which session a listener was bound to, and under what name.
namespace javax.servlet.http
{
    public class HttpSessionBindingEvent
    {
        private readonly HttpSession session;
        private readonly string name;

        public HttpSessionBindingEvent(HttpSession session, string name)
        {
            this.session = session;
            this.name = name;
        }

        public virtual HttpSession getSession() => session;

        public virtual string getName() => name;
    }
}
