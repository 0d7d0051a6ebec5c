/*
 * Lets a user set, remove and view servlet-context attributes through an HTML form that submits
 * back to servletcontexttester.html. Init seeds two attributes. Each request first applies the
 * submitted action, then shows the whole context through DumpServletContextServlet and redraws the
 * form, unless the action redirects. Because the context is shared by the web application, changes
 * made here persist between requests.
 */
using java.io;
using System;
using velmeren.fenvozo;
using com.ms.iis.fenvozo_net.samples.servlets;
using javax.servlet;
using javax.servlet.http;

public class ServletContextTesterServlet: BaseServlet
{
   public override void init(ServletConfig _config)
   {
      base.init(_config);

      ServletContext context = getServletContext();
      context.setAttribute("init_key1", "init_value1");
      context.setAttribute("init_key2", "init_value2");
   }

   public override void service(
                 velmeren.fenvozo.Request _request,
                 velmeren.fenvozo.Response _response)
   {
      ServletContext context = getServletContext();
      String action = _request.getParameter("action");
      if (action != null)
      {
         // Action names are matched ignoring case, so the submit button labels such as "Set Value"
         // select them. An unknown action just falls through to the page.
         if (action.Equals("set value", StringComparison.OrdinalIgnoreCase))
         {
            String key;
            String value;
            key = _request.getParameter("key");
            if (key == null) key = "";
            value = _request.getParameter("value");
            if (value == null) value = "";
            
            // An empty or missing key sets nothing, while a missing value is stored as an empty
            // string.
            if (key.Length > 0)
               context.setAttribute(key, value);
         }
         else if (action.Equals("remove value", StringComparison.OrdinalIgnoreCase))
         {
            String key;
            key = _request.getParameter("key");
            if (key == null) key = "";
            context.removeAttribute(key);
         }
         else if (action.Equals("dump servlet context", StringComparison.OrdinalIgnoreCase))
         {
            // encodeRedirectURL may add the session ID to the URL. Returning here keeps any page
            // body from being written after the redirect.
            String redirectURL = _response.encodeRedirectURL("./dumpservletcontext.html");
            _response.sendRedirect(redirectURL);
            return;
         }
      }

      PrintWriter writer = _response.getWriter();
      writer.println("<html>");
      writer.println("<head><title>Servlet Context Tester Servlet</title></head>");
      writer.println("<body>");
      writer.println("<h1>Servlet Context Tester Servlet</h1>");
      
      writer.println("<hr>");
      DumpServletContextServlet.dump_servlet_context(writer, context);
      writer.println("<hr>");

      writer.println(
            "<form action=\""+ _response.encodeURL("./servletcontexttester.html") +"\" method=\"get\">");
      writer.println("Key: ");
      // Both fields start empty on every render, so each action needs the key typed again.
      writer.println("<input type=\"text\" name=\"key\" value=\"\">");
      writer.println("<br>");
      writer.println("Value: ");
      writer.println("<input type=\"text\" name=\"value\" value=\"\">");
      writer.println("<p>");
      writer.println("<input type=\"submit\" name = \"action\" value=\"Set Value\">");
      writer.println("<input type=\"submit\" name = \"action\" value=\"Remove Value\">");
      writer.println("<input type=\"submit\" name = \"action\" value=\"Dump Servlet Context\">");
      writer.println("</form>");

      writer.println("</body>");
      writer.println("</html>");
   }
}
