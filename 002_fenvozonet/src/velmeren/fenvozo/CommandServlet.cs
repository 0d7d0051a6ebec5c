/*
 * Handles remote stop and restart commands and answers with a bare status code as text. It returns
 * 403 when remote admin is off and the caller is neither the local address nor a loopback address,
 * and 401 when id or pw differ from the configured admin values. It returns 200 before a stop or
 * restart, and 501 for any other action.
 */
using System;
using java.io;
using javax.servlet.http;

namespace velmeren.fenvozo
{
  public sealed class CommandServlet : HttpServlet
  {
    public sealed override void service(HttpServletRequest _request, HttpServletResponse _response)
    {
      ((Response) _response).headersSent = true;
      ((Response) _response).handler.keepAlive = false;

      PrintWriter @out = _response.getWriter();

      if (!fenvozo.remote_admin)
      {
        string remote_addr = _request.getRemoteAddr();
        string local_addr = ((Request) _request).getLocalAddr();

        if (!string.Equals(remote_addr, local_addr) && !string.Equals(remote_addr, "127.0.0.1") && !string.Equals(remote_addr, "0:0:0:0:0:0:0:1"))
        {
          @out.println("403");
          @out.flush();
          return;
        }
      }

      string id = _request.getParameter("id");
      if (id == null) id = "";
      string pw = _request.getParameter("pw");
      if (pw == null) pw = "";

      if (!string.Equals(id, fenvozo.adminID) || !string.Equals(pw, fenvozo.adminPW))
      {
        @out.println("401");
        @out.flush();
        return;
      }

      string action = _request.getParameter("action");
      if (action == null) action = "";

      if (string.Equals(action, "stop", StringComparison.OrdinalIgnoreCase))
      {
        // The 200 is flushed before shutdown begins so the caller receives it.
        @out.println("200");
        @out.flush();
        fenvozo.shutdown(Constants.STOP);
      }
      else if (string.Equals(action, "restart", StringComparison.OrdinalIgnoreCase))
      {
        @out.println("200");
        @out.flush();
        fenvozo.shutdown(Constants.RESTART);
      }
      else
      {
        @out.println("501");
        @out.flush();
      }
    }
  }
}
