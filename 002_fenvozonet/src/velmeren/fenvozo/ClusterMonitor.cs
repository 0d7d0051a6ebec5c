/*
 * Keeps the backend hosts parsed from a host string and picks one per request: the lowest measured
 * response time in best mode, otherwise the next in round-robin order. With a positive interval, a
 * daemon thread periodically re-probes each host in best mode, or resets every time to zero in
 * round-robin mode, which brings failed hosts back. Without an interval, the same pass runs on
 * demand from next. A time of -1 marks a host unavailable, and every write of a host's time
 * happens under a lock on that host.
 */
using System;

namespace velmeren.fenvozo
{
  public sealed partial class ClusterMonitor : java.lang.Runnable
  {
    /// <summary>
    /// Hosts are split on commas, spaces and tabs. "web1:81" gives web1 and 81, "[::1]:9000" gives
    /// ::1 and 9000, and "web1" or "[::1]" get PORT. Inside brackets, colons before the closing
    /// bracket are not taken as a port separator.
    /// </summary>
    public ClusterMonitor(string hosts, int interval, bool useBest)
    {
      java.util.Vector v = new java.util.Vector();
      java.util.StringTokenizer st = new java.util.StringTokenizer(hosts, ", \t");
      while (st.hasMoreTokens())
      {
        string host = st.nextToken();
        ClusterClient client = new ClusterClient();
        int colon = host.LastIndexOf(':');
        if (host.StartsWith("["))
        {
          int bracket = host.IndexOf(']');
          client.hostname = host.Substring(1, bracket - 1);
          if (colon < bracket) colon = -1;
        }
        else
        {
          client.hostname = colon == -1 ? host : host.Substring(0, colon);
        }
        client.port = colon == -1 ? PORT : int.Parse(host.Substring(colon + 1));
        v.addElement(client);
      }
      clients = new ClusterClient[v.size()];
      v.copyInto(clients);

      // A positive interval below MONITOR_MIN_INTERVAL is raised to it; zero or negative starts no
      // thread.
      if (interval > 0 && interval < Constants.MONITOR_MIN_INTERVAL)
      {
        interval = Constants.MONITOR_MIN_INTERVAL;
      }
      this.interval = interval;
      this.useBest = useBest;
      if (interval > 0)
      {
        java.lang.Thread thread = new java.lang.Thread(this);
        thread.setDaemon(true);
        thread.start();
      }
    }

    public void run()
    {
      if (interval < 1) {
        return;
      }

      while (!fenvozo.stop_flag)
      {
        if (useBest)
        {
          refresh();
        }
        else
        {
          clear();
        }
        try
        {
          java.lang.Thread.sleep(interval);
        }
        catch (java.lang.InterruptedException)
        {}
      }
    }

    private void refresh()
    {
      // A pass is skipped if the last full pass ended less than MONITOR_MIN_INTERVAL ago, which
      // throttles the on-demand calls. A pass cut short by stop_flag leaves lastRefresh unchanged.
      if ((java.lang.System.currentTimeMillis() - lastRefresh) < Constants.MONITOR_MIN_INTERVAL)
      {
        return;
      }

      ClusterClient o;
      for (int l = clients.Length, i = 0; i < l; i++)
      {
        if (fenvozo.stop_flag)
        {
          return;
        }
        o = clients[i];
        lock (o)
        {
          o.responseTime = getResponseTime(o);
        }
      }
      lastRefresh = java.lang.System.currentTimeMillis();
    }

    private void clear()
    {
      if ((java.lang.System.currentTimeMillis() - lastRefresh) < Constants.MONITOR_MIN_INTERVAL)
      {
        return;
      }

      ClusterClient o;
      for (int l = clients.Length, i = 0; i < l; i++)
      {
        if (fenvozo.stop_flag)
        {
          return;
        }
        o = clients[i];
        lock (o)
        {
          o.responseTime = 0;
        }
      }
      lastRefresh = java.lang.System.currentTimeMillis();
    }

    public ClusterClient next()
    {
      ClusterClient best = null;
      if (useBest)
      {
        // Best mode returns the smallest time that is not -1, the earliest host on a tie, or null
        // when every host has failed.
        if (interval < 1) {
          refresh();
        }

        ClusterClient o;
        for (int l = clients.Length, i = 0; i < l; i++)
        {
          o = clients[i];
          lock (o)
          {
            if (o.responseTime != -1)
            {
              if (best == null)
              {
                best = o;
              }
              else if (best.responseTime > o.responseTime)
              {
                best = o;
              }
            }
          }
        }

        return best;
      }

      if (interval < 1) {
        clear();
      }

      // Starts at nextHost, tries each host at most once, skips failed ones and leaves nextHost
      // just past the choice. With three hosts, host 1 failed and nextHost at 1, host 2 is
      // returned and nextHost becomes 0.
      int count = clients.Length;
      ClusterClient client;
      for (int i = 0; i < count; i++)
      {
        client = clients[nextHost];
        lock (client)
        {
          if (client.responseTime != -1)
          {
            best = client;
            nextHost = (nextHost + 1) % count;
            return best;
          }
        }
        nextHost = (nextHost + 1) % count;
      }
      return null;
    }

    /// <summary>
    /// Each host's id is rebuilt as "host:port", with bracketed names that contain a colon, and
    /// compared case-insensitively; a failed host is not returned even when it matches.
    /// </summary>
    public ClusterClient find(string _host)
    {
      if (useBest && interval < 1) {
        refresh();
      }

      java.lang.StringBuffer host = new java.lang.StringBuffer();
      ClusterClient o;
      for (int l = clients.Length, i = 0; i < l; i++)
      {
        o = clients[i];
        string hn = o.hostname;
        if (hn.IndexOf(':') == -1)
        {
          host.append(hn);
        }
        else
        {
          host.append('[');
          host.append(hn);
          host.append(']');
        }
        host.append(':');
        host.append(o.port);
        if (string.Equals(_host, host.ToString(), StringComparison.OrdinalIgnoreCase) && o.responseTime != -1)
        {
          return o;
        }
        host.setLength(0);
      }
      return null;
    }

    /// <summary>
    /// Sends a GET for FILE and times the round trip. The host counts as up only if the trimmed
    /// first reply line parses as a whole number, and any error gives -1. The value returned is the
    /// elapsed milliseconds, not the parsed number.
    /// </summary>
    private long getResponseTime(ClusterClient client)
    {
      long start = java.lang.System.currentTimeMillis();
      try
      {
        using (System.Net.Sockets.TcpClient socket = new System.Net.Sockets.TcpClient(client.hostname, client.port))
        {
          // The timeouts are set after the constructor has connected, so they bound only the
          // request and the reply.
          socket.SendTimeout = socket.ReceiveTimeout = fenvozo.socket_timeout;
          string host = client.hostname.IndexOf(':') == -1 ? client.hostname : "[" + client.hostname + "]";
          System.Net.Sockets.NetworkStream stream = socket.GetStream();
          byte[] request = System.Text.Encoding.ASCII.GetBytes("GET " + FILE + " HTTP/1.0\r\nHost: " + host + ":" + client.port + "\r\n\r\n");
          stream.Write(request, 0, request.Length);
          string line = new System.IO.StreamReader(stream, System.Text.Encoding.ASCII).ReadLine();
          long ms;
          if (line == null || !long.TryParse(line.Trim(), out ms))
          {
            return -1;
          }
        }
      }
      catch (Exception)
      {
        return -1;
      }
      return java.lang.System.currentTimeMillis() - start;
    }

    public void clientError(ClusterClient client)
    {
      lock (client)
      {
        client.responseTime = -1;
      }
    }

    private int interval;
    private ClusterClient[] clients;
    private int nextHost;
    private bool useBest;
    private long lastRefresh;
    private const int PORT = 8080;
    private const string SPORT = "8080";
    private const string FILE = "/status";
  }
}
