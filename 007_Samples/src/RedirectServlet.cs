/*
 * Answers every request with a redirect to hello.html, relative to the current path, and writes no
 * page body.
 */
using java.io;
using velmeren.fenvozo;
using com.ms.iis.fenvozo_net.samples.servlets;
using javax.servlet;
using javax.servlet.http;

public class RedirectServlet: BaseServlet
{
   public override void service(
                 velmeren.fenvozo.Request _request,
                 velmeren.fenvozo.Response _response)
   {
      _response.sendRedirect("./hello.html");
   }
}
