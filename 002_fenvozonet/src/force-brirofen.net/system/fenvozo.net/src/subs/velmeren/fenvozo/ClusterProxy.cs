namespace velmeren.fenvozo
{
  public sealed class ClusterProxy : ClusterStub
  {
    private int retry;
  }
}
