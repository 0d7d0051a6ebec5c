/*
 * Converts raw bytes to and from Base64 and UUEncode text, with string overloads that turn text
 * into bytes via StringImpl.getBytes, call the sbyte[] versions, and rebuild a string from the
 * result. Base64 encoding is delegated to System.Convert, while decoding walks the input through a
 * 128-entry lookup table. That table is built at class initialization from base64EncodeTable, so
 * base64EncodeTable must stay declared above base64DecodeTable, because static initializers run in
 * textual order.
 */
namespace velmeren.net;

using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;


public sealed partial class Codecs
{
    private const string CRLF = "\r\n";
    private static readonly int CRLF_LENGTH = CRLF.Length;
    private static readonly char[] hexadecimal = "0123456789ABCDEF".ToCharArray();
    private static readonly sbyte[] base64EncodeTable = StringImpl.getBytes("ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/");
    private static sbyte[] base64DecodeTable = makeDecodeTable();

    /// <summary>
    /// Maps each ASCII code to its 6-bit Base64 value and every other code to -1, e.g. 'a' (97)
    /// maps to 26 and '/' (47) maps to 63.
    /// </summary>
    private static sbyte[] makeDecodeTable()
    {
        sbyte[] table = new sbyte[128];
        System.Array.Fill(table, (sbyte)-1);
        for (int i = 0; i < 64; i++)
            table[base64EncodeTable[i]] = (sbyte)i;
        return table;
    }

    /// Encodes bytes using the Base64 algorithm, in lines of 76 characters ended by CRLF.
    public static sbyte[] base64Encode(sbyte[] bytes)
    {
        // The runtime allows reinterpreting sbyte[] as byte[] through object, so no copy of the
        // input is made here.
        return StringImpl.getBytes(System.Convert.ToBase64String((byte[])(object)bytes, System.Base64FormattingOptions.InsertLineBreaks));
    }

    /// Decodes Base64 encoded bytes, skipping line breaks and other characters outside the alphabet.
    public static sbyte[] base64Decode(sbyte[] bytes)
    {
        java.io.ByteArrayOutputStream output = new java.io.ByteArrayOutputStream();
        int n = 0, count = 0;
        foreach (sbyte b in bytes)
        {
            // Negative bytes are rejected before the table lookup, which keeps the index within
            // the table's 128 entries.
            if (b < 0 || b == '=' || base64DecodeTable[b] < 0)
                continue;
            // Each accepted character adds 6 bits, so four characters fill 24 bits that are split
            // into three output bytes.
            n = (n << 6) | base64DecodeTable[b];
            if (++count == 4)
            {
                output.write((n >> 16) & 0xff);
                output.write((n >> 8) & 0xff);
                output.write(n & 0xff);
                n = count = 0;
            }
        }
        // Leftover characters carry partial bits: two give 12 bits, of which the top 8 form one
        // byte (shift 4), three give 18 bits forming two bytes (shifts 10 and 2), and a lone
        // character produces nothing.
        if (count == 2)
            output.write((n >> 4) & 0xff);
        else if (count == 3)
        {
            output.write((n >> 10) & 0xff);
            output.write((n >> 2) & 0xff);
        }
        return output.toByteArray();
    }

    /// Encodes bytes using the UUEncode algorithm: lines of up to 45 bytes, each led by its length character.
    public static sbyte[] UUEncode(sbyte[] bytes)
    {
        java.io.ByteArrayOutputStream output = new java.io.ByteArrayOutputStream();
        for (int start = 0; start < bytes.Length; start += 45)
        {
            int length = System.Math.Min(45, bytes.Length - start);
            // The length character is 32 plus the byte count, e.g. a full 45-byte line starts with
            // 'M' (77).
            output.write(32 + length);
            for (int i = start; i < start + length; i += 3)
            {
                int n = (bytes[i] & 0xff) << 16;
                // A short final group is padded with zero bits but still emits four characters.
                if (i + 1 < start + length) n |= (bytes[i + 1] & 0xff) << 8;
                if (i + 2 < start + length) n |= bytes[i + 2] & 0xff;
                for (int shift = 18; shift >= 0; shift -= 6)
                {
                    int c = (n >> shift) & 63;
                    // A zero value is written as a backtick rather than a space.
                    output.write(c == 0 ? '`' : 32 + c);
                }
            }
            output.write(StringImpl.getBytes(CRLF), 0, CRLF_LENGTH);
        }
        // A backtick line encodes a length of zero and marks the end for UUDecode.
        output.write('`');
        output.write(StringImpl.getBytes(CRLF), 0, CRLF_LENGTH);
        return output.toByteArray();
    }

    /// Decodes UUEncoded bytes.
    public static sbyte[] UUDecode(sbyte[] bytes)
    {
        java.io.ByteArrayOutputStream output = new java.io.ByteArrayOutputStream();
        int i = 0;
        while (i < bytes.Length)
        {
            // The mask maps a backtick (96 - 32 = 64) to 0, which stops decoding.
            int length = (bytes[i] - 32) & 63;
            if (length == 0)
                break;
            int j = i + 1;
            for (int written = 0; written < length; j += 4)
            {
                int n = 0;
                for (int k = 0; k < 4; k++)
                    n = (n << 6) | (j + k < bytes.Length ? (bytes[j + k] - 32) & 63 : 0);
                // Stops at the line's declared length so that padding bytes are not emitted.
                for (int shift = 16; shift >= 0 && written < length; shift -= 8, written++)
                    output.write((n >> shift) & 0xff);
            }
            // Skips any trailing characters up to the newline, so the next line starts after it.
            while (j < bytes.Length && bytes[j] != '\n')
                j++;
            i = j + 1;
        }
        return output.toByteArray();
    }

    /// Encodes plain text using the Base64 algorithm.
    [JavaFlags(0x19)]
    public static string base64Encode(string @string)
    {
        return StringImpl.createString(base64Encode(StringImpl.getBytes(@string)));
    }

    /// Decodes Base64 encoded text into plain text.
    [JavaFlags(0x19)]
    public static string base64Decode(string @string)
    {
        return StringImpl.createString(base64Decode(StringImpl.getBytes(@string)));
    }

    /// Encodes plain text using the UUEncode algorithm.
    [JavaThrownExceptions("1;java/io/IOException;")]
    [JavaFlags(0x19)]
    public static string UUEncode(string @string)
    {
        sbyte[] bytes = UUEncode(StringImpl.getBytes(@string));
        return StringImpl.createString(bytes, 0, bytes.Length);
    }

    /// Decodes UUEncoded text into plain text.
    [JavaFlags(0x19)]
    public static string UUDecode(string @string)
    {
        return StringImpl.createString(UUDecode(StringImpl.getBytes(@string)));
    }
}
