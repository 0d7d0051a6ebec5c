// Stand-in for the Servlet 2.2 API's javax.servlet.ServletResponse: the reply to a client, whatever the protocol.
namespace javax.servlet
{
    public interface ServletResponse
    {
        string getCharacterEncoding();
        ServletOutputStream getOutputStream();
        java.io.PrintWriter getWriter();
        void setContentLength(int len);
        void setContentType(string type);
        void setBufferSize(int size);
        int getBufferSize();
        void flushBuffer();
        bool isCommitted();
        void reset();
        void setLocale(java.util.Locale loc);
        java.util.Locale getLocale();
    }
}
