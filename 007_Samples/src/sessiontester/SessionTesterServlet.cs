/*
 * Demonstrates servlet session handling on one page. It first reports which session ID the client
 * sent and how it was sent. It then gets or creates the session and keeps a per-session visit
 * counter under the key "dekko.html", with timing text under "dekko2.html". Form fields named key,
 * value and action let the user store or remove session entries. The Dump Session button instead
 * redirects to dumpsession.html. HTML is written as it is computed, so the redirect branch returns
 * before the closing tags.
 */
using System;
using java.io;
using velmeren.fenvozo;
using com.ms.iis.fenvozo_net.samples.servlets;
using javax.servlet;
using javax.servlet.http;
using System.Runtime.CompilerServices;

public class SessionTesterServlet: BaseServlet
{
   /// <summary>
   /// Pairs a string value with the servlet instance passed in. The constructor sets both fields
   /// and does nothing else.
   /// </summary>
   public class Resident
   {
      public String value;
      private SessionTesterServlet outer;

      public Resident(SessionTesterServlet _outer, String _value)
   {
      outer = _outer;
      value = _value;
   }
   }  /// Inner class Resident.

   public override void service(
                 velmeren.fenvozo.Request _request,
                 velmeren.fenvozo.Response _response)
   {
      PrintWriter writer = _response.getWriter();
      
      writer.println("<html>");
      writer.println("<head><title>Session Tester Servlet</title></head>");
      writer.println("<body>");
      writer.println("<h1>Session Tester Servlet</h1>");
       
      {
         writer.println("<h1>Request Information:</h1>");
         writer.println("<lit>");
         
         Object value;
         
         // The requested-session values are read before getSession is called. They therefore
         // describe what arrived with the request, not the session obtained below.
         value = _request.getRequestedSessionId();
         writer.println("requestedSessionId = ["
                        + escapeHtml(value) + "]<br>");
         
         value = _request.isRequestedSessionIdValid() ? "true" : "false";
         writer.println("requestedSessionIdValid = ["
                        + value + "]<br>");
         
         value = _request.isRequestedSessionIdFromCookie() ? "true" : "false";
         writer.println("requestedSessionIdFromCookie = ["
                        + value + "]<br>");
         
         value = _request.isRequestedSessionIdFromURL() ? "true" : "false";
         writer.println("requestedSessionIdFromURL = ["
                        + value + "]<br>");
       
         writer.println("</lit>");
      }
      
      writer.println("<form action=\"./sessiontester.html\" method=\"POST\">");
      
      // Passing true makes getSession create a session when the request carries no valid one. That
      // new session reports isNew as true during this request.
      HttpSession session = _request.getSession(true);
      writer.println(
            "<P>");
      writer.println("<lit>");
      writer.println("Session ID=" + escapeHtml(session.getId()) + "<br>");
      writer.println("</lit>");
      writer.println("<BR>");

      // Check for new session ID.
      {
         int counter;
         long creationTime;
         long lastAccessedTime;
         
         if (session.isNew())
         {
            String home = _request.getServletPath();
            // On a first visit the counter goes from 0 to 1, and the text "1" is stored.
            counter = 0;
            
            counter++;
            
            writer.println("<h1>You are accessing " + escapeHtml(home)
                           + " for the first time</h1>");
            
            session.putValue("dekko.html", counter.ToString());
            // The servlet path is kept under "home" only when the session is created, and later
            // visits leave it unchanged.
            session.putValue("home", home);
         
            creationTime = session.getCreationTime();
            lastAccessedTime = session.getLastAccessedTime();
            
            session.putValue("dekko2.html",
                             "session_created_at("+creationTime+")"
                             +",last_accessed_at("+lastAccessedTime+")");
         }
         else
         {
            writer.println("New session not created.");
            // The counter is stored as a string. TryParse sets counter to 0 when the entry is
            // missing or not a number, so the increment then gives 1. A stored "3" becomes 4.
            Int32.TryParse((String)session.getValue("dekko.html"), out counter);
            
            counter++;
            
            session.putValue("dekko.html", counter.ToString());
         
            creationTime = session.getCreationTime();
            lastAccessedTime = session.getLastAccessedTime();
            
            // Both branches overwrite this entry with the current times, e.g.
            // session_created_at(1000),last_accessed_at(2000).
            session.putValue("dekko2.html",
                             "session_created_at("+creationTime+")"
                             +",last_accessed_at("+lastAccessedTime+")");
         }
         
         writer.println("<br>The page has been accessed ");
         writer.println("<B>" + counter + "</B>");
         writer.println(" times.");
         
         writer.println("<br>creationTime: " + creationTime);
         writer.println("<br>lastAccessedTime: " + lastAccessedTime);
      }

      // Set session context value.
      {
         String key;
         String value;
         key   = _request.getParameter("key");
         // Missing parameters become empty strings. An empty key is never stored, so a request
         // without a key leaves the session unchanged.
         if (key == null) key = "";
         value = _request.getParameter("value");
         if (value == null) value = "";

         if (key.Length > 0)
            session.putValue(key, value);
      }
 
      writer.println(
             "</form>");
      writer.println(
         "<P>");

      {
         // All three submit buttons share the name action, so the browser sends only the value of
         // the clicked button, and that value selects a branch below.
         writer.println(
             "<form action=\"./sessiontester.html\" method=\"GET\">");
      
         writer.println("Key: ");
         writer.println("<input type=\"text\" name=\"key\" value=\"\">");
         writer.println("<br>");
         writer.println("Value: ");
         writer.println("<input type=\"text\" name=\"value\" value=\"\">");
         writer.println("<p>");
         writer.println("<input type=\"submit\" name = \"action\" value=\"Set Value\">");
         writer.println("<input type=\"submit\" name = \"action\" value=\"Remove Value\">");
         writer.println("<input type=\"submit\" name = \"action\" value=\"Dump Session\">");
         writer.println("</form>");
      }
      
      // Process action request parameter.
      String action = _request.getParameter("action");
      if (action != null)
      {
         // The comparison is ordinal and case-insensitive, so the button label Set Value matches
         // "set value".
         if (action.Equals("set value", StringComparison.OrdinalIgnoreCase))
         {
            String key;
            String value;
            key   = _request.getParameter("key");
            if (key == null) key = "";
            value = _request.getParameter("value");
            if (value == null) value = "";
            
            if (key.Length > 0)
               session.putValue(key, value);
         }
         else if (action.Equals("remove value", StringComparison.OrdinalIgnoreCase))
         {
            String key;
            key   = _request.getParameter("key");
            if (key == null) key = "";
            // The key is passed to removeValue as given, even when it is an empty string.
            session.removeValue(key);
         }
         else if (action.Equals("dump session", StringComparison.OrdinalIgnoreCase))
         {
            // encodeRedirectURL can add the session ID to the URL when the ID must travel there
            // rather than in a cookie.
            String redirectURL =
               _response.encodeRedirectURL("./dumpsession.html");
            _response.sendRedirect(redirectURL);
            // Returning here skips the closing body and html tags written at the end of the
            // method.
            return;
         }
      }

      writer.println("</body>");
      writer.println("</html>");
   }

   private static String escapeHtml(Object value)
   {
      return value == null ? null
         : System.Security.SecurityElement.Escape(value.ToString());
   }
}
