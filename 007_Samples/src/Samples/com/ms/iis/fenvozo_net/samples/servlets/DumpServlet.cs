/*
 * Writes a diagnostic HTML page describing the running servlet, the current request and the
 * servlet context. service writes the page frame and calls the section writers in order.
 * dumpRequest first writes the request's own properties, then adds locales, form parameters,
 * cookies and request attributes. Each section writes straight to the shared writer under its own
 * heading, and the section methods are virtual or static, so a subclass can override or reuse a
 * single section.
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

	public class DumpServlet : BaseServlet
	{
		[JavaThrownExceptions("2;javax/servlet/ServletException;java/io/IOException;")]
		public override void  service(Request request, Response response)
		{
			PrintWriter writer = response.getWriter();
			
			writer.println("<html>");
			writer.println("<head><title>Dump Servlet</title></head>");
			writer.println("<body>");
			
			ArgsServlet.args(writer, request, response);
			dumpServlet(writer, this);
			dumpRequest(writer, request, response);
			dumpServletContext(writer);
			
			writer.println("</body>");
			writer.println("</html>");
		}
		
		[JavaThrownExceptions("1;java/io/IOException;")]
		[JavaFlags(Flags.PROTECTED)]
		public virtual void  dumpServlet(PrintWriter writer, GenericServlet servlet)
		{
			writer.println("<h1>Servlet:</h1>");
			writer.println("name = " + servlet.getServletName() + "<br>");
			// getServletInfo comes from GenericServlet and is empty unless the servlet overrides
			// it.
			writer.println("info = " + servlet.getServletInfo() + "<br>");
			
			dumpInitParams(writer);
		}
		
		[JavaThrownExceptions("1;java/io/IOException;")]
		[JavaFlags(Flags.PROTECTED)]
		public virtual void  dumpRequest(PrintWriter writer, Request request, Response response)
		{
			writer.println("<h1>Request:</h1>");
			
			writer.println("method = " + request.getMethod() + "<br>");
			writer.println("content length = " + request.getContentLength() + "<br>");
			writer.println("character encoding = " + htmlEncode(request.getCharacterEncoding()) + "<br>");
			writer.println("character type = " + htmlEncode(request.getContentType()) + "<br>");
			writer.println("is secure = " + request.isSecure() + "<br>");
			
			writer.println("context path = " + request.getContextPath() + "<br>");
			
			// getRealPath maps a virtual path to a file-system path; it returns null when no
			// mapping exists, and concatenation then prints nothing.
			writer.println("real path[.] = " + request.getRealPath(".") + "<br>");
			writer.println("real path[/] = " + request.getRealPath("/") + "<br>");
			
			writer.println("auth type = " + request.getAuthType() + "<br>");
			writer.println("method = " + request.getMethod() + "<br>");
			writer.println("path info = " + htmlEncode(request.getPathInfo()) + "<br>");
			writer.println("path translated = " + htmlEncode(request.getPathTranslated()) + "<br>");
			writer.println("query string = " + htmlEncode(request.getQueryString()) + "<br>");
			writer.println("request uri = " + htmlEncode(request.getRequestURI()) + "<br>");
			writer.println("servlet path = " + request.getServletPath() + "<br>");
			
			writer.println("local addr = " + request.getLocalAddr() + "<br>");
			writer.println("protocol = " + request.getProtocol() + "<br>");
			writer.println("remote addr = " + request.getRemoteAddr() + "<br>");
			writer.println("remote host = " + request.getRemoteHost() + "<br>");
			writer.println("scheme = " + request.getScheme() + "<br>");
			writer.println("server name = " + htmlEncode(request.getServerName()) + "<br>");
			writer.println("server port = " + request.getServerPort() + "<br>");
			writer.println("remote user = " + request.getRemoteUser() + "<br>");
			
			// These sections come after the plain request properties, so each one appears under
			// its own heading below them.
			dumpLocales(writer, request);
			
			dumpFormData(writer, request);
			dumpCookies(writer, request, response);
			
			dumpAttributes(writer, request);
		}
		
		[JavaThrownExceptions("1;java/io/IOException;")]
		[JavaFlags(Flags.PROTECTED)]
		public virtual void  dumpLocales(PrintWriter writer, Request request)
		{
			writer.print("locales = ");
			
			Enumeration e = request.getLocales();
			
			while (e.hasMoreElements())
			{
				// Locales print on one line, separated by spaces, in the order getLocales yields
				// them (the client's preference order), e.g. " en_US fr".
				writer.print(" " + e.nextElement());
			}
			
			writer.println("<br>");
		}
		
		[JavaThrownExceptions("1;java/io/IOException;")]
		[JavaFlags(Flags.PROTECTED)]
		public virtual void  dumpAttributes(PrintWriter writer, Request request)
		{
			writer.println("<h1>Attributes:</h1>");
			
			Enumeration e = request.getAttributeNames();
			
			while (e.hasMoreElements())
			{
				String name = (String) e.nextElement();
				
				// Attribute values are concatenated through their string form, so a null value
				// prints as empty.
				writer.println(name + " = " + request.getAttribute(name) + "<br>");
			}
		}
		
		[JavaThrownExceptions("1;java/io/IOException;")]
		[JavaFlags(Flags.PROTECTED)]
		public virtual void  dumpInitParams(PrintWriter writer)
		{
			writer.println("<h1>Init Parameters:</h1>");
			
			// Same lookup as in DumpFormServlet: the cast exposes getInitParameterValues, so every
			// value of a repeated parameter is listed with its index.
			ServletConfigImpl servlet_config = (ServletConfigImpl) this.getServletConfig();
			
			Enumeration paramNames = servlet_config.getInitParameterNames();
			
			while (paramNames.hasMoreElements())
			{
				String name = (String) paramNames.nextElement();
				
				String[] values = servlet_config.getInitParameterValues(name);
				for (int i = 0; i < values.Length; i++)
					writer.println(name + "(" + i + ") = " + values[i] + "<br>");
			}
		}
		
		[JavaThrownExceptions("1;java/io/IOException;")]
		[JavaFlags(Flags.PROTECTED | Flags.STATIC)]
		public static void  dumpFormData(PrintWriter writer, Request request)
		{
			writer.println("<h1>Form Data:</h1>");
			
			Enumeration e = request.getParameterNames();
			
			while (e.hasMoreElements())
			{
				String name = (String) e.nextElement();
				
				String[] values = request.getParameterValues(name);
				for (int i = 0; i < values.Length; i++)
					writer.println(htmlEncode(name) + "(" + i + ") = " + htmlEncode(values[i]) + "<br>");
			}
		}
		
		[JavaThrownExceptions("1;java/io/IOException;")]
		[JavaFlags(Flags.PROTECTED | Flags.STATIC)]
		public static void  dumpCookies(PrintWriter writer, Request request, Response response)
		{
			writer.println("<h1>Cookies:</h1>");
			
			String charset = response.getCharacterEncoding();
			
			Cookie[] cookies = request.getCookies();
			
			// A request without cookies yields null from getCookies, and the loop is skipped.
			if (cookies != null)
				for (int i = 0; i < cookies.Length; i++)
					writer.println(htmlEncode(Utils.decodeURL(cookies[i].getName(), charset)) + " = " + htmlEncode(Utils.decodeURL(cookies[i].getValue(), charset)) + "<br>");
		}
		
		[JavaThrownExceptions("1;java/io/IOException;")]
		[JavaFlags(Flags.PROTECTED | Flags.STATIC)]
		public static void  headers(PrintWriter writer, Request _request)
		{
			writer.println("<h1>Headers:</h1>");
			
			// Every value of each header is listed, so a header sent twice prints two lines with
			// the same name.
			Enumeration names = _request.getHeaderNames();
			while (names.hasMoreElements())
			{
				String name = (String) names.nextElement();
				
				Enumeration values = _request.getHeaders(name);
				while (values.hasMoreElements())
				writer.println(htmlEncode(name) + " = " + htmlEncode((String) values.nextElement()) + "<br>");
			}
		}

		private static String htmlEncode(String s)
		{
			if (s == null)
				return null;
			// Ampersand goes first so the entities added afterwards are not escaped again; null
			// stays null.
			return s.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;").Replace("'", "&#39;");
		}
		
		[JavaThrownExceptions("1;java/io/IOException;")]
		public virtual void  dumpServletContext(PrintWriter writer)
		{
			writer.println("<h1>Servlet Context:</h1>");
			
			// Version numbers and server info describe the container; init parameters and
			// attributes are then found by enumerating their names and looking each one up.
			ServletContext context = this.getServletContext();
			
			writer.println("<h1>Parameters:</h1>");
			
			writer.println("major version = " + context.getMajorVersion() + "<br>");
			writer.println("minor version = " + context.getMinorVersion() + "<br>");
			writer.println("server info = " + context.getServerInfo() + "<br>");
			
			writer.println("real path[.] = " + context.getRealPath(".") + "<br>");
			writer.println("real path[/] = " + context.getRealPath("/") + "<br>");
			
			
			
			Enumeration names = context.getInitParameterNames();
			while (names.hasMoreElements())
			{
				String name = (String) names.nextElement();
				
				String value = context.getInitParameter(name);
				
				// Values are put in brackets so that empty strings or trailing spaces stay
				// visible, e.g. "name = [ ]".
				writer.println(name + " = [" + value + "]" + "<br>");
			}
			
			writer.println("<h1>Attributes:</h1>");
			
			names = context.getAttributeNames();
			while (names.hasMoreElements())
			{
				String name = (String) names.nextElement();
				
				Object o = context.getAttribute(name);
				
				String value;
				
				// A File attribute prints as its canonical path, which can throw the IOException
				// this method declares; a string prints as it is, and anything else goes through
				// ObjectImpl.toString.
				if (o is File)
					value = ((File) o).getCanonicalPath();
				else if (o is String)
					value = (String) o;
				else
					value = ObjectImpl.toString(o);
				
				
				writer.println(name + " = [" + value + "]" + "<br>");
			}
		}
	}
}
