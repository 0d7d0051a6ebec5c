/*
 * Forwards each request to a cluster host over HTTP and relays the host's reply. The body is read
 * fully first so it can be resent on each retry. A request with both a session cookie and a server
 * id cookie goes first to the host that id names; otherwise, or after a failure,
 * ClusterMonitor.next picks one. A failed send marks the host with clientError, up to retry
 * attempts, and 502 is sent when no host answers.
 */
using javax.servlet;
using javax.servlet.http;

namespace velmeren.fenvozo
{
  public sealed class ClusterProxy : ClusterStub
  {
    public override void init(ServletConfig config)
    {
      base.init(config);
      string s = config.getInitParameter("retry");
      // Retry comes from the "retry" init parameter, else MONITOR_MIN_RETRY, and is kept at least
      // 1.
      retry = s == null ? Constants.MONITOR_MIN_RETRY : int.Parse(s.Trim());
      if (retry < 1) retry = 1;
    }

    public sealed override void service(HttpServletRequest _request, HttpServletResponse _response)
    {
      byte[] body = null;
      int length = _request.getContentLength();
      if (length > 0)
      {
        sbyte[] buffer = new sbyte[length];
        ServletInputStream input = _request.getInputStream();
        // Reads until length bytes arrive or the stream ends; a short stream leaves the rest of
        // the buffer zero.
        for (int n = 0, r; n < length; n += r)
        {
          r = input.read(buffer, n, length - n);
          if (r < 0) break;
        }
        body = (byte[]) (object) buffer;
      }

      string path = _request.getPathInfo();
      // Path info always starts with a slash; a null one becomes "/", since concatenating null
      // adds nothing.
      if (path == null || path.Length == 0 || path[0] != '/') path = "/" + path;
      string query = _request.getQueryString();
      if (query != null) path = path + "?" + query;

      ClusterClient client = null;
      Cookie[] cookies = _request.getCookies();
      Cookie session = Utils.extractCookie(cookies, fenvozo.sessionName);
      Cookie server = Utils.extractCookie(cookies, Constants.SERVER_ID);
      if (session != null && session.getValue().Length != 0 && server != null && server.getValue().Length != 0)
      {
        client = monitor.find(server.getValue());
      }

      System.Net.Http.HttpResponseMessage answer = null;
      for (int i = 0; i < retry && answer == null; i++)
      {
        if (client == null) client = monitor.next();
        if (client == null) break;
        string name = client.hostname.IndexOf(':') == -1 ? client.hostname : "[" + client.hostname + "]";
        System.Net.Http.HttpRequestMessage message = new System.Net.Http.HttpRequestMessage(
          new System.Net.Http.HttpMethod(_request.getMethod()), "http://" + name + ":" + client.port + path);
        // The CLUSTER_ID cookie names the chosen host in the same "name:port" form that find
        // matches.
        message.Headers.TryAddWithoutValidation("Cookie", Constants.CLUSTER_ID + "=" + name + ":" + client.port);
        if (body != null) message.Content = new System.Net.Http.ByteArrayContent(body);
        java.util.Enumeration names = _request.getHeaderNames();
        while (names.hasMoreElements())
        {
          string header = (string) names.nextElement();
          // Headers filtered by skip are not copied, nor is Content-Length, which ByteArrayContent
          // computes itself.
          if (skip(header) || string.Equals(header, "Content-Length", System.StringComparison.OrdinalIgnoreCase)) continue;
          java.util.Enumeration values = _request.getHeaders(header);
          while (values.hasMoreElements())
          {
            string value = (string) values.nextElement();
            // A header refused on the request, such as Content-Type, is tried on the content
            // headers, which exist only when there is a body.
            if (!message.Headers.TryAddWithoutValidation(header, value) && message.Content != null)
            {
              message.Content.Headers.TryAddWithoutValidation(header, value);
            }
          }
        }
        try
        {
          // ResponseHeadersRead returns once the headers arrive, so the body is streamed below
          // rather than buffered.
          answer = http.Send(message, System.Net.Http.HttpCompletionOption.ResponseHeadersRead);
        }
        catch (System.Exception)
        {
          // Clearing client makes the next attempt ask monitor.next for another host.
          monitor.clientError(client);
          client = null;
        }
      }

      if (answer == null)
      {
        _response.sendError(502, fenvozo.local_strings.getLocalString("err.unable_to_find_a_server_to_service_request"));
        return;
      }

      ((Response) _response).sendSessionID(false);
      using (answer)
      {
        // Status and headers are copied, except those skip filters, with each repeated value
        // added.
        _response.setStatus((int) answer.StatusCode);
        foreach (System.Collections.Generic.KeyValuePair<string, System.Collections.Generic.IEnumerable<string>> header in
                 System.Linq.Enumerable.Concat(answer.Headers, answer.Content.Headers))
        {
          if (skip(header.Key)) continue;
          foreach (string value in header.Value)
          {
            _response.addHeader(header.Key, value);
          }
        }
        ServletOutputStream output = _response.getOutputStream();
        System.IO.Stream stream = answer.Content.ReadAsStream();
        byte[] buffer = new byte[Constants.BUF_SIZE];
        for (int r; (r = stream.Read(buffer, 0, buffer.Length)) > 0; )
        {
          output.write((sbyte[]) (object) buffer, 0, r);
        }
      }
    }

    private static bool skip(string header)
    {
      // These headers are dropped in both directions, matched case-insensitively.
      switch (header.ToLowerInvariant())
      {
        case "connection":
        case "keep-alive":
        case "transfer-encoding":
        case "te":
        case "upgrade":
        case "host":
        case "server":
          return true;
      }
      return false;
    }

    /// <summary>
    /// One client serves every request. It follows no redirects, keeps no cookies and uses no
    /// proxy, so a host's redirects and Set-Cookie headers reach the caller unchanged.
    /// </summary>
    private static readonly System.Net.Http.HttpClient http = new System.Net.Http.HttpClient(
      new System.Net.Http.SocketsHttpHandler { AllowAutoRedirect = false, UseCookies = false, UseProxy = false });

    private int retry;
  }
}
