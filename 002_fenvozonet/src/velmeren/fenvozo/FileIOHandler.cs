/*
 * Adapts a local java.io.File to the IOHandler interface and passes each query straight to that
 * file. FileCache relies on getCanonicalPath as its cache key and on lastModified and length to
 * detect stale entries. Each getInputStream call opens a new stream that the caller must close.
 */
using System;
using com.ms.vjsharp.cor;
namespace velmeren.fenvozo{
	[JavaInterfaces("1;velmeren/fenvozo/IOHandler;")]
	public sealed class FileIOHandler:IOHandler	{
		[JavaFlags(4)]
		public java.io.File file;
		public FileIOHandler(string path)
		{
			file = new java.io.File(path);
		}
		public FileIOHandler(string base_dir, string path)
		{
			file = new java.io.File(base_dir, path);
		}
		/// <summary>
		/// Casts the parent handler to FileIOHandler, so this constructor only accepts a
		/// file-backed parent; any other handler type throws InvalidCastException.
		/// </summary>
		public FileIOHandler(IOHandler handler, string path)
		{
			file = new java.io.File(((FileIOHandler)handler).file, path);
		}
		[JavaFlags(0x11)]
		[JavaThrownExceptions("1;java/io/IOException;")]
		public java.io.InputStream getInputStream()
		{
			return new java.io.FileInputStream(file);
		}
		[JavaThrownExceptions("1;java/io/IOException;")]
		[JavaFlags(0x11)]
		public string getItem()
		{
			// Delegates to Utils.getItem on the wrapped file; the result depends on that helper.
			return Utils.getItem(file);
		}
		[JavaFlags(0x11)]
		public long lastModified()
		{
			return file.lastModified();
		}
		[JavaFlags(0x11)]
		public long length()
		{
			return file.length();
		}
		[JavaFlags(0x11)]
		public bool exists()
		{
			return file.exists();
		}
		[JavaFlags(0x11)]
		public string[] list()
		{
			// Returns the child names of a directory straight from java.io.File.
			return file.list();
		}
		[JavaFlags(0x11)]
		[JavaThrownExceptions("1;java/io/IOException;")]
		public string getCanonicalPath()
		{
			return file.getCanonicalPath();
		}
		[JavaFlags(0x11)]
		public bool isDirectory()
		{
			return file.isDirectory();
		}
		[JavaFlags(0x11)]
		public bool isFile()
		{
			return file.isFile();
		}
		[JavaFlags(0x11)]
		public bool isAbsolute()
		{
			return file.isAbsolute();
		}
		[JavaFlags(0x408004)]
		[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
		public System.Object MemberwiseClone()
		{
			com.ms.vjsharp.lang.ObjectImpl.clone(this);
			return base.MemberwiseClone();
		}
		[JavaFlags(0x408001)]
		public override System.String ToString()
		{
			return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
		}
	}
}
