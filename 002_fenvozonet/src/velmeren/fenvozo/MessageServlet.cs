/*
 * Servlet that answers every request with one fixed text taken from its init parameters. init
 * reads "message" (default empty) and "content_type" (default text/html). service overrides the
 * dispatch point for all HTTP methods, so each request gets that content type and that message.
 */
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
            response.setContentType(content_type);
            java.io.PrintWriter pw = response.getWriter();
            pw.print(message);
        }
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;javax/servlet/ServletException;"), 
        com.ms.vjsharp.cor.JavaFlags(17)]
        public sealed override void init(javax.servlet.ServletConfig config)
        {
            // base.init runs first so the servlet keeps its config for the inherited accessors
            // before the parameters are read.
            base.init(config);
            message = config.getInitParameter("message");
            if (message == null)
                message = "";
            content_type = config.getInitParameter("content_type");
            if (content_type == null)
                content_type = "text/html";
        }
        public MessageServlet():base()
        {
        }
        private System.String message, content_type;
    }
}
