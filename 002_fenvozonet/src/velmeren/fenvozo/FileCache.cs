/*
 * Keeps file contents in memory, keyed by canonical path, within a byte budget, and evicts the
 * least recently used entries first. get looks the path up in the hashtable. On a miss, or when
 * the file's modification time or length no longer matches the stored item, it drops any stale
 * item and calls addItem. addItem reads the bytes with getFile, frees room with makeSpace, then
 * appends the item to the tail of the linked list and records it in the table. A hit moves the
 * item to the tail, so the head always holds the oldest-used item. The table, the list and
 * currentSize must change together, so the public methods are synchronized and the private helpers
 * run only from inside them.
 */
using System;
using com.ms.vjsharp.cor;
namespace velmeren.fenvozo{
	public sealed partial class FileCache	{
		/// <summary>
		/// Byte budget; currentSize may briefly exceed it only if makeSpace runs out of items to
		/// evict.
		/// </summary>
		private int maxSize;
		private int currentSize;
		private java.util.Hashtable ht;
		private velmeren.util.LinkedList ll;
		public FileCache(int size)
		{
			currentSize = 0;
			ht = new java.util.Hashtable();
			ll = new velmeren.util.LinkedList();
			maxSize = size;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		[JavaFlags(0x31)]
		public int size()
		{
			return currentSize;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		[JavaFlags(0x31)]
		public int capacity()
		{
			return maxSize;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		[JavaFlags(0x31)]
		public int available()
		{
			return maxSize - currentSize;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		[JavaFlags(0x31)]
		public void  resize(int size)
		{
			// The limit is lowered only after eviction, so makeSpace works against the old limit.
			// Example: max 100, new size 60 → makeSpace(40) evicts until at least 40 bytes are
			// free under 100, leaving currentSize at or below 60.
			if (size < maxSize)
			{
				makeSpace(maxSize - size);
			}
			maxSize = size;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		[JavaFlags(0x31)]
		public bool canCache(IOHandler handler)
		{
			// Checks only against total capacity, not free space, because get can evict other
			// items to make room.
			if (handler.length() > maxSize)
			{
				return false;
			}
			return true;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		[JavaFlags(0x31)]
		[JavaThrownExceptions("1;java/io/IOException;")]
		public void  remove(IOHandler handler)
		{
			string path = handler.getCanonicalPath();
			System.Object entry = ht.get(path);
			if (entry != null)
			{
				// The cached byte count is subtracted before unlinking, so the size stays equal to
				// the sum of the remaining items.
				currentSize -= ((FileCache.Item)entry).bytes.Length;
				ll.remove(entry);
				ht.remove(path);
			}
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		[JavaThrownExceptions("1;java/io/IOException;")]
		[JavaFlags(0x31)]
		public sbyte[] get(IOHandler handler)
		{
			string path = handler.getCanonicalPath();
			System.Object cached = ht.get(path);
			int length = (int)(handler.length());
			if (cached == null)
			{
				// A file bigger than the whole cache is never stored; the null return tells the
				// caller to read the file some other way.
				if (length > maxSize)
				{
					return null;
				}
				return addItem(path, handler);
			}
			FileCache.Item item = (FileCache.Item)cached;
			// A changed timestamp or length marks the entry stale; it is fully removed before
			// rereading so that currentSize is not counted twice.
			if (handler.lastModified() != item.lastModified || length != item.bytes.Length)
			{
				currentSize -= item.bytes.Length;
				ll.remove(item);
				ht.remove(path);
				if (length > maxSize)
				{
					return null;
				}
				return addItem(path, handler);
			}
			// Moving the item to the tail protects it from eviction, which takes items from the
			// head.
			ll.moveLast(item);
			item.lastAccessed = java.lang.System.currentTimeMillis();
			return item.bytes;
		}
		[JavaFlags(0x12)]
		[JavaThrownExceptions("1;java/io/IOException;")]
		private sbyte[] getFile(IOHandler handler)
		{
			java.io.BufferedInputStream input = new java.io.BufferedInputStream(handler.getInputStream());
			try
			{
				int remaining = (int)(handler.length());
				sbyte[] buffer;
				int read, offset;
				// The buffer is sized from the reported length; a negative length raises
				// NegativeArraySizeException explicitly.
				int bufferSize = remaining;
				if (bufferSize >= 0)
				{
				}
				else
				{
					throw new java.lang.NegativeArraySizeException();
				}
				buffer = new sbyte[bufferSize];
				// A zero-length file returns an empty array without reading.
				if (remaining > 0)
				{
					if (handler is FileIOHandler)
					{
						// For local files a single read call is relied on to fill the buffer; any
						// shortfall is caught by the check below.
						read = input.read(buffer);
						if (read > 0)
						{
							remaining -= read;
						}
					}
					else
					{
						offset = 0;
						do 
						{
							// Other sources are read in a loop until the expected byte count
							// arrives or the stream ends early (-1).
							read = input.read(buffer, offset, remaining);
							if (read == -1)
							{
								break;
							}
							offset += read;
							remaining -= read;
						}
						while (remaining > 0);
					}
					// A short read returns null instead of a partial buffer, so nothing truncated
					// gets cached.
					if (remaining != 0)
					{
						return null;
					}
				}
				return buffer;
			}
			finally
			{
				// The stream is closed on every path, including exceptions and the null return.
				input.close();
			}
		}
		[JavaThrownExceptions("1;java/io/IOException;")]
		[JavaFlags(0x12)]
		private sbyte[] addItem(string fname, IOHandler handler)
		{
			sbyte[] bytes = getFile(handler);
			if (bytes == null)
			{
				return null;
			}
			int length = (int)(handler.length());
			FileCache.Item item = new FileCache.Item(this);
			item.bytes = bytes;
			item.lastModified = handler.lastModified();
			item.fname = fname;
			item.lastAccessed = java.lang.System.currentTimeMillis();
			// Eviction happens before the new size is added, so the new item itself cannot be
			// evicted.
			makeSpace(length);
			currentSize += length;
			ll.addLast(item);
			// fname is stored both here and in the item, so makeSpace can remove the table entry
			// when it evicts from the list.
			ht.put(fname, item);
			return bytes;
		}
		[JavaFlags(0x12)]
		private void  makeSpace(int bytesNeeded)
		{
			int free = maxSize - currentSize;
			// Example: max 100, current 90, need 30 → free is 10, so head items are removed one at
			// a time until 100 - currentSize ≥ 30. The loop is bounded by the starting list size,
			// so it ends once the list is empty.
			if (bytesNeeded > free)
			{
				{
					FileCache.Item item;
					int count = ll.size();
					int i = 0;
					for (;i < count; i++)
					{
						if (maxSize - currentSize >= bytesNeeded)
						{
							return ;
						}
						item = (FileCache.Item)ll.remove(0);
						currentSize -= item.bytes.Length;
						ht.remove(item.fname);
					}
				}
			}
		}
		[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
		[JavaFlags(0x408004)]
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
		
		[InnerAttribute]
		[JavaFlags(0x30)]
		public sealed class Item
		{
			[JavaFlags(0)]
			public string fname;
			[JavaFlags(0)]
			public long lastAccessed;
			[JavaFlags(0)]
			public sbyte[] bytes;
			[JavaFlags(0)]
			public long lastModified;
			private FileCache outer;
			[JavaFlags(0)]
			public Item(FileCache owner)
			{
				outer = owner;
				com.ms.vjsharp.lang.ObjectImpl.getClass(owner);
			}
			[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[JavaFlags(0x408004)]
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
}
