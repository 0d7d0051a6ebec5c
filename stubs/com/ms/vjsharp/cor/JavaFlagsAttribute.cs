// Stand-in for J#'s com.ms.vjsharp.cor.JavaFlagsAttribute: the Java access flags of a member, kept as metadata only.
namespace com.ms.vjsharp.cor
{
    [System.AttributeUsage(System.AttributeTargets.All, AllowMultiple = true)]
    public sealed class JavaFlagsAttribute : System.Attribute
    {
        public JavaFlagsAttribute(int flags) { Flags = flags; }
        public int Flags { get; }
    }
}
