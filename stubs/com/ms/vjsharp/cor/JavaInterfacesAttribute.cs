// Stand-in for J#'s com.ms.vjsharp.cor.JavaInterfacesAttribute: the Java interfaces of a class, kept as metadata only.
namespace com.ms.vjsharp.cor
{
    [System.AttributeUsage(System.AttributeTargets.All, AllowMultiple = true)]
    public sealed class JavaInterfacesAttribute : System.Attribute
    {
        public JavaInterfacesAttribute(string interfaces) { Interfaces = interfaces; }
        public string Interfaces { get; }
    }
}
