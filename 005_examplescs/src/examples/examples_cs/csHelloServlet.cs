/*
 * Writes a fixed HTML greeting page as the response body, after the base class has set the content
 * type and language headers.
 */
using java.io;
using java.lang;
using java.util;
using javax.servlet;
using javax.servlet.http;
using velmeren.fenvozo;


namespace fenvozo.net.cs.examples
{
	public class csHelloServlet : BaseServlet
	{
		/// <summary>
		/// Called by the base service overload; reads nothing from the request.
		/// </summary>
		public override void service(Request _request, Response _response)
		{
			PrintWriter writer = _response.getWriter();
			writer.println("<html>");
			writer.println("<head><title>C# .NET Example Servlet</title></head>");
			writer.println("<body>");
			writer.println("<h1>Hello from C# .NET Servlet.</h1>");
			writer.println("</body>");
			writer.println("</html>");
		}
	}
}
