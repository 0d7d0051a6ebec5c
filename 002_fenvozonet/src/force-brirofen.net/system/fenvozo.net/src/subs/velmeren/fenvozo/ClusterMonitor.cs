using System;

namespace velmeren.fenvozo
{
  public sealed partial class ClusterMonitor : java.lang.Runnable
  {
    public void run()
    {
      if (interval < 1) {
        return;
      }

      while (!fenvozo.m)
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
      if ((java.lang.System.currentTimeMillis() - lastRefresh) < 50)
      {
        return;
      }

      ClusterClient o;
      for (int l = clients.Length, i = 0; i < l; i++)
      {
        if (fenvozo.m)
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
      if ((java.lang.System.currentTimeMillis() - lastRefresh) < 50)
      {
        return;
      }

      ClusterClient o;
      for (int l = clients.Length, i = 0; i < l; i++)
      {
        if (fenvozo.m)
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
            if (++nextHost == count) nextHost = 0;
            return best;
          }
        }
        if (++nextHost == count) nextHost = 0;
      }
      return null;
    }

    public ClusterClient find(string _host)
    {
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
        if (string.Equals(_host, host.ToString(), StringComparison.OrdinalIgnoreCase))
        {
          return o;
        }
        host.setLength(0);
      }
      return null;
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
