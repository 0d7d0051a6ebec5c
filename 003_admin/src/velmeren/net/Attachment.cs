/*
 * Holds a named, described attachment whose content is stored already Base64-encoded.
 */
using com.ms.vjsharp.cor;
namespace velmeren.net
{
	
	/// <summary> A class that maintains an attachment's attributes.
	/// </summary>
	public class Attachment
	{
		public Attachment(string _name, sbyte[] _item, string _description)
		{
			name = _name;
			// item therefore holds the encoded bytes, not the raw content passed in; the encoding
			// happens once, at construction.
			item = Codecs.base64Encode(_item);
			description = _description;
		}
		
		public string name;
		public sbyte[] item;
		public string description;
		
		[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
		[JavaFlags(0x408004)]
		public virtual object MemberwiseClone()
		{
			return com.ms.vjsharp.lang.ObjectImpl.clone(this);
		}
		
		[JavaFlags(0x408001)]
		public override string ToString()
		{
			return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
		}
	}
}
