/*
 * Writes a diagnostic HTML page for a form submission. The page shows the servlet's arguments, its
 * init parameters, server variables, request headers, the submitted parameters and the cookies, in
 * that order. Each section is appended to the same response writer by a helper; some helpers come
 * from ArgsServlet and HeadersServlet.
 */
using System;
using javax.servlet;
using javax.servlet.http;
using java.io;
using java.util;
using com.ms.vjsharp.cor;
using velmeren.fenvozo;
namespace com.ms.iis.fenvozo_net.samples.servlets
{

	public class DumpFormServlet : BaseServlet
	{
		[JavaThrownExceptions("2;javax/servlet/ServletException;java/io/IOException;")]
		public override void  service(Request _request, Response _response)
		{
			PrintWriter writer = _response.getWriter();

			writer.println("<html>");
			writer.println("<head><title>Dump Form  Servlet</title></head>");
			writer.println("<body>");

			ArgsServlet.args(writer, _request, _response);
			dumpInitParams(writer, _request);
			HeadersServlet.server_variables(writer, _request);
			HeadersServlet.headers(writer, _request);
			dumpFormData(writer, _request);
			dumpCookies(writer, _request, _response);

			writer.println("</body>");
			writer.println("</html>");
		}
		
		[JavaThrownExceptions("1;java/io/IOException;")]
		[JavaFlags(Flags.PROTECTED)]
		public virtual void  dumpInitParams(PrintWriter writer, Request _request)
		{
			writer.println("<h1>Init Parameters:</h1>");
			
			// The cast to ServletConfigImpl gives access to getInitParameterValues, which returns
			// all values for a name as an array.
			ServletConfigImpl servlet_config = (ServletConfigImpl) this.getServletConfig();
			
			Enumeration paramNames = servlet_config.getInitParameterNames();
			
			while (paramNames.hasMoreElements())
			{
				String name = (String) paramNames.nextElement();
				
				String[] values = servlet_config.getInitParameterValues(name);
				// Values are numbered from zero, e.g. two values for "db" print as db(0) and
				// db(1).
				for (int i = 0; i < values.Length; i++)
					writer.println(name + "(" + i + ") = " + values[i] + "<br>");
			}
		}
		
		[JavaThrownExceptions("1;java/io/IOException;")]
		[JavaFlags(Flags.PROTECTED | Flags.STATIC)]
		public static void  dumpFormData(PrintWriter writer, Request _request)
		{
			writer.println("<h1>Form Data:</h1>");
			writer.println("method = " + _request.getMethod() + "<br>");
			writer.println("content length = " + _request.getContentLength() + "<br>");
			
			Enumeration e = _request.getParameterNames();
			
			while (e.hasMoreElements())
			{
				String name = (String) e.nextElement();
				
				String[] values = _request.getParameterValues(name);
				for (int i = 0; i < values.Length; i++)
					writer.println(htmlEncode(name) + "(" + i + ") = " + htmlEncode(values[i]) + "<br>");
			}
		}
		
		[JavaThrownExceptions("1;java/io/IOException;")]
		[JavaFlags(Flags.PROTECTED | Flags.STATIC)]
		public static void  dumpCookies(PrintWriter writer, Request _request, Response _response)
		{
			writer.println("<h1>Cookies:</h1>");
			
			// Cookie names and values are URL-decoded with the response's character encoding, then
			// escaped for HTML.
			String charset = _response.getCharacterEncoding();
			
			Cookie[] cookies = _request.getCookies();

			// getCookies returns null when the request carries no cookies, and in that case the
			// section stays empty.
			if (cookies != null)
				for (int i = 0; i < cookies.Length; i++)
					writer.println(htmlEncode(Utils.decodeURL(cookies[i].getName(), charset)) +
						" = " +
						htmlEncode(Utils.decodeURL(cookies[i].getValue(), charset)) + "<br>");
		}

		private static String htmlEncode(String s)
		{
			if (s == null)
				return null;
			// The ampersand is replaced first; if it came later, the & inside the entities already
			// added would become &amp;amp;. Null is passed through unchanged, and string
			// concatenation then treats it as empty.
			return s.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;").Replace("'", "&#39;");
		}
	}
}
