// Stand-in for J#'s com.ms.vjsharp.cor.InnerAttribute: marks a Java inner class, metadata only.
namespace com.ms.vjsharp.cor
{
    [System.AttributeUsage(System.AttributeTargets.All)]
    public sealed class InnerAttribute : System.Attribute
    {
    }
}
