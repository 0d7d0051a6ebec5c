using System;
using com.ms.vjsharp.cor;
namespace velmeren.fenvozo{
	/// <summary>
	/// An item of the server's file space: a plain file (FileIOHandler) or an entry of an archive (ArchiveIOHandler).
	/// </summary>
	public interface IOHandler	{
		[JavaThrownExceptions("1;java/io/IOException;")]
		java.io.InputStream getInputStream();
		[JavaThrownExceptions("1;java/io/IOException;")]
		string getItem();
		long lastModified();
		long length();
		bool exists();
		string[] list();
		/// <summary>
		/// Only getInputStream, getItem and getCanonicalPath can throw java.io.IOException; the
		/// other members declare no checked exception.
		/// </summary>
		[JavaThrownExceptions("1;java/io/IOException;")]
		string getCanonicalPath();
		bool isDirectory();
		bool isFile();
		bool isAbsolute();
	}
}
