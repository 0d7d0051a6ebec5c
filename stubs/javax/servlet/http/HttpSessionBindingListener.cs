// Stand-in for the Servlet 2.2 API's javax.servlet.http.HttpSessionBindingListener: told when it is bound to or unbound from a session.
namespace javax.servlet.http
{
    public interface HttpSessionBindingListener
    {
        void valueBound(HttpSessionBindingEvent @event);
        void valueUnbound(HttpSessionBindingEvent @event);
    }
}
