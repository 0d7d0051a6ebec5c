/*
 * Asks for a name with a GET form that submits to simpleform.html and greets the user once one is
 * sent. The name parameter sets the case: absent shows the form, empty shows a retry link, and
 * non-empty shows the greeting. The greeting's retry link carries the name back as oldvalue to
 * prefill the form.
 */
using System;
using java.io;
using javax.servlet;
using velmeren.fenvozo;
using com.ms.iis.fenvozo_net.samples.servlets;

public class SimpleFormServlet: BaseServlet
{
   public override void service(
                           Request _request,
                           velmeren.fenvozo.Response _response)
   {
      PrintWriter writer = _response.getWriter();

      // Body of the html.
      writer.println("<html>");
      writer.println("<head><title>Simple Entry Form Servlet</title></head>");
      writer.println("<body>");

      String     name    = _request.getParameter("name");
      if (name == null)
      {
         // No name specified. Prompt the client.
         String oldValue = _request.getParameter("oldvalue");
         // The prefill text comes from a retry link. It is HTML-escaped because it sits inside a
         // quoted attribute.
         if (oldValue == null)
            oldValue = "";
         writer.println("Please enter your name");
         writer.println("<br>");
         writer.println("<form action=\"./simpleform.html\" method=\"get\">");
         writer.println("<input type=\"text\" name=\"name\" value=\""
                        + System.Security.SecurityElement.Escape(oldValue) + "\">");
         writer.println("<br>");
         writer.println("<input type=\"submit\" value=\"Submit\">");
         writer.println("<input type=\"reset\" value=\"Reset\">");
         writer.println("</form>");
      }
      else if (name.Length == 0)
      {
         // Name is the empty string.
         writer.println("<h1>Please enter your name</h1>");
         writer.println("<br>");
         writer.println("[ <a href=\"./simpleform.html?oldvalue=\">try again</a> ]");
      }
      else
      {
         // Say hi to the client.
         writer.println("<h1>Hello " + System.Security.SecurityElement.Escape(name) + "</h1>");
         writer.println("<br>");
         // The name is URL-encoded for the query string, then HTML-escaped for the attribute; for
         // example, "A&B" becomes "A%26B".
         writer.println("[ <a href=\"./simpleform.html?oldvalue="
                        + System.Security.SecurityElement.Escape(Uri.EscapeDataString(name))
                        + "\">try again</a> ]");
      }
      writer.println("</body>");
      writer.println("</html>");
   }  /// The service() method.
}  /// The SimpleFormServlet class
