// Stand-in for J#'s java.net.URL: parses protocol://[user@]host[:port]/file[#ref] as java.net.URL does (protocol, host and port only).
using System;

namespace java.net
{
    public class URL
    {
        private static readonly string[] KnownProtocols = { "http", "https", "ftp", "file", "jar", "mailto", "gopher", "netdoc" };

        private readonly string protocol;
        private readonly string host;
        private readonly int port = -1;

        public URL(string spec)
        {
            if (spec == null)
                throw new MalformedURLException("null");
            string rest = spec.Trim();
            if (rest.StartsWith("url:", StringComparison.OrdinalIgnoreCase))
                rest = rest.Substring(4);
            int colon = rest.IndexOf(':');
            if (colon <= 0 || !IsScheme(rest.Substring(0, colon)))
                throw new MalformedURLException("no protocol: " + spec);
            protocol = CheckProtocol(rest.Substring(0, colon));
            rest = rest.Substring(colon + 1);

            // The fragment is dropped here, whereas Java's URL keeps it as the ref that getRef
            // returns.
            int hash = rest.IndexOf('#');
            if (hash >= 0)
                rest = rest.Substring(0, hash);

            if (rest.StartsWith("//"))
            {
                int end = rest.IndexOfAny(new[] { '/', '?' }, 2);
                if (end < 0)
                    end = rest.Length;
                string authority = rest.Substring(2, end - 2);
                string hostPort = authority.Substring(authority.LastIndexOf('@') + 1);
                string portText = null;
                if (hostPort.StartsWith("["))
                {
                    int close = hostPort.IndexOf(']');
                    if (close < 0)
                        throw new MalformedURLException("Invalid host: " + hostPort);
                    host = hostPort.Substring(0, close + 1);
                    if (close + 1 < hostPort.Length)
                    {
                        if (hostPort[close + 1] != ':')
                            throw new MalformedURLException("Invalid authority field: " + authority);
                        portText = hostPort.Substring(close + 2);
                    }
                }
                else
                {
                    int portColon = hostPort.IndexOf(':');
                    host = portColon < 0 ? hostPort : hostPort.Substring(0, portColon);
                    if (portColon >= 0)
                        portText = hostPort.Substring(portColon + 1);
                }
                if (!string.IsNullOrEmpty(portText))
                {
                    foreach (char c in portText)
                        if (c < '0' || c > '9')
                            throw new MalformedURLException("Invalid port number :" + portText);
                    if (!int.TryParse(portText, out port) || port > 65535)
                        throw new MalformedURLException("Invalid port number :" + portText);
                }
            }
            else
            {
                host = "";
            }
        }

        /// <summary>
        /// The file argument is not kept here, whereas Java's URL stores it and returns it from
        /// getFile.
        /// </summary>
        public URL(string protocol, string host, int port, string file)
        {
            if (protocol == null || !IsScheme(protocol))
                throw new MalformedURLException("no protocol: " + protocol);
            this.protocol = CheckProtocol(protocol);
            if (port < -1)
                throw new MalformedURLException("Invalid port number :" + port);
            if (host != null && host.IndexOf(':') >= 0 && !host.StartsWith("["))
                host = "[" + host + "]";
            this.host = host;
            this.port = port;
        }

        private static bool IsScheme(string s)
        {
            if (s.Length == 0 || !char.IsAsciiLetter(s[0]))
                return false;
            foreach (char c in s)
                if (!char.IsAsciiLetterOrDigit(c) && c != '+' && c != '-' && c != '.')
                    return false;
            return true;
        }

        private static string CheckProtocol(string s)
        {
            string p = s.ToLowerInvariant();
            if (Array.IndexOf(KnownProtocols, p) < 0)
                throw new MalformedURLException("unknown protocol: " + p);
            return p;
        }

        public string getProtocol() => protocol;

        public string getHost() => host;

        /// <summary>The port given in the URL, -1 if none.</summary>
        public int getPort() => port;
    }
}
