/*
 * Counts hits per servlet path in a properties file in the work directory, reading, incrementing
 * and rewriting the whole file on every request. The read-modify-write runs under a lock on the
 * class type, so requests handled in this process don't interleave their updates.
 */
using System;
using java.io;
using velmeren.fenvozo;
using com.ms.iis.fenvozo_net.samples.servlets;
using javax.servlet;
using javax.servlet.http;

public class PageCounterServlet: BaseServlet
{
   public override void service(
                 velmeren.fenvozo.Request _request,
                 velmeren.fenvozo.Response _response)
   {
      int counter;
      lock (typeof(PageCounterServlet))
         counter = pageCounter(_request);

      PrintWriter writer = _response.getWriter();
      writer.println("<html>");
      writer.println("<head><title>Page Counter Servlet</title></head>");
      writer.println("<body>");
      writer.println("This page has been accessed <b>" + counter + "</b> times.");
      writer.println("</body>");
      writer.println("</html>");
   }  // The service() method.

   private int pageCounter(velmeren.fenvozo.Request _request)
   {
      String url    = _request.getServletPath();
      // Falls back to the translated path as the counter key when no servlet path is given.
      if (url == null)
         url = _request.getPathTranslated();
      
      java.util.Properties counters = new java.util.Properties();
      int counter;

      String workDir = velmeren.fenvozo.fenvozo.getWorkDirectory("./samples/servlets");
      File f         = new File(workDir, "page_counters.dat");
      if (f.exists())
      {
         FileInputStream In = new FileInputStream(f);
         counters.load(In);
         In.close();

         // A path missing from the file counts from "0", so its first hit yields 1; a stored "41"
         // yields 42.
         counter = Int32.Parse(counters.getProperty(url, "0")) + 1;
      }
      else
      {
         counter = 1;
      }
      
      // Every counter loaded above, including those for other paths, is saved back together with
      // this one.
      counters.put(url, counter.ToString() );

      java.io.FileOutputStream Out = new java.io.FileOutputStream( f );
      counters.save(Out, "page counters");
      Out.close();

      return counter;
   }
}
