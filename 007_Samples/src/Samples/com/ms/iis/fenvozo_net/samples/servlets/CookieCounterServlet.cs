/*
 * Counts a browser's visits with a cookie. The count is read from the "cookiecounter" cookie, or
 * set to 0 when there are no cookies or none with that name, and shown on the page. A cookie
 * holding that count plus one is added to the response before the writer is fetched and the page
 * is written.
 */
using System;
using javax.servlet;
using javax.servlet.http;
using java.io;
using com.ms.vjsharp.lang;
using com.ms.vjsharp.cor;
using velmeren.fenvozo;
namespace com.ms.iis.fenvozo_net.samples.servlets
{

	public class CookieCounterServlet : BaseServlet
	{
		[JavaThrownExceptions("2;javax/servlet/ServletException;java/io/IOException;")]
		public override void  service(Request _request, Response _response)
		{
			int counter;
			
			Cookie[] cookies = _request.getCookies();
			
			if (cookies == null)
				counter = 0;
			else
			{
				Cookie cookie = Utils.extractCookie(cookies, "cookiecounter");
				
				if (cookie == null)
					counter = 0;
				else
					counter = java.lang.Integer.parseInt(cookie.getValue());
			}
			
			_response.addCookie(new Cookie("cookiecounter", StringImpl.valueOf(counter + 1)));

			PrintWriter writer = _response.getWriter();

			writer.println("<html>");
			writer.println("<head><title>Cookie Counter Servlet</title></head>");
			writer.println("<body>");

			// A stored 0 reads the same as a missing cookie; on a first visit the page says the
			// counter did not exist and the browser is sent 1.
			if (counter == 0)
				writer.println("cookie counter did not exist");
			else
				writer.println("cookie counter is " + counter);

			writer.println("<p>");
			writer.println("[ <a href=\"./cookiecounter.html\">refresh</a> ]");
			writer.println("</body>");
			writer.println("</html>");
		}
	}
}
