/*
 * Lets a user set or remove a browser cookie through a form that submits back to
 * cookietester.html. service first reads the action and key parameters and may add a cookie to the
 * response. It then echoes what was requested, lists the cookies the browser sent (decoded with
 * the response's character encoding and HTML-escaped) and finally writes the form. Keys and values
 * are URL-encoded with Utils.encodeURL when cookies are written.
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

	
	public sealed class CookieTesterServlet : BaseServlet
	{
		[JavaFlags(Flags.PUBLIC | Flags.FINAL)]
		[JavaThrownExceptions("2;javax/servlet/ServletException;java/io/IOException;")]
		public sealed override void  service(Request request, Response response)
		{

			// The content type is set before the writer is fetched, as the servlet API needs for
			// it to take effect.
			response.setContentType("text/html");
			String encoding = response.getCharacterEncoding();


			String key = null;
			String val = null;

			String action = request.getParameter("action");
			// A missing action becomes empty, so neither branch matches and the page only lists
			// cookies and shows the form.
			if (action == null)
				action = "";

			// The comparison ignores case, so the submit values "Set Cookie" and "Remove Cookie"
			// match.
			if (StringImpl.equalsIgnoreCase(action, "set cookie"))
			{
				key = request.getParameter("key");
				if (key != null)
				{
					// Keys are trimmed and a blank key is ignored; " a " sets the cookie "a".
					key = StringImpl.trim(key);
					if (StringImpl.length(key) > 0)
					{
						val = request.getParameter("value");
						if (val == null)
							val = "";

						response.addCookie(new Cookie(Utils.encodeURL(key, encoding), Utils.encodeURL(val, encoding)));
					}
				}
			}
			else if (StringImpl.equalsIgnoreCase(action, "remove cookie"))
			{
				key = request.getParameter("key");
				if (key != null)
				{
					key = StringImpl.trim(key);
					if (StringImpl.length(key) > 0)
					{
						Cookie rmCookie = new Cookie(Utils.encodeURL(key, encoding), "");
						// A max age of 0 asks the browser to delete the cookie; the name is
						// encoded the same way as when it was set so that it refers to the same
						// cookie.
						rmCookie.setMaxAge(0);
					
						response.addCookie(rmCookie);
					}
				}
			}

			PrintWriter writer = response.getWriter();

			writer.print("<html><head><title>Cookie Tester Servlet</title></head>");
			writer.print("<body><h1>Cookie Tester Servlet</h1><hr>");

			// key stays null unless a branch above read a key parameter, so this echoes only a set
			// or remove request whose key was not blank.
			if (action != null && key != null && StringImpl.length(key) > 0)
			{
				if (StringImpl.equalsIgnoreCase(action, "set cookie"))
				{
					writer.print("Cookie to add or update:<br>");
					// For a set with no value parameter, val is "" and the line shows "key = []".
					writer.print(htmlEncode(key) + " = [" + htmlEncode(val) + "]<p>");
				}
				else if (StringImpl.equalsIgnoreCase(action, "remove cookie"))
				{
					writer.print("Cookie to remove:<br>");
					writer.print(htmlEncode(key) + "<p>");
				}
			}

			writer.print("Cookies received from browser:<br>");
			Cookie[] cookies = request.getCookies();
			if (cookies == null)
				writer.print("None");
			else
			{
				// These now use Utils.decodeURL.

				for (int i = 0, n = cookies.Length; i < n; i++)
				writer.print(htmlEncode(Utils.decodeURL(cookies[i].getName(), encoding)) + " = " + htmlEncode(Utils.decodeURL(cookies[i].getValue(), encoding)) + "<br>");
			}

			writer.print("<br><br><form action=\"./cookietester.html\" method=\"get\">");
			writer.print("Key: ");
			writer.print("<input type=\"text\" name=\"key\" value=\"\">");
			writer.print("<br>Value: ");
			writer.print("<input type=\"text\" name=\"value\" value=\"\">");
			writer.print("<p><input type=\"submit\" name=\"action\" value=\"Set Cookie\">");
			writer.print("<input type=\"submit\" name=\"action\" value=\"Remove Cookie\">");
			writer.print("</form></body></html>");
		}

		private static String htmlEncode(String s)
		{
			if (s == null)
				return null;
			// Same escaping as in ArgsServlet, with & replaced first so entities are not escaped
			// twice.
			return s.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;").Replace("'", "&#39;");
		}
	}
}
