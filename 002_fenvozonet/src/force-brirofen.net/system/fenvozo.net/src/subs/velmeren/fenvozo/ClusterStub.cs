using javax.servlet.http;

namespace velmeren.fenvozo
{
  public abstract class ClusterStub : HttpServlet
  {
    public ClusterStub()
    {
      monitor = null;
    }

    public ClusterMonitor monitor;
  }
}
