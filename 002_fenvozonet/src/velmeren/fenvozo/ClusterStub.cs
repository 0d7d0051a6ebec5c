/*
 * Base for the cluster servlets. init requires the hosts parameter, throwing ServletException
 * without it, and builds the monitor the subclasses use. The interval defaults to 0, meaning no
 * background thread, and best mode is used only when method is "best" in any letter case.
 */
using javax.servlet;
using javax.servlet.http;

namespace velmeren.fenvozo
{
  public abstract class ClusterStub : HttpServlet
  {
    public ClusterStub()
    {
      monitor = null;
    }

    public override void init(ServletConfig config)
    {
      base.init(config);
      string hosts = config.getInitParameter("hosts");
      if (hosts == null)
      {
        throw new ServletException(fenvozo.local_strings.getLocalString("err.was_not_specified", "hosts"));
      }
      string interval = config.getInitParameter("interval");
      string method = config.getInitParameter("method");
      monitor = new ClusterMonitor(hosts, interval == null ? 0 : int.Parse(interval.Trim()),
                                   method != null && string.Equals(method.Trim(), "best", System.StringComparison.OrdinalIgnoreCase));
    }

    public ClusterMonitor monitor;
  }
}
