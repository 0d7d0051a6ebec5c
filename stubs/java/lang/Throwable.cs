// Stand-in for J#'s java.lang.Throwable: the root of the Java exceptions, over global::System.Exception.
namespace java.lang
{
    public class Throwable : global::System.Exception
    {
        public Throwable() { }
        public Throwable(string message) : base(message) { }
        public Throwable(string message, global::System.Exception cause) : base(message, cause) { }

        public virtual string getMessage() => Message;

        public virtual void printStackTrace(java.io.PrintStream stream) => stream.println(ToString());

        public virtual void printStackTrace(java.io.PrintWriter writer) => writer.println(ToString());

        /// <summary>Gives a Throwable for any .NET exception, wrapping those that are not one.</summary>
        public static Throwable wrap(global::System.Exception e) => e as Throwable ?? new Exception(e.Message, e);
    }
}
