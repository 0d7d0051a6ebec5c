using System;
using javax.servlet.http;
namespace velmeren.fenvozo
{
    public sealed class MessageServlet : HttpServlet
    {
        [com.ms.vjsharp.cor.JavaThrownExceptions("2;javax/servlet/ServletException;java/io/IOException;"), 
        com.ms.vjsharp.cor.JavaFlags(17)]
        public sealed override void  service(HttpServletRequest request, HttpServletResponse response)
        {
            java.io.PrintWriter pw = response.getWriter();
            pw.print(message);
        }
        public MessageServlet():base()
        {
        }
        private System.String message, content_type;
    }
}
