/*
 * Writes a greeting to the servlet log and echoes it back in an HTML page. The message is "hello",
 * with a name appended when the request has a query string whose decoded arguments yield one. It
 * is HTML-escaped only in the page, not in the log.
 */
using System;
using java.io;
using velmeren.fenvozo;
using com.ms.iis.fenvozo_net.samples.servlets;
using javax.servlet;
using javax.servlet.http;

public class LogServlet: BaseServlet
{
   public override void service(
                 velmeren.fenvozo.Request _request,
                 velmeren.fenvozo.Response _response)
   {
      // Determine the phrase to be logged.
      String query  = _request.getQueryString();
      String message;
      // Each failure along the way falls back to plain "hello": no query string, a null decoded
      // value or a null extraction. For example, a decoded value whose extraction yields "Ann"
      // logs "hello Ann".
      if (query == null)
      {
         message = "hello";
      }
      else
      {
         String args  = Utils.getArgs(_request);
         String value = Utils.decodeURL(args,
                                        _response.getCharacterEncoding());
         if(value == null)
         {
            message = "hello";
         }
         else
         {
            String name = velmeren.lang.DString.extract( value, " ", 1 );
            if(name == null)
               message = "hello";
            else
               message = "hello " + name;
         }
      }
      log(message);
      
      // Body of the html.
      PrintWriter writer = _response.getWriter();
      writer.println("<html>");
      writer.println("<head><title>Log Servlet</title></head>");
      writer.println("<body>");
      writer.println("<lit>");
      writer.println("[" + System.Security.SecurityElement.Escape(message)
                     + "] was sent to the log file");
      writer.println("</lit>");
      writer.println("</body>");
      writer.println("</html>");
   }  // The service() method.
}  // The LogServlet class
