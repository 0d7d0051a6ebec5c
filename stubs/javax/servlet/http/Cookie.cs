// Stand-in for the Servlet 2.2 API's javax.servlet.http.Cookie: a cookie's name, value and attributes.
namespace javax.servlet.http
{
    public class Cookie
    {
        private readonly string name;
        private string value;
        private string comment;
        private string domain;
        private int maxAge = -1;
        private string path;
        private bool secure;

        public Cookie(string name, string value)
        {
            this.name = name;
            this.value = value;
        }

        public virtual string getName() => name;

        public virtual string getValue() => value;

        public virtual string getComment() => comment;
        public virtual void setComment(string purpose) => comment = purpose;

        /// <summary>Domains are kept in lower case, as Java's Cookie does.</summary>
        public virtual string getDomain() => domain;
        public virtual void setDomain(string pattern) => domain = pattern?.ToLowerInvariant();

        /// <summary>Seconds to live; -1 (the default) keeps the cookie until the browser closes, 0 deletes it.</summary>
        public virtual int getMaxAge() => maxAge;
        public virtual void setMaxAge(int expiry) => maxAge = expiry;

        public virtual string getPath() => path;
        public virtual void setPath(string uri) => path = uri;

        public virtual bool getSecure() => secure;
        public virtual void setSecure(bool flag) => secure = flag;

        /// <summary>Always 0 (Netscape cookies): nothing sets another version.</summary>
        public virtual int getVersion() => 0;
    }
}
