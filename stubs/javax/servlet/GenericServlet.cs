// Stand-in for the Servlet 2.2 API's javax.servlet.GenericServlet: a protocol-independent servlet keeping its ServletConfig.
namespace javax.servlet
{
    /// <summary>
    /// Unlike the Servlet API's GenericServlet, this stub has no log(String, Throwable).
    /// </summary>
    public abstract class GenericServlet : Servlet, ServletConfig
    {
        private ServletConfig config;

        public virtual void destroy() { }

        public virtual string getInitParameter(string name) => getServletConfig().getInitParameter(name);

        public virtual java.util.Enumeration getInitParameterNames() => getServletConfig().getInitParameterNames();

        public virtual ServletConfig getServletConfig() => config;

        public virtual ServletContext getServletContext() => getServletConfig().getServletContext();

        public virtual string getServletInfo() => "";

        public virtual string getServletName() => getServletConfig().getServletName();

        public virtual void init(ServletConfig config)
        {
            this.config = config;
            init();
        }

        public virtual void init() { }

        public virtual void log(string msg) => getServletContext().log(getServletName() + ": " + msg);

        public abstract void service(ServletRequest request, ServletResponse response);
    }
}
