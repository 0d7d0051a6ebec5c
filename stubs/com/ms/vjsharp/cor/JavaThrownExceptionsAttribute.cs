// Stand-in for J#'s com.ms.vjsharp.cor.JavaThrownExceptionsAttribute: a method's Java throws clause, kept as metadata only.
namespace com.ms.vjsharp.cor
{
    [System.AttributeUsage(System.AttributeTargets.All, AllowMultiple = true)]
    public sealed class JavaThrownExceptionsAttribute : System.Attribute
    {
        public JavaThrownExceptionsAttribute(string exceptions) { Exceptions = exceptions; }
        public JavaThrownExceptionsAttribute(string[] exceptions) { Exceptions = string.Join(";", exceptions); }
        public JavaThrownExceptionsAttribute(byte[] signature, bool generic, string exceptions) { Exceptions = exceptions; }
        public string Exceptions { get; }
    }
}
