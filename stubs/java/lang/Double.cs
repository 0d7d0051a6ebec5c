// Stand-in for J#'s java.lang.Double: a boxed double with Java's equality, hash code and text form.
namespace java.lang
{
    [global::System.Serializable]
    public sealed class Double : java.io.Serializable
    {
        private readonly double value;

        public Double(double value)
        {
            this.value = value;
        }

        public double doubleValue() => value;

        /// <summary>The IEEE 754 bits of the value, every NaN folded into the one canonical NaN as Java does.</summary>
        public static long doubleToLongBits(double value)
        {
            if (double.IsNaN(value))
                return 0x7ff8000000000000L;
            return global::System.BitConverter.DoubleToInt64Bits(value);
        }

        /// <summary>Java's Double.toString: "1.0", "0.001", "1.0E7", "1.5E-4", "NaN", "-Infinity".</summary>
        public static string toString(double d)
        {
            if (double.IsNaN(d))
                return "NaN";
            if (double.IsPositiveInfinity(d))
                return "Infinity";
            if (double.IsNegativeInfinity(d))
                return "-Infinity";
            if (d == 0)
                return global::System.BitConverter.DoubleToInt64Bits(d) < 0 ? "-0.0" : "0.0";
            string sign = d < 0 ? "-" : "";
            double abs = global::System.Math.Abs(d);

            // Shortest round-trip digits, read as 0.<digits> * 10^point.
            string r = abs.ToString("R", global::System.Globalization.CultureInfo.InvariantCulture);
            int exponent = 0;
            int e = r.IndexOf('E');
            if (e >= 0)
            {
                exponent = int.Parse(r.Substring(e + 1), global::System.Globalization.NumberStyles.AllowLeadingSign,
                    global::System.Globalization.CultureInfo.InvariantCulture);
                r = r.Substring(0, e);
            }
            int dot = r.IndexOf('.');
            string digits = dot < 0 ? r : r.Remove(dot, 1);
            int point = (dot < 0 ? r.Length : dot) + exponent;
            int lead = 0;
            while (lead < digits.Length - 1 && digits[lead] == '0')
            {
                lead++;
                point--;
            }
            digits = digits.Substring(lead).TrimEnd('0');
            if (digits.Length == 0)
                digits = "0";

            if (abs >= 1e-3 && abs < 1e7)
            {
                if (point <= 0)
                    return sign + "0." + new string('0', -point) + digits;
                if (point >= digits.Length)
                    return sign + digits + new string('0', point - digits.Length) + ".0";
                return sign + digits.Substring(0, point) + "." + digits.Substring(point);
            }
            string fraction = digits.Length > 1 ? digits.Substring(1) : "0";
            return sign + digits[0] + "." + fraction + "E" + (point - 1).ToString(global::System.Globalization.CultureInfo.InvariantCulture);
        }

        public override string ToString() => toString(value);

        public override bool Equals(object obj) => obj is Double other && doubleToLongBits(other.value) == doubleToLongBits(value);

        public override int GetHashCode()
        {
            long bits = doubleToLongBits(value);
            return unchecked((int)(bits ^ (long)((ulong)bits >> 32)));
        }
    }
}
