// Helper for the java.io stand-ins (not a Java type): maps Java charset names (ISO8859_1, UTF8, Cp1252, ...) to .NET encodings.
using System;
using System.Collections.Concurrent;
using System.Text;
using System.Text.RegularExpressions;

namespace java.io
{
    internal static class Charsets
    {
        /// <summary>The default charset, used where Java code names none: ISO-8859-1 (J# used the Windows code page, Cp1252),
        /// the same as com.ms.vjsharp.lang.StringImpl uses for getBytes and new String(byte[]).</summary>
        internal static readonly Encoding Default = Encoding.Latin1;

        private static readonly ConcurrentDictionary<string, Encoding> cache = new ConcurrentDictionary<string, Encoding>(StringComparer.OrdinalIgnoreCase);

        static Charsets()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }

        /// <summary>The encoding for a Java charset name; NullPointerException for null, UnsupportedEncodingException if unknown.</summary>
        internal static Encoding forName(string name)
        {
            if (name == null)
                throw new java.lang.NullPointerException("charsetName");
            Encoding encoding = cache.GetOrAdd(name, Lookup);
            if (encoding == null)
            {
                cache.TryRemove(name, out _);
                throw new UnsupportedEncodingException(name);
            }
            return encoding;
        }

        private static Encoding Lookup(string name)
        {
            string n = name.Trim().ToLowerInvariant().Replace('_', '-');
            switch (n)
            {
                case "utf8":
                case "utf-8":
                    return new UTF8Encoding(false);
                case "iso8859-1":
                case "iso-8859-1":
                case "8859-1":
                case "iso-latin-1":
                case "latin1":
                case "l1":
                case "cp819":
                case "ibm819":
                case "iso-ir-100":
                    return Encoding.Latin1;
                case "ascii":
                case "us-ascii":
                case "ascii7":
                case "646":
                case "iso646-us":
                    return Encoding.ASCII;
                // Java's UTF-16, Unicode and UnicodeBig encoders write a byte order mark before
                // the text. The big-endian encoding returned here writes none, as Java does only
                // for UnicodeBigUnmarked and UTF-16BE.
                case "unicode":
                case "utf-16":
                case "utf16":
                case "unicodebig":
                case "unicodebigunmarked":
                case "utf-16be":
                case "x-utf-16be":
                    return new UnicodeEncoding(true, false);
                case "unicodelittle":
                case "unicodelittleunmarked":
                case "utf-16le":
                case "x-utf-16le":
                    return new UnicodeEncoding(false, false);
                case "utf-32":
                case "utf-32be":
                    return new UTF32Encoding(true, false);
                case "utf-32le":
                    return new UTF32Encoding(false, false);
                case "sjis":
                case "shift-jis":
                    n = "shift_jis";
                    break;
                case "iso2022jp":
                    n = "iso-2022-jp";
                    break;
                case "iso2022kr":
                    n = "iso-2022-kr";
                    break;
                case "euc-cn":
                    n = "gb2312";
                    break;
                case "tis620":
                    n = "tis-620";
                    break;
            }
            Match m = Regex.Match(n, "^(?:cp|ms|ibm|ibm-|windows-|x-windows-)(\\d+)$");
            if (m.Success)
                return ByCodePage(int.Parse(m.Groups[1].Value));
            m = Regex.Match(n, "^(?:iso-?)?8859-(\\d+)$");
            if (m.Success)
                n = "iso-8859-" + m.Groups[1].Value;
            return ByName(n) ?? ByName(name.Trim());
        }

        private static Encoding ByCodePage(int codePage)
        {
            try
            {
                return Encoding.GetEncoding(codePage);
            }
            catch (Exception e) when (e is ArgumentException || e is NotSupportedException)
            {
                return null;
            }
        }

        private static Encoding ByName(string name)
        {
            try
            {
                Encoding encoding = Encoding.GetEncoding(name);
                // .NET writes a byte order mark for some encodings through GetPreamble only; Java writes none for these.
                return encoding is UTF8Encoding ? new UTF8Encoding(false) : encoding;
            }
            catch (Exception e) when (e is ArgumentException || e is NotSupportedException)
            {
                return null;
            }
        }
    }
}
