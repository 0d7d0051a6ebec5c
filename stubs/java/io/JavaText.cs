// Helper for the java.io stand-ins (not a Java type): the text Java's print methods give for values (String.valueOf).
namespace java.io
{
    internal static class JavaText
    {
        internal static readonly string LineSeparator = global::System.Environment.NewLine;

        internal static string Of(bool b) => b ? "true" : "false";

        internal static string Of(int i) => i.ToString(global::System.Globalization.CultureInfo.InvariantCulture);

        internal static string Of(long l) => l.ToString(global::System.Globalization.CultureInfo.InvariantCulture);

        internal static string Of(double d) => java.lang.Double.toString(d);

        internal static string Of(string s) => s ?? "null";

        internal static string Of(char[] s)
        {
            if (s == null)
                throw new java.lang.NullPointerException();
            return new string(s);
        }

        internal static string Of(object o)
        {
            switch (o)
            {
                case null:
                    return "null";
                case bool b:
                    return Of(b);
                case double d:
                    return Of(d);
                case float f:
                    // Through the float's shortest decimal form, so 0.1f prints as "0.1" as in Java.
                    return Of(double.Parse(f.ToString("R", global::System.Globalization.CultureInfo.InvariantCulture), global::System.Globalization.CultureInfo.InvariantCulture));
                default:
                    return o.ToString() ?? "null";
            }
        }
    }
}
