// Stand-in for J#'s java.net.InetAddress: an IP address with an optional host name, over System.Net.IPAddress and Dns.
using IPAddress = System.Net.IPAddress;
using Dns = System.Net.Dns;
using AddressFamily = System.Net.Sockets.AddressFamily;

namespace java.net
{
    public class InetAddress
    {
        private readonly IPAddress address;
        private string hostName;

        internal InetAddress(string hostName, IPAddress address)
        {
            this.hostName = hostName;
            this.address = address.IsIPv4MappedToIPv6 ? address.MapToIPv4() : address;
        }

        internal IPAddress Address => address;

        /// <summary>Resolves a host name or parses a literal address; null or "" gives the loopback address.</summary>
        public static InetAddress getByName(string host)
        {
            if (string.IsNullOrEmpty(host))
                return new InetAddress("localhost", IPAddress.Loopback);
            string literal = host.StartsWith("[") && host.EndsWith("]") ? host.Substring(1, host.Length - 2) : host;
            if (IPAddress.TryParse(literal, out IPAddress parsed))
                return new InetAddress(null, parsed);
            try
            {
                IPAddress[] addresses = Dns.GetHostAddresses(host);
                foreach (IPAddress a in addresses)
                    if (a.AddressFamily == AddressFamily.InterNetwork)
                        return new InetAddress(host, a);
                if (addresses.Length > 0)
                    return new InetAddress(host, addresses[0]);
            }
            catch (global::System.Net.Sockets.SocketException) { }
            catch (global::System.ArgumentException) { }
            throw new UnknownHostException(host);
        }

        /// <summary>The host name: the one given, else a reverse lookup, else the address text.</summary>
        public string getHostName()
        {
            if (hostName == null)
            {
                string name;
                try
                {
                    // Java's getHostName also resolves the reverse-lookup name forward again and
                    // gives the address text if that name does not map back to this address; this
                    // stub takes the reverse-lookup name as it is.
                    name = Dns.GetHostEntry(address).HostName;
                    if (string.IsNullOrEmpty(name))
                        name = getHostAddress();
                }
                catch (global::System.Exception)
                {
                    name = getHostAddress();
                }
                hostName = name;
            }
            return hostName;
        }

        public string getHostAddress() => address.ToString();

        public override bool Equals(object obj) => obj is InetAddress other && address.Equals(other.address);

        public override int GetHashCode() => address.GetHashCode();

        public override string ToString() => (hostName ?? "") + "/" + getHostAddress();
    }
}
