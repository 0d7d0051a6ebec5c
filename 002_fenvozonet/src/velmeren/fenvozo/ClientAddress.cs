/*
 * Holds one public counter, count.
 */
namespace velmeren.fenvozo
{
  public class ClientAddress
  {
    public int count;
  }
}
