/*
 * Renders an HTML page listing the request's arguments. service writes the page frame and hands
 * the body to the static args method, which splits the decoded argument string on whitespace. It
 * prints each token HTML-escaped, with a zero-based index.
 */
using System;
using javax.servlet;
using javax.servlet.http;
using java.io;
using java.util;
using com.ms.vjsharp.lang;
using com.ms.vjsharp.cor;
using velmeren.fenvozo;
namespace com.ms.iis.fenvozo_net.samples.servlets
{
	public class ArgsServlet : BaseServlet
	{
		[JavaThrownExceptions("2;javax/servlet/ServletException;java/io/IOException;")]
		public override void  service(Request _request, Response _response)
		{
			PrintWriter writer = _response.getWriter();

			writer.println("<html>");
			writer.println("<head><title>Display Arguments Servlet</title></head>");
			writer.println("<body>");
			args(writer, _request, _response);
			writer.println("</body>");
			writer.println("</html>");
		}
		
		[JavaThrownExceptions("1;java/io/IOException;")]
		[JavaFlags(Flags.PROTECTED | Flags.STATIC)]
		public static void  args(PrintWriter writer, Request _request, Response _response)
		{
			writer.println("<h1>Arguments:</h1>");
			writer.println("<lit>");
			
			String queryString = _request.getQueryString();
			// With no query string, the list is closed at once and nothing is printed.
			if (queryString == null)
			{
				writer.println("</lit>");
				return ;
			}
			
			int argCount = 0; // usually all arg counters are 1-based
			            // but in pure Java fashion this one is 0-based
			
			String decodedArgs = Utils.decodeURL(Utils.getArgs(_request), _response.getCharacterEncoding());
			
			if (decodedArgs != null)
			{
				// With no delimiter argument, StringTokenizer splits on space, tab, newline,
				// carriage return and form feed, so "a b" prints args[0] = [a] and args[1] = [b].
				StringTokenizer tokenizer = new StringTokenizer(decodedArgs);
				while (tokenizer.hasMoreElements())
				{
					writer.println("args[" + argCount + "] = [" + htmlEncode((String) tokenizer.nextElement()) + "]<br>");
					argCount++;
				}
			}
			
			writer.println("</lit>");
		}

		private static String htmlEncode(String s)
		{
			if (s == null)
				return null;
			// The & is replaced first, so the & in entities added by the later replacements is not
			// escaped again: "<a&b>" becomes "&lt;a&amp;b&gt;".
			return s.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;").Replace("'", "&#39;");
		}
	}
}
