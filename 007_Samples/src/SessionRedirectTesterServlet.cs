/*
 * Shows a single link back to sessiontester.html. The link goes through encodeURL so the servlet
 * API can add session tracking to it when needed, letting the session carry over on return.
 */
using java.io;
using velmeren.fenvozo;
using com.ms.iis.fenvozo_net.samples.servlets;
using javax.servlet;
using javax.servlet.http;

public class SessionRedirectTesterServlet: BaseServlet
{
   public override void service(
                 velmeren.fenvozo.Request _request,
                 velmeren.fenvozo.Response _response)
   {
      PrintWriter writer = _response.getWriter();
      
      writer.println("<html>");
      writer.println("<head><title>Session Redirect Tester Servlet</title></head>");
      writer.println("<body>");
      writer.println("<a href=\""
                     + _response.encodeURL("./sessiontester.html")
                     + "\">Click here to return to Session Tester Servlet.</a>");
      writer.println("</body>");
      writer.println("</html>");
   }
}
