/*
 * Answers each request with a redirect to a cluster host instead of forwarding it. A caller with a
 * non-empty session cookie and a non-empty server id cookie goes back to that host if
 * ClusterMonitor.find still lists it as available. Otherwise ClusterMonitor.next picks a host, and
 * 502 is sent when none is available. The chosen host's id also goes out as a CLUSTER_ID cookie.
 */
using javax.servlet.http;

namespace velmeren.fenvozo
{
  public sealed class ClusterRedirector : ClusterStub
  {
    public sealed override void service(HttpServletRequest _request, HttpServletResponse _response)
    {
      ClusterClient client;
      Cookie[] cookies = _request.getCookies();

      Cookie cookie = Utils.extractCookie(cookies, fenvozo.sessionName);
      if (cookie == null)
      {
        client = monitor.next();
      }
      else if (cookie.getValue().Length == 0)
      {
        client = monitor.next();
      }
      else
      {
        cookie = Utils.extractCookie(cookies, Constants.SERVER_ID);
        if (cookie == null)
        {
          client = monitor.next();
        }
        else
        {
          string id = cookie.getValue();
          if (id.Length == 0)
          {
            client = monitor.next();
          }
          else
          {
            client = monitor.find(id);
            if (client == null)
            {
              client = monitor.next();
            }
          }
        }
      }

      if (client == null)
      {
        _response.sendError(502, fenvozo.local_strings.getLocalString("err.unable_to_find_a_server_to_service_request"));
        return;
      }

      // The id uses the same "host:port" form, with brackets, that find compares against.
      java.lang.StringBuffer host = new java.lang.StringBuffer();
      string name = client.hostname;
      if (name.IndexOf(':') == -1)
      {
        host.append(name);
      }
      else
      {
        host.append('[');
        host.append(name);
        host.append(']');
      }
      host.append(':');
      host.append(client.port);
      string hostid = host.ToString();

      java.lang.StringBuffer redirect = new java.lang.StringBuffer();

      string protocol = _request.getScheme();
      if (protocol == null)
      {
        protocol = "http";
      }

      redirect.append(protocol);
      redirect.append("://");
      redirect.append(hostid);

      string path = _request.getPathInfo();
      if (path != null)
      {
        if (path[0] != '/') redirect.append('/');
        redirect.append(path);
      }

      string query = _request.getQueryString();
      if (query != null)
      {
        redirect.append('?');
        redirect.append(query);
      }

      ((Response) _response).sendSessionID(false);
      addCookie((Response) _response, Constants.CLUSTER_ID, hostid);
      _response.sendRedirect(redirect.ToString());
    }

    /// <summary>
    /// Replaces any cookie of that name already on the response and applies the session settings:
    /// max age, secure flag, and, when set, a domain and path. Their placeholders are filled from
    /// the current request, with %base_uri% and %request_uri% both taking the request URI.
    /// </summary>
    private static void addCookie(Response response, string id, string value)
    {
      response.removeCookie(id);
      Cookie cookie = new Cookie(id, value);
      cookie.setMaxAge(fenvozo.sessionMaxAge);
      if (fenvozo.sessionDomain != null)
      {
        string domain = velmeren.lang.DString.replace(fenvozo.sessionDomain, "%host%", response.handler.request.getServerName());
        domain = velmeren.lang.DString.replace(domain, "%local_address%", response.handler.request.getLocalAddr());
        cookie.setDomain(domain);
      }
      if (fenvozo.sessionPath != null)
      {
        string path = velmeren.lang.DString.replace(fenvozo.sessionPath, "%base_uri%", response.handler.request.getRequestURI());
        path = velmeren.lang.DString.replace(path, "%request_uri%", response.handler.request.getRequestURI());
        path = velmeren.lang.DString.replace(path, "%script_name%", response.handler.request.getServletPath());
        path = velmeren.lang.DString.replace(path, "%servlet_context_path%", response.handler.request.getContextPath());
        cookie.setPath(path);
      }
      cookie.setSecure(fenvozo.sessionSecure);
      response.addCookie(cookie);
    }
  }
}
