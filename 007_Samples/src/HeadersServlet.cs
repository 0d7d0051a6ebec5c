/*
 * Renders an HTML page that echoes request details back to the client. service writes the page
 * shell and calls server_variables and then headers, and both helpers append to the same
 * PrintWriter taken from the response. Each printed value passes through escapeHtml, so
 * request-controlled text shows as literal characters inside the markup. The two static helpers
 * take the writer and request as arguments and use no servlet state.
 */
using System;
using java.io;
using velmeren.fenvozo;
using com.ms.iis.fenvozo_net.samples.servlets;
using javax.servlet;
using javax.servlet.http;
using System.Runtime.CompilerServices;

public class HeadersServlet: BaseServlet
{
   public override void service(
                 velmeren.fenvozo.Request _request,
                 velmeren.fenvozo.Response _response)
   {
      // Every later println, including those inside the helper methods, goes to this one writer,
      // so the order of calls below is the order of the page.
      PrintWriter writer = _response.getWriter();

      // Body of the html.
      writer.println("<html>");
      writer.println("<head><title>Display Headers Servlet</title></head>");
      writer.println("<body>");
      // Server variables are printed before headers, so they appear first on the page.
      server_variables(writer, _request);
      headers(writer, _request);
      writer.println("</body>");
      writer.println("</html>");
   }  // The service() method.
    
   public static void server_variables(
                         PrintWriter writer,
                         Request     _request)
   {
      writer.println("<h1>Server Variables:</h1>");
      writer.println("<lit>");
      // When a getter returns null, escapeHtml returns null and C# string concatenation treats it
      // as empty, so a request without authentication prints AUTH_TYPE = [].
      writer.println("AUTH_TYPE = [" + escapeHtml(_request.getAuthType())
                     + "]<br>");
      writer.println("REQUEST_METHOD = [" + escapeHtml(_request.getMethod())
                     + "]<br>");
      writer.println("PATH_INFO = [" + escapeHtml(_request.getPathInfo())
                     + "]<br>");
      writer.println("PATH_TRANSLATED = [" + escapeHtml(_request.getPathTranslated())
                     + "]<br>");
      writer.println("QUERY_STRING = [" + escapeHtml(_request.getQueryString())
                     + "]<br>");
      writer.println("REQUEST_URI = [" + escapeHtml(_request.getRequestURI())
                     + "]<br>");
      // The value shown as SCRIPT_NAME comes from the servlet path.
      writer.println("SCRIPT_NAME = [" + escapeHtml(_request.getServletPath())
                     + "]<br>");
      writer.println("LOCAL_ADDR = [" + escapeHtml(_request.getLocalAddr())
                     + "]<br>");
      writer.println("SERVER_PROTOCOL = [" + escapeHtml(_request.getProtocol())
                     + "]<br>");
      writer.println("REMOTE_ADDR = [" + escapeHtml(_request.getRemoteAddr())
                     + "]<br>");
      writer.println("REMOTE_HOST = [" + escapeHtml(_request.getRemoteHost())
                     + "]<br>");
      writer.println("SCHEME = [" + escapeHtml(_request.getScheme())
                     + "]<br>");
      writer.println("SERVER_NAME = [" + escapeHtml(_request.getServerName())
                     + "]<br>");
      writer.println("SERVER_PORT = [" + _request.getServerPort()
                     + "]<br>");
      writer.println("</lit>");
   }  /// The server_variables() method
   
   public static void headers( 
                         PrintWriter writer,
                         velmeren.fenvozo.Request _request)
   {
      writer.println("<h1>Headers:</h1>");
      writer.println("<lit>");

      java.util.Enumeration headers;
      // The outer loop walks the distinct header names, and the inner loop fetches every value
      // sent under each name.
      java.util.Enumeration e = _request.getHeaderNames();
      
      while (e.hasMoreElements())
      {
         String headerName = (String)e.nextElement();
         headers = _request.getHeaders(headerName);

         // A header name can carry several values, and each gets its own line, so a request with
         // two Accept headers prints an Accept = [...] line twice.
         while (headers.hasMoreElements())
         {
            writer.println(escapeHtml(headerName) + " = ["
                  + escapeHtml(headers.nextElement()) + "]<br>");
         }
      }
      
      writer.println("</lit>");
   }  /// The headers() method

   /// <summary>
   /// SecurityElement.Escape replaces &lt;, &gt;, &amp;, " and ' with XML entities, so a value of
   /// &lt;b&gt; prints as &amp;lt;b&amp;gt;. A null value passes through as null.
   /// </summary>
   private static String escapeHtml(Object value)
   {
      return value == null ? null
         : System.Security.SecurityElement.Escape(value.ToString());
   }
}  /// The HeadersServlet class
