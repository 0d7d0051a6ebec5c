using System;
using java.io;
using java.util;
using javax.servlet;
using javax.servlet.http;

namespace velmeren.fenvozo
{
  public sealed class CgiServlet : HttpServlet
  {
    public static readonly string[] HEADERS;
    public static Hashtable headers;

    private static void processPostData(OutputStream _os, ServletInputStream _sis, int _length)
    {
      if (_length < 1)
      {
        return;
      }

      int r;
      int i = _length;
      sbyte[] buffer = new sbyte[8192];
      while ((r = _sis.read(buffer, 0, Math.Min(i, buffer.Length))) != -1)
      {
        _os.write(buffer, 0, r);
        i -= r;
        if (i <= 0) break;
      }
      _os.flush();
    }

    public static Hashtable getEnvironmentalVariables(Request request)
    {
      Hashtable env = new Hashtable();

      foreach (System.Collections.DictionaryEntry mme in Environment.GetEnvironmentVariables())
      {
        env.put(mme.Key, mme.Value);
      }

      string nimi;
      string arvo;
      Enumeration hnms = request.headers.keys();
      while (hnms.hasMoreElements())
      {
        nimi = (string) hnms.nextElement();
        arvo = request.getHeader(nimi);
        nimi = nimi.Replace('-', '_').ToUpper();
        if (!headers.containsKey(nimi) && !nimi.StartsWith("HTTP_", StringComparison.Ordinal) && !nimi.StartsWith("HTTPS_", StringComparison.Ordinal))
        {
          nimi = "HTTP_" + nimi;
        }
        env.put(nimi, arvo);
      }

      addServerVariable(env, "AUTH_TYPE",        request.auth_type       );
      addServerVariable(env, "AUTH_USER",        request.auth_user       );
      addServerVariable(env, "AUTH_PASSWORD",    request.auth_password   );
      addServerVariable(env, "HTTPS",            request.isSecure() ? "on" : "off");
      addServerVariable(env, "LOCATION",         request.location        );
      addServerVariable(env, "INSTANCE_ID",      request.session != null ? request.session.id : null);
      addServerVariable(env, "SERVER_SOFTWARE",  request.server_software );
      addServerVariable(env, "REMOTE_HOST",      request.remote_host     );
      addServerVariable(env, "REMOTE_ADDR",      request.remote_addr     );
      addServerVariable(env, "SERVER_NAME",      request.server_name     );
      addServerVariable(env, "SERVER_PORT",      request.server_port.ToString());
      addServerVariable(env, "REQUEST_METHOD",   request.request_method  );
      addServerVariable(env, "REQUEST_URI",      request.request_uri     );
      addServerVariable(env, "QUERY_STRING",     request.query_string    );
      addServerVariable(env, "SCRIPT_NAME",      Utils.normalizeURI(Utils.concatPaths(request.getContextPath(), request.getServletPath())));
      addServerVariable(env, "SERVLET_CONTEXT_PATH",  request.getContextPath());
      addServerVariable(env, "SERVER_PROTOCOL",  request.server_protocol );
      addServerVariable(env, "PATH_TRANSLATED",  request.getPathTranslated());
      addServerVariable(env, "LOCAL_ADDR",       request.local_addr      );
      addServerVariable(env, "PATH_INFO",        request.path_info       );
      addServerVariable(env, "REMOTE_USER",      request.getRemoteUser() );

      Date date = new Date();
      env.put("DATE_LOCAL", date);
      env.put("DATE_GMT", date.toGMTString());
      env.put("GATEWAY_INTERFACE",  "CGI/1.1");
      IOHandler local_root = Utils.getRootHandler(request.getServerName());
      string path = local_root.getCanonicalPath();
      env.put("ROOT", path);
      env.put("DOCUMENT_ROOT", path);
      env.put("SERVER_PORT_SECURE", !request.isSecure() ? "0" : "1");
      return env;
    }

    private static void addServerVariable(Hashtable ht, string key, string value)
    {
      if (value == null)
      {
        return;
      }
      ht.put(key, value);
    }
  }
}
