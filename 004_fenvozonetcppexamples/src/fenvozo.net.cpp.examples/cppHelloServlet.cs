/*
 * Answers each service call by writing a fixed HTML greeting page to the response's writer.
 */
using System.Linq;

namespace fenvozo.net.cpp.examples
{
    public class cppHelloServlet : BaseServlet
    {
        public override void service(velmeren.fenvozo.Request _request, velmeren.fenvozo.Response _response)
        {
            java.io.PrintWriter out_ = _response.getWriter();

            // println adds line breaks after the html and body tags, while print leaves the head
            // and heading without one.
            out_.println("<html>");

            out_.print("<head><title>C++ .NET Example Servlet</title></head>");

            out_.println("<body>");

            out_.print("<h1>Hello from C++ .NET Servlet.</h1>");

            out_.println("</body>");
            out_.println("</html>");
        }
    }
}
