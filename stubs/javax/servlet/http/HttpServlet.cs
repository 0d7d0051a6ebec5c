// Stand-in for the Servlet 2.2 API's javax.servlet.http.HttpServlet: an HTTP servlet whose service() dispatches on the method to doGet, doPost, ...
// Unlike Java, service(HttpServletRequest, HttpServletResponse) is public, because the project's servlets override it as public.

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
            // OPTIONS and TRACE get 501 in this stub, unlike Java's HttpServlet, which answers
            // them through doOptions and doTrace.
            switch (method)
            {
                case "GET": doGet(request, response); break;
                case "HEAD": doHead(request, response); break;
                case "POST": doPost(request, response); break;
                case "PUT": doPut(request, response); break;
                case "DELETE": doDelete(request, response); break;
                default:
                    response.sendError(HttpServletResponse.SC_NOT_IMPLEMENTED,
                        "Method " + method + " is not defined in RFC 2068 and is not supported by the Servlet API");
                    break;
            }
        }

        protected virtual void doGet(HttpServletRequest request, HttpServletResponse response) => notAllowed("GET", response);

        /// <summary>
        /// The body doGet writes is sent as-is, unlike Java, which discards it for HEAD.
        /// </summary>
        protected virtual void doHead(HttpServletRequest request, HttpServletResponse response) => doGet(request, response);

        protected virtual void doPost(HttpServletRequest request, HttpServletResponse response) => notAllowed("POST", response);

        protected virtual void doPut(HttpServletRequest request, HttpServletResponse response) => notAllowed("PUT", response);

        protected virtual void doDelete(HttpServletRequest request, HttpServletResponse response) => notAllowed("DELETE", response);

        private static void notAllowed(string method, HttpServletResponse response)
        {
            response.sendError(HttpServletResponse.SC_METHOD_NOT_ALLOWED, "HTTP method " + method + " is not supported by this URL");
        }
    }
}
