/*
 * Shows a servlet's name, the request context path, and the servlet context's init parameters and
 * attributes as an HTML page. service writes the page frame and calls the public static
 * dump_servlet_context, which walks both enumerations and prints one "name = [value]" line for
 * each entry.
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

	public class DumpServletContextServlet : BaseServlet
	{
		[JavaThrownExceptions("2;javax/servlet/ServletException;java/io/IOException;")]
		public override void  service(Request _request, Response _response)
		{
			ServletContext servlet_context = this.getServletContext();

			PrintWriter writer = _response.getWriter();

			writer.println("<html>");
			writer.println("<head><title>Dump Servlet Context Servlet</title></head>");
			writer.println("<body>");

			writer.println("<h1>Dump Servlet Context Servlet</h1>");
			writer.println("<hr>");

			writer.println("Servlet Name: " + this.getServletName() + "<br>");

			writer.println("Servlet Context Path: " + _request.getContextPath());

			dump_servlet_context(writer, servlet_context);

			writer.println("<hr>");
			writer.println("<a href=\"./servletcontexttester.html\">Servlet Context Tester</a>");

			writer.println("</body>");
			writer.println("</html>");
		}
		
		
		[JavaThrownExceptions("1;java/io/IOException;")]
		public static void  dump_servlet_context(PrintWriter writer, ServletContext servlet_context)
		{
			writer.println("<p>Parameters: <br>");
			
			Enumeration names = servlet_context.getInitParameterNames();
			while (names.hasMoreElements())
			{
				String name, value;
				
				name = (String) names.nextElement();
				// Each name comes from getInitParameterNames, so it is looked up directly by that
				// name.
				value = servlet_context.getInitParameter(name);
				
				writer.println(name + " = [" + value + "]" + "<br>");
			}
			
			
			writer.println("<p>");
			writer.println("Attributes: <br>");
			
			// The same Enumeration variable is reused for attribute names after the parameter loop
			// has read it to the end.
			names = servlet_context.getAttributeNames();
			
			while (names.hasMoreElements())
			{
				String name, value;
				
				name = (String) names.nextElement();
				
				Object o = servlet_context.getAttribute(name);
				
				// Attributes become strings by type: a File gives its canonical path, which can
				// throw the IOException the method declares; a String is used as is; anything else
				// goes through ObjectImpl.toString.
				if (o is File)
					value = ((File) o).getCanonicalPath();
				else if (o is String)
					value = (String) o;
				else
					value = ObjectImpl.toString(o);
				
				
				// Attribute names and values are encoded with WebUtility.HtmlEncode, so a value
				// like a<b prints as a&lt;b.
				writer.println(System.Net.WebUtility.HtmlEncode(name) + " = [" + System.Net.WebUtility.HtmlEncode(value) + "]" + "<br>");
			}
		}
	}
}
