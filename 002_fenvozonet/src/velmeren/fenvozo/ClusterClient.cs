/*
 * Holds a cluster host's name, port and response time, which starts at zero.
 */
namespace velmeren.fenvozo
{
  public sealed class ClusterClient
  {
    public ClusterClient()
    {
      responseTime = 0;
    }

    public string hostname;
    public int port;
    public long responseTime;
  }
}
