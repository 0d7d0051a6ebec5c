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
		public override void service(Request _request, Response _response)
		{
			PrintWriter out_Renamed = _response.getWriter();
			out_Renamed.println("<html>");
			out_Renamed.println("<head><title>C# .NET Example Servlet</title></head>");
			out_Renamed.println("<body>");
			out_Renamed.println("<h1>Hello from C# .NET Servlet.</h1>");
			out_Renamed.println("</body>");
			out_Renamed.println("</html>");
		}
	}
}
