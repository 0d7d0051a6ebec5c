// Stand-in for the Servlet 2.2 API's javax.servlet.http.HttpServlet: an HTTP servlet whose service() dispatches on the method to doGet, doPost, ...
// Unlike Java, service(HttpServletRequest, HttpServletResponse) is public, because the project's servlets override it as public.
using System.Reflection;

namespace javax.servlet.http
{
    public abstract class HttpServlet : GenericServlet
    {
        public override void service(ServletRequest request, ServletResponse response)
        {
            service((HttpServletRequest)request, (HttpServletResponse)response);
        }

        public virtual void service(HttpServletRequest request, HttpServletResponse response)
        {
            string method = request.getMethod();
            switch (method)
            {
                case "GET": doGet(request, response); break;
                case "HEAD": doHead(request, response); break;
                case "POST": doPost(request, response); break;
                case "PUT": doPut(request, response); break;
                case "DELETE": doDelete(request, response); break;
                case "OPTIONS": doOptions(request, response); break;
                case "TRACE": doTrace(request, response); break;
                default:
                    response.sendError(HttpServletResponse.SC_NOT_IMPLEMENTED,
                        "Method " + method + " is not defined in RFC 2068 and is not supported by the Servlet API");
                    break;
            }
        }

        protected virtual void doGet(HttpServletRequest request, HttpServletResponse response) => notAllowed("GET", response);

        protected virtual void doHead(HttpServletRequest request, HttpServletResponse response) => doGet(request, response);

        protected virtual void doPost(HttpServletRequest request, HttpServletResponse response) => notAllowed("POST", response);

        protected virtual void doPut(HttpServletRequest request, HttpServletResponse response) => notAllowed("PUT", response);

        protected virtual void doDelete(HttpServletRequest request, HttpServletResponse response) => notAllowed("DELETE", response);

        /// <summary>Answers with an Allow header naming the methods this servlet's class implements.</summary>
        protected virtual void doOptions(HttpServletRequest request, HttpServletResponse response)
        {
            string allow = "";
            if (overrides("doGet"))
                allow = "GET, HEAD, ";
            if (overrides("doPost"))
                allow += "POST, ";
            if (overrides("doPut"))
                allow += "PUT, ";
            if (overrides("doDelete"))
                allow += "DELETE, ";
            response.setHeader("Allow", allow + "TRACE, OPTIONS");
        }

        /// <summary>Echoes the request line and headers back as message/http.</summary>
        protected virtual void doTrace(HttpServletRequest request, HttpServletResponse response)
        {
            string text = "TRACE " + request.getRequestURI() + " " + request.getProtocol();
            java.util.Enumeration names = request.getHeaderNames();
            while (names.hasMoreElements())
            {
                string name = (string)names.nextElement();
                text += "\r\n" + name + ": " + request.getHeader(name);
            }
            text += "\r\n";
            response.setContentType("message/http");
            response.setContentLength(text.Length);
            ServletOutputStream output = response.getOutputStream();
            output.print(text);
            output.close();
        }

        private static void notAllowed(string method, HttpServletResponse response)
        {
            response.sendError(HttpServletResponse.SC_METHOD_NOT_ALLOWED, "HTTP method " + method + " is not supported by this URL");
        }

        private bool overrides(string name)
        {
            MethodInfo m = GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
                null, new[] { typeof(HttpServletRequest), typeof(HttpServletResponse) }, null);
            return m != null && m.DeclaringType != typeof(HttpServlet);
        }
    }
}
