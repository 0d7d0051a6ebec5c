namespace velmeren.net;

using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;


public sealed partial class Codecs
{
    private const string CRLF = "\r\n";
    private static readonly int CRLF_LENGTH;
    private static readonly char[] hexadecimal;
    private static readonly sbyte[] base64EncodeTable;
    private static sbyte[] base64DecodeTable;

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
