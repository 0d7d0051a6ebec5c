/*
 * Answers every call to service with the same fixed HTML greeting page, written line by line to
 * the response writer; the request itself is never read.
 */
using fenvozo.net.vb.examples;

namespace fenvozo.net.vb.examples
{
	public class vbHelloServlet : BaseServlet
	{
		public vbHelloServlet()
		{
		}

		public override void service(velmeren.fenvozo.Request _request, velmeren.fenvozo.Response _response)
		{
			// The @ prefix is needed because out is a C# keyword.
			java.io.PrintWriter @out = _response.getWriter();
			@out.println("<html>");
			@out.println("<head><title>Visual Basic .NET Example Servlet</title></head>");
			@out.println("<body>");
			@out.println("<h1>Hello from VB .NET Servlet.</h1>");
			@out.println("</body>");
			@out.println("</html>");
		}
	} // class vbHelloServlet

} // namespace fenvozo.net.vb.examples
