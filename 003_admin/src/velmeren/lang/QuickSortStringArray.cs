/*
 * Sorts string arrays lexically, optionally ignoring case, by filling in the element access and
 * comparison hooks that the QuickSort base calls. Each entry method sets ignoreCase before handing
 * the array to base.sort, and compare reads that flag on every comparison.
 */
using com.ms.vjsharp.cor;
namespace velmeren.lang
{
	
	/// <summary> QuickSortStringArray class sorts arrays of strings lexically.
	/// </summary>
	public sealed class QuickSortStringArray:QuickSort
	{
		[JavaFlags(0x11)]
		public string[] sort(string[] array)
		{
			ignoreCase = false;
			return (string[]) base.sort(array);
		}
		
		[JavaFlags(0x11)]
		public string[] sortIgnoreCase(string[] array)
		{
			ignoreCase = true;
			return (string[]) base.sort(array);
		}
		
		[JavaFlags(0x11)]
		public sealed override int compare(object object1, object object2)
		{
			// Both strings are lowercased before comparing: case-sensitively "Banana" sorts before
			// "apple", since 'B' (66) is below 'a' (97), but here it sorts after it.
			if (ignoreCase)
				return com.ms.vjsharp.lang.StringImpl.compareTo(com.ms.vjsharp.lang.StringImpl.toLowerCase((System.String) object1), com.ms.vjsharp.lang.StringImpl.toLowerCase((System.String) object2));
			else
				return com.ms.vjsharp.lang.StringImpl.compareTo((System.String) object1, (System.String) object2);
		}
		
		[JavaFlags(0x11)]
		public sealed override int count(object objects)
		{
			return ((string[]) objects).Length;
		}
		
		[JavaFlags(0x11)]
		public sealed override object extract(object objects, int index)
		{
			return ((string[]) objects)[index];
		}
		
		[JavaFlags(0x11)]
		public sealed override void  replace(object objects, int index, object @object)
		{
			((string[]) objects)[index] = (string) @object;
		}
		
		/// <summary>
		/// Set anew by each sort and sortIgnoreCase call before any comparison runs.
		/// </summary>
		[JavaFlags(0x0)]
		public bool ignoreCase;
		[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
		[JavaFlags(0x408004)]
		public new object MemberwiseClone()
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
