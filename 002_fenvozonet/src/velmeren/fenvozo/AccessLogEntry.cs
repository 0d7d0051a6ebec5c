/*
 * Holds one access log record as public, mutable fields with no logic of their own. Whatever
 * builds an entry sets each field directly, and nothing here checks or converts the values.
 */
using System;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
namespace velmeren.fenvozo {
    /// <summary>
    /// This class is an <code>Access</code> log entry container. Each instance contains all the 
    /// information that can be logged in a log entry.
    /// </summary>
    public sealed class AccessLogEntry {
        
        public long timestamp;
        
        public System.String remoteAddress;
        
        public System.String remoteHost;
        
        public System.String remoteUser;
        
        public System.String host;
        
        public int port;
        
        public System.String localAddress;
        
        public long contentLength;
        
        public long requestLength;
        
        public long responseTime;
        
        public int statusCode;
        
        public int errorCode;
        
        public System.String requestMethod;
        
        public System.String baseURI;
        
        public System.String requestURI;
        
        public System.String queryString;
        
        public System.String userAgent;
        
        public System.String referer;
        
        public System.String protocol;
        
        public System.String serverService;

        [JavaFlags(4227073)]
        public override System.String ToString() {
            // Returns the generic Java object text, the class name followed by "@" and the hash
            // code in hex. It lists none of the fields, so it cannot stand in for a formatted log
            // line.
            return ObjectImpl.jloToString(this);
        }
    }
}
