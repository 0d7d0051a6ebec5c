/*
 * Greets the requester by name in a small HTML page. The request arguments are URL-decoded with
 * the response's character encoding, and a piece is taken from them as the name. That name is
 * HTML-escaped before it goes into both the title and the heading.
 */
using System;
using java.io;
using javax.servlet;
using javax.servlet.http;
using velmeren.fenvozo;
using com.ms.iis.fenvozo_net.samples.servlets;
using velmeren.lang;

public class HelloServlet: BaseServlet
{
    public override void service(
                              velmeren.fenvozo.Request _request,
                              velmeren.fenvozo.Response _response)
   {
      PrintWriter writer = _response.getWriter();
      
      // Determine the person we need to say hi to.
      String args           = Utils.getArgs(_request);
      String requesterName  = Utils.decodeURL(args,
                                              _response.getCharacterEncoding());
      // A missing decoded value and a null extraction both fall back to an empty name, so the page
      // then reads just "Hello".
      if(requesterName == null)
        requesterName = "";
      else
      {
        requesterName = DString.extract( requesterName, " ", 1 );         
        if(requesterName == null)
          requesterName = "";
      }

      // Body of the html.
      writer.println("<html>");
      String requesterHtml = System.Security.SecurityElement.Escape(requesterName);
      writer.println("<head><title>Hello " + requesterHtml + "</title></head>");
      writer.println("<body>");
      writer.println("<h1>Hello " + requesterHtml + "</h1>");
      writer.println("</body>");
      writer.println("</html>");
   }  // The service() method.
}  // The HelloServlet class
