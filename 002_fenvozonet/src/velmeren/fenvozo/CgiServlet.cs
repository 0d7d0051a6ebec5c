/*
 * Runs a CGI script for a request. It finds the script file along the request URI and builds the
 * environment from the server's own variables, request headers and request fields. It then starts
 * the script as a process and feeds it the request body on a separate task while the main thread
 * reads the output. Output lines up to the first empty line are headers that set status, content
 * type, location and other headers, and the rest is copied as the body. The finally block closes
 * both pipes and waits for the feeder and the process.
 */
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
    /// <summary>
    /// Maps the two variable names passed without an HTTP_ prefix; getEnvironmentalVariables checks
    /// only its keys.
    /// </summary>
    public static Hashtable headers;

    static CgiServlet()
    {
      HEADERS = new string[] {
        "AUTH_TYPE", "CONTENT_LENGTH", "CONTENT_TYPE", "GATEWAY_INTERFACE", "PATH_INFO", "PATH_TRANSLATED",
        "QUERY_STRING", "REMOTE_ADDR", "REMOTE_HOST", "REMOTE_USER", "REQUEST_METHOD", "SCRIPT_NAME",
        "SERVER_NAME", "SERVER_PORT", "SERVER_PROTOCOL", "SERVER_SOFTWARE" };
      headers = new Hashtable();
      headers.put("CONTENT_LENGTH", "Content-Length");
      headers.put("CONTENT_TYPE", "Content-Type");
    }

    public override void service(HttpServletRequest _request, HttpServletResponse _response)
    {
      Request request = (Request) _request;
      Response response = (Response) _response;

      string uri = Utils.concatURIs(request.getContextPath(), request.getServletPath());
      if (request.getPathInfo() != null)
      {
        uri = Utils.concatURIs(uri, request.getPathInfo());
      }

      string script_name = null;
      string script = null;
      int slash = 0;
      // Each slash-ended prefix of the URI is tried, shortest first, and the first that maps to an
      // existing file is the script. For "/cgi/run.pl/extra" the candidates are "/cgi",
      // "/cgi/run.pl" and the whole string.
      while (slash != -1)
      {
        slash = uri.IndexOf('/', slash + 1);
        string part = (slash == -1) ? uri : uri.Substring(0, slash);
        string real = request.getRealPath(part);
        if ((real != null) && System.IO.File.Exists(real))
        {
          script_name = part;
          script = real;
          break;
        }
      }
      if (script == null)
      {
        _response.sendError(HttpServletResponse.SC_NOT_FOUND);
        return;
      }

      Hashtable env = getEnvironmentalVariables(request);
      env.put("SCRIPT_NAME", script_name);
      env.put("SCRIPT_FILENAME", script);
      // PATH_INFO and PATH_TRANSLATED from the request are replaced by the part of the URI after
      // the script, so the example above yields PATH_INFO "/extra".
      env.remove("PATH_INFO");
      env.remove("PATH_TRANSLATED");
      if (uri.Length > script_name.Length)
      {
        string path_info = uri.Substring(script_name.Length);
        env.put("PATH_INFO", path_info);
        addServerVariable(env, "PATH_TRANSLATED", request.getRealPath(path_info));
      }

      // The script runs with no arguments, in its own directory.
      System.Diagnostics.Process process = exec(script, null, System.IO.Path.GetDirectoryName(script), env);
      // the body goes to the script while its output is read, so that neither waits on a full pipe
      System.Threading.Tasks.Task feeder = System.Threading.Tasks.Task.Run(() =>
      {
        try
        {
          processPostData(new ProcessOutputStream(process.StandardInput.BaseStream), request.getInputStream(), request.getContentLength());
        }
        finally
        {
          // Closing stdin tells the script its input has ended, even when feeding failed.
          process.StandardInput.Close();
        }
      });

      System.IO.Stream output = process.StandardOutput.BaseStream;
      try
      {
        bool status = false;
        string line;
        // Header lines end at the first empty line or at end of output; lines with no colon are
        // skipped.
        while (((line = readLine(output)) != null) && (line.Length > 0))
        {
          int colon = line.IndexOf(':');
          if (colon == -1)
          {
            continue;
          }
          string name = line.Substring(0, colon).Trim();
          string value = line.Substring(colon + 1).Trim();
          if (name.Equals("Status", StringComparison.OrdinalIgnoreCase))
          {
            // Only the leading number of a value such as "404 Not Found" is used; a non-numeric
            // value makes int.Parse throw.
            int space = value.IndexOf(' ');
            response.setStatus(int.Parse((space == -1) ? value : value.Substring(0, space)));
            status = true;
          }
          else if (name.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
          {
            response.setContentType(value);
          }
          else if (name.Equals("Location", StringComparison.OrdinalIgnoreCase))
          {
            response.setHeader("Location", value);
            request.location = value;
            // A Location header with no earlier Status line turns the reply into a temporary
            // redirect; a later Status line still overrides that.
            if (status == false)
            {
              response.setStatus(HttpServletResponse.SC_MOVED_TEMPORARILY);
            }
          }
          else
          {
            response.addHeader(name, value);
          }
        }

        ServletOutputStream os = response.getOutputStream();
        byte[] buffer = new byte[Constants.BUF_SIZE];
        int r;
        while ((r = output.Read(buffer, 0, buffer.Length)) > 0)
        {
          os.write((sbyte[]) (Array) buffer, 0, r);
        }
        os.flush();
      }
      finally
      {
        output.Close();
        System.Threading.Tasks.Task.WaitAny(feeder); // a script that left its input unread breaks the pipe: not an error
        process.WaitForExit();
        process.Dispose();
      }
    }

    /// <summary>
    /// Starts program directly with stdin and stdout redirected. The child environment is cleared
    /// and filled only from env, with each value turned to a string, so the Date stored under
    /// DATE_LOCAL arrives in its ToString form.
    /// </summary>
    public static System.Diagnostics.Process exec(string program, string[] arguments, string directory, Hashtable env)
    {
      System.Diagnostics.ProcessStartInfo info = new System.Diagnostics.ProcessStartInfo(program);
      if (arguments != null)
      {
        foreach (string argument in arguments)
        {
          info.ArgumentList.Add(argument);
        }
      }
      info.UseShellExecute = false;
      info.RedirectStandardInput = true;
      info.RedirectStandardOutput = true;
      info.WorkingDirectory = directory;
      info.Environment.Clear();
      Enumeration keys = env.keys();
      while (keys.hasMoreElements())
      {
        string key = (string) keys.nextElement();
        info.Environment[key] = env.get(key).ToString();
      }
      return System.Diagnostics.Process.Start(info);
    }

    /// <summary>
    /// Reads byte by byte, so nothing past the newline is consumed and the body after the header
    /// block stays in the stream. CR is dropped and each byte becomes one char. Null comes back
    /// only at end of stream with nothing read, so a last line with no newline is still returned.
    /// </summary>
    public static string readLine(System.IO.Stream _is)
    {
      System.Text.StringBuilder line = new System.Text.StringBuilder();
      int c;
      while ((c = _is.ReadByte()) != -1)
      {
        if (c == '\n')
        {
          break;
        }
        if (c != '\r')
        {
          line.Append((char) c);
        }
      }
      if ((c == -1) && (line.Length == 0))
      {
        return null;
      }
      return line.ToString();
    }

    /// <summary>
    /// Wraps the process stdin so processPostData can write to it as an OutputStream.
    /// </summary>
    private sealed class ProcessOutputStream : OutputStream
    {
      private System.IO.Stream stream;

      public ProcessOutputStream(System.IO.Stream _stream)
      {
        stream = _stream;
      }

      public override void write(int b)
      {
        stream.WriteByte((byte) b);
      }

      public override void write(sbyte[] b, int off, int len)
      {
        stream.Write((byte[]) (Array) b, off, len);
      }

      public override void flush()
      {
        stream.Flush();
      }
    }

    /// <summary>
    /// Copies at most length bytes and never asks for more than remains. With length 300 and a
    /// 256-byte buffer, reads ask for 256 and then 44. A length below 1 sends nothing, and an early
    /// end of input stops the loop.
    /// </summary>
    private static void processPostData(OutputStream _os, ServletInputStream _sis, int _length)
    {
      if (_length < 1)
      {
        return;
      }

      int r;
      int i = _length;
      sbyte[] buffer = new sbyte[Constants.BUF_SIZE];
      while ((r = _sis.read(buffer, 0, Math.Min(i, buffer.Length))) != -1)
      {
        _os.write(buffer, 0, r);
        i -= r;
        if (i <= 0) break;
      }
      _os.flush();
    }

    /// <summary>
    /// Variables are layered so later ones win: the server's environment first, then each request
    /// header, then request fields, then fixed entries. Header names get dashes turned to
    /// underscores, are upper-cased and prefixed with HTTP_, unless listed in headers: "User-Agent"
    /// becomes HTTP_USER_AGENT, but "Content-Type" becomes CONTENT_TYPE.
    /// </summary>
    public static Hashtable getEnvironmentalVariables(Request request)
    {
      Hashtable env = new Hashtable();

      foreach (System.Collections.DictionaryEntry entry in Environment.GetEnvironmentVariables())
      {
        env.put(entry.Key, entry.Value);
      }

      string name;
      string value;
      Enumeration names = request.headers.keys();
      while (names.hasMoreElements())
      {
        name = (string) names.nextElement();
        value = request.getHeader(name);
        name = name.Replace('-', '_').ToUpper();
        if (!headers.containsKey(name))
        {
          name = "HTTP_" + name;
        }
        env.put(name, value);
      }

      // Null values are skipped, so an absent field leaves any earlier value of that key, such as
      // one inherited from the server environment, in place.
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
      // ROOT and DOCUMENT_ROOT are the canonical path of the root handler for the requested host
      // name.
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
