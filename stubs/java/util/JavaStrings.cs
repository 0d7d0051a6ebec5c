// Helper of the java.util and java.text stand-ins (not a J# type): Java's String.valueOf(Object).
namespace java.util
{
    internal static class JavaStrings
    {
        internal static string valueOf(object o)
        {
            if (o == null)
                return "null";
            if (o is bool b)
                return b ? "true" : "false";
            if (o is double d)
                return d.ToString("R", global::System.Globalization.CultureInfo.InvariantCulture);
            if (o is float f)
                return f.ToString("R", global::System.Globalization.CultureInfo.InvariantCulture);
            return o.ToString();
        }
    }
}
