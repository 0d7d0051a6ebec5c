// Stand-in for the Servlet 2.2 API's javax.servlet.http.HttpSession: a user's session and the values bound to it.
namespace javax.servlet.http
{
    public interface HttpSession
    {
        long getCreationTime();
        string getId();
        long getLastAccessedTime();
        void setMaxInactiveInterval(int interval);
        int getMaxInactiveInterval();
        HttpSessionContext getSessionContext();
        object getAttribute(string name);
        object getValue(string name);
        java.util.Enumeration getAttributeNames();
        string[] getValueNames();
        void setAttribute(string name, object value);
        void putValue(string name, object value);
        void removeAttribute(string name);
        void removeValue(string name);
        void invalidate();
        bool isNew();
    }
}
