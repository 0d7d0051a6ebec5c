// Stand-in for the Servlet 2.2 API's javax.servlet.UnavailableException: a servlet out of service, for good or for some seconds.
namespace javax.servlet
{
    public class UnavailableException : ServletException
    {
        private readonly bool permanent;
        private readonly int seconds;

        /// <summary>Permanently unavailable.</summary>
        public UnavailableException(string msg) : base(msg)
        {
            permanent = true;
        }

        /// <summary>Unavailable for the given seconds; zero or less means for an unknown time (-1).</summary>
        public UnavailableException(string msg, int seconds) : base(msg)
        {
            this.seconds = seconds <= 0 ? -1 : seconds;
        }

        public UnavailableException(Servlet servlet, string msg) : this(msg)
        {
        }

        public virtual bool isPermanent() => permanent;

        public virtual int getUnavailableSeconds() => permanent ? -1 : seconds;
    }
}
