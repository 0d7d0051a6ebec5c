// Stand-in for the Servlet 2.2 API's javax.servlet.ServletException: a servlet's failure, with an optional root cause.
namespace javax.servlet
{
    public class ServletException : java.lang.Exception
    {
        private readonly java.lang.Throwable rootCause;

        public ServletException(string message) : base(message) { }

        public ServletException(string message, java.lang.Throwable rootCause) : base(message, rootCause)
        {
            this.rootCause = rootCause;
        }

        /// <summary>
        /// A null rootCause gives a null message here; the servlet API's version calls
        /// rootCause.getLocalizedMessage() and throws.
        /// </summary>
        public ServletException(java.lang.Throwable rootCause) : base(rootCause?.getMessage(), rootCause)
        {
            this.rootCause = rootCause;
        }

        public virtual java.lang.Throwable getRootCause() => rootCause;
    }
}
