using System;
namespace velmeren.util
{
	/// <summary> A doubly linked list whose items are additionally indexed
	/// in a hashtable for fast lookup.
	/// </summary>
	/// <deprecated> now doesn't offer any advantage over Vector
	/// </deprecated>
    public partial class LinkedList : ICloneable, java.io.Serializable
	{
        public class LinkedListEnumeration : java.util.Enumeration
		{
			virtual public Entry header{get;set;} 
			virtual public Entry entry{get;set;} 
			private LinkedList enclosingInstance;
			public LinkedListEnumeration(LinkedList enclosingInstance, Entry header)
			{
				this.enclosingInstance = enclosingInstance;
				this.header = header;
				// For an empty list header.ll_next is the header itself, so hasMoreElements is
				// false from the start.
				this.entry = header.ll_next;
			}
			public virtual bool hasMoreElements()
			{
				return entry != header;
			}
			public virtual System.Object nextElement()
			{
				// Reaching the sentinel header means every real entry has been returned.
				if (entry == header)
				{
					throw new java.util.NoSuchElementException("ArrayListEnumerator");
				}
				System.Object result = entry.item;
				entry = entry.ll_next;
				return result;
			}
		}

		/// <summary>
		/// One Entry object sits in both structures at once. ll_next and ll_previous link it into
		/// the circular list, and hash and hm_next chain it into a bucket of hm_table. Unlinking
		/// from both therefore works on the same reference.
		/// </summary>
		public class Entry
		{
			private LinkedList enclosingInstance;

			virtual public object item{get;set;} 
			virtual public Entry ll_next {get;set;}
			virtual public Entry ll_previous {get;set;}
			/// <summary>
			/// Cached by hm_put so that hm_rehash can re-bucket entries without hashing the items
			/// again.
			/// </summary>
			internal int hash;
			internal Entry hm_next;
			public Entry(LinkedList enclosingInstance, System.Object item, Entry ll_next, Entry ll_previous)
			{
				this.enclosingInstance = enclosingInstance;
				this.item = item;
				this.ll_next = ll_next;
				this.ll_previous = ll_previous;
			}
		}

		private const int INITIAL_CAPACITY = 11;
		private const float LOAD_FACTOR = 0.75f;
		/// <summary>
		/// Clears the sign bit so that (hash &amp; MASK) % length is never negative. For example,
		/// -5 &amp; MASK is 2147483643.
		/// </summary>
		private const int MASK = 0x7FFFFFFF;
		private int count;
		private Entry ll_header;
		private Entry[] hm_table;
		private int threshold;

		/// <summary> Create a LinkedList. </summary>
        public LinkedList()
		{
			count = 0;
			// The header is a sentinel with a null item and is never put into hm_table. Pointing
			// it at itself makes the empty list circular, so inserts and unlinks need no null
			// checks.
			ll_header = new Entry(this, null, null, null);
			ll_header.ll_next = ll_header.ll_previous = ll_header;
			this.hm_table = new Entry[INITIAL_CAPACITY];
			// Matches floor(INITIAL_CAPACITY * LOAD_FACTOR): 11 * 0.75 = 8.25, which gives 8.
			threshold = 8;
		}
		
		/// <summary> Returns the first Object in this LinkedList.
		/// 
		/// </summary>
		/// <returns> the first Object
		/// </returns>
		/// <exception cref=""> java.util.NoSuchElementException
		/// </exception>
		public virtual System.Object getFirst()
		{
			if (count == 0)
				throw new java.util.NoSuchElementException("LinkedList is empty.");
			return ll_header.ll_next.item;
		}
		
		/// <summary> Returns the last Object in this LinkedList.
		/// 
		/// </summary>
		/// <returns> the last Object
		/// </returns>
		/// <exception cref=""> java.util.NoSuchElementException
		/// </exception>
		public virtual System.Object getLast()
		{
			if (count == 0)
				throw new java.util.NoSuchElementException("LinkedList is empty.");
			return ll_header.ll_previous.item;
		}
		
		/// <summary>Rehashes the table when threshold is exceeded. </summary>
		/// <seealso cref="Hashtable.rehash"/>
		private void  hm_rehash()
		{
			int oldCapacity = hm_table.Length;
			Entry[] oldMap = hm_table;
			// Capacity stays odd: 11, then 23, then 47. The threshold follows, so 23 * 0.75 =
			// 17.25 gives 17.
			int newCapacity = oldCapacity * 2 + 1;
			Entry[] newMap = new Entry[newCapacity];
			threshold = (int) System.Math.Floor((float) (newCapacity * LOAD_FACTOR));
			hm_table = newMap;
			// Each entry is pushed onto the head of its new chain. Order within a bucket may
			// change, which is harmless because lookups scan the whole chain.
			for (int i = oldCapacity - 1; i >= 0; i += - 1)
			{
				Entry old = oldMap[i];
				while (old != null)
				{
					Entry current = old;
					old = old.hm_next;
					
					int index = ((current.hash & MASK) % newCapacity);
					current.hm_next = newMap[index];
					newMap[index] = current;
				}
			}
		}
		
		/// <summary>Looks for a given item </summary>
		private System.Object hm_get(System.Object item)
		{
			int hash;
			// Strings are hashed with StringImpl.hashCode instead of GetHashCode. hm_get, hm_put,
			// hm_remove and contains must all use the same rule, or lookups land in the wrong
			// bucket.
			if (item is System.String)
				hash = com.ms.vjsharp.lang.StringImpl.hashCode((System.String) item);
			else
				hash = item.GetHashCode();
			
			int index = ((hash & MASK) % hm_table.Length);
			
			for (Entry e = hm_table[index]; e != null; e = e.hm_next)
			{
				// Comparing the cached hash first avoids calling Equals on most non-matching
				// entries. The match is returned as the Entry, typed as Object.
				if ((e.hash == hash) && item.Equals(e.item))
				{
					return e;
				}
			}
			return null;
		}
		
		/// <summary>Adds a new item to the Hashtable. </summary>
		private void  hm_put(System.Object item, Entry entry)
		{
			int hash;
			int index;
			if (item is System.String)
				hash = com.ms.vjsharp.lang.StringImpl.hashCode((System.String) item);
			else
				hash = item.GetHashCode();
			
			index = ((hash & MASK) % hm_table.Length);
			
			// This only stops the same Entry from being registered twice. Equal items held in
			// different entries are all kept, so duplicates are allowed.
			for (Entry e = hm_table[index]; e != null; e = e.hm_next)
			{
				if (e == entry)
				{
					return ;
				}
			}

			// addBefore calls this before it increments count, so the table grows once count
			// reaches threshold. The ninth add (count 8) grows the table to 23. The index must be
			// recomputed because the modulus changed.
			if (count >= threshold)
			{
				// Rehash the table if the threshold is exceeded
				hm_rehash();
				index = ((hash & MASK) % hm_table.Length);
			}
			
			// register it
			entry.hash = hash;
			entry.hm_next = hm_table[index];
			hm_table[index] = entry;
		}
		
		/// <summary>Removes an item from the Hashtable. </summary>
		private void  hm_remove(Entry entry)
		{
			int hash;
			// The hash is recomputed from the current item, not taken from entry.hash. The entry
			// must therefore still hold the item it was registered under.
			System.Object test = entry.item;
			if (test is System.String)
				hash = com.ms.vjsharp.lang.StringImpl.hashCode((System.String) test);
			else
				hash = test.GetHashCode();
			
			int index = ((hash & MASK) % hm_table.Length);
			Entry prev = null;
			
			for (Entry e = hm_table[index]; e != null; e = e.hm_next)
			{
				if (e == entry)
				{
					if (prev != null)
						prev.hm_next = e.hm_next;
					else
						hm_table[index] = e.hm_next;
				}
				prev = e;
			}
		}
		
		/// <summary>Removes the specified Entry. Throws
		/// NoSuchElementException if the LinkedList is empty.
		/// 
		/// </summary>
		/// <param name="entry">the Entry to remove
		/// </param>
		/// <exception cref=""> java.util.NoSuchElementException
		/// </exception>
		private void  remove(Entry entry)
		{
			// Only removeFirst or removeLast on an empty list reach the header here.
			if (entry == ll_header)
				throw new java.util.NoSuchElementException("LinkedList is empty.");
			
			entry.ll_previous.ll_next = entry.ll_next;
			entry.ll_next.ll_previous = entry.ll_previous;
			hm_remove(entry);
			// The hash helpers never touch count; it is kept only here and in addBefore.
			count--;
		}
		
		/// <summary> Removes the first Object in this LinkedList.
		/// 
		/// </summary>
		/// <returns> the first Object
		/// </returns>
		/// <exception cref=""> NoSuchElementException
		/// </exception>
		public virtual System.Object removeFirst()
		{
			// The item is read before the unlink. On an empty list this reads the header's null
			// item, and then remove throws.
			System.Object first = ll_header.ll_next.item;
			remove(ll_header.ll_next);
			return first;
		}
		
		/// <summary> Removes the last Object in this LinkedList.
		/// 
		/// </summary>
		/// <returns> the last Object
		/// </returns>
		/// <exception cref=""> NoSuchElementException
		/// </exception>
		public virtual System.Object removeLast()
		{
			System.Object last = ll_header.ll_previous.item;
			remove(ll_header.ll_previous);
			return last;
		}

		/// <summary> Adds an Object before the specified Entry.
		/// 
		/// </summary>
		/// <param name="item">the Object
		/// </param>
		/// <param name="entry">the Entry
		/// </param>
		/// <returns> the Entry containing the new object
		/// </returns>
		private Entry addBefore(System.Object item, Entry entry)
		{
			check(item);
			// The constructor captures entry.ll_previous before the next two lines overwrite the
			// neighbours' links.
			Entry newEntry = new Entry(this, item, entry, entry.ll_previous);
			newEntry.ll_previous.ll_next = newEntry;
			newEntry.ll_next.ll_previous = newEntry;
			// This runs before count++, so the rehash check sees the size without the new item.
			hm_put(item, newEntry);
			count++;
			return newEntry;
		}
		
		/// <summary> Adds an Object to the front of this LinkedList.
		/// 
		/// </summary>
		/// <param name="item">the Object
		/// </param>
		/// <seealso cref="addFirst(Object)"/>
		public virtual void  addFirst(System.Object item)
		{
			addBefore(item, ll_header.ll_next);
		}
		
		/// <summary> Adds an Object to the end of this LinkedList.
		/// 
		/// </summary>
		/// <param name="item">the Object
		/// </param>
		/// <seealso cref="addLast(Object)"/>
		public virtual void  addLast(System.Object item)
		{
			addBefore(item, ll_header);
		}
		
		/// <summary> Checks if the given Object is in this LinkedList.
		/// 
		/// </summary>
		/// <param name="item">the Object to look for
		/// </param>
		/// <returns> true if found, false if not
		/// </returns>
		public virtual bool contains(System.Object item)
		{
			// Null is rejected because hashing needs a non-null item.
			check(item);
			int hash;
			if (item is System.String)
				hash = com.ms.vjsharp.lang.StringImpl.hashCode((System.String) item);
			else
				hash = item.GetHashCode();
			
			int index = ((hash & MASK) % hm_table.Length);
			
			for (Entry e = hm_table[index]; e != null; e = e.hm_next)
			{
				if ((e.hash == hash) && item.Equals(e.item))
				{
					return true;
				}
			}
			return false;
		}
		
		/// <summary> Returns the size of this LinkedList.
		/// 
		/// </summary>
		/// <returns> the size
		/// </returns>
		public virtual int size()
		{
			return count;
		}
		
		/// <summary> Returns whether this LinkedList is empty.
		/// 
		/// </summary>
		/// <returns> true if this LinkedList is empty, false
		/// otherwise
		/// 
		/// </returns>
		public virtual bool isEmpty()
		{
			return count == 0;
		}
		
		/// <summary> Adds an Object to the end of this LinkedList.
		/// 
		/// </summary>
		/// <param name="item">the element
		/// </param>
		/// <seealso cref="Collection.add(Object)"/>
		public virtual void add(System.Object item)
		{
			addBefore(item, ll_header);
		}
		
		/// <summary> Removes an occurrence of the specified Object.
		/// 
		/// </summary>
		/// <param name="item">the Object to remove from the Collection
		/// </param>
		/// <returns> true if this Collection was changed
		/// </returns>
		/// <seealso cref="Collection.remove(Object)"/>
		public virtual bool remove(System.Object item)
		{
			check(item);
			System.Object e = hm_get(item);
			if (e == null)
                return false;

            remove((Entry)e);
			return true;
		}
		
		/// <summary> Removes all objects from this LinkedList.
		/// 
		/// </summary>
		public virtual void  clear()
		{
			ll_header.ll_next = ll_header.ll_previous = ll_header;
			count = 0;
			for (int i = hm_table.Length - 1; i >= 0; i += - 1)
				hm_table[i] = null;
		}
		
		/// <summary> Retrieves the entry at the given location, <code>index</code>.
		/// @throws IndexOutOfBoundsException if <code>index</code> is
		/// <0 or >= the LinkedList's size.
		/// 
		/// </summary>
		/// <param name="">index the index of the entry to get
		/// </param>
		/// <returns>
		/// </returns>
		/// <seealso cref="List.get(int)"/>
		public virtual System.Object get(int index)
		{
			return _get(index).item;
		}
		
		/// <summary> Returns the Entry inside this LinkedList at the given index
		/// <code>index</code>.
		/// 
		/// </summary>
		/// <param name="index">the index
		/// </param>
		/// <returns> the Entry at index <code>index</code>
		/// </returns>
		/// <exception cref=""> java.lang.IndexOutOfBoundsException
		/// </exception>
		private Entry _get(int index)
		{
			if (index < 0 || index >= count)
				throw new java.lang.IndexOutOfBoundsException("index: " + index + ", size: " + count);
			
			Entry e = ll_header;
			// The walk starts from the nearer end. With count 10 and index 7, it takes 3 steps
			// back from the header instead of 8 forward.
			if (index < count / 2)
			{
				for (int i = 0; i <= index; i++)
					e = e.ll_next;
			}
			else
			{
				for (int i = count; i > index; i += - 1)
					e = e.ll_previous;
			}
			return e;
		}

		/// <summary> Replaces the Object at the specified index with the given Object.
		/// @throws IndexOutOfBoundsException if <code>index</code> is
		/// <0 or >= the LinkedList's size.
		/// 
		/// </summary>
		/// <param name="index">the index
		/// </param>
		/// <param name="item">the Object
		/// </param>
		/// <returns> the previous Object stored, null if none
		/// </returns>
		/// <seealso cref="List.set(int, Object)"/>
		public virtual System.Object set(int index, System.Object item)
		{
			check(item);
			Entry e = _get(index);
			// The entry is removed from the table while it still holds the old item, because
			// hm_remove hashes the current item.
			hm_remove(e);
			System.Object result = e.item;
			e.item = item;
			hm_put(item, e);
			return result;
		}
		
		/// <summary> Adds an Object to the LinkedList at the specified index.
		/// @throws IndexOutOfBoundsException if <code>index</code> is
		/// <0 or > the LinkedList's size.
		/// 
		/// </summary>
		/// <param name="index">the index
		/// </param>
		/// <param name="item">the Object
		/// </param>
		/// <seealso cref="add(Object)"/>
		public virtual void  add(int index, System.Object item)
		{
			// index == count appends before the header. Any other index goes through _get, which
			// throws when the index is out of range.
			addBefore(item, (index == count)?ll_header:_get(index));
		}
		
		/// <summary> Removes an Object from the LinkedList at the specified index.
		/// @throws IndexOutOfBoundsException if <code>index</code> is
		/// <0 or >= the LinkedList's size.
		/// 
		/// </summary>
		/// <param name="index">the index
		/// </param>
		/// <returns> the removed Object
		/// </returns>
		/// <seealso cref="remove(Object)"/>
		public virtual System.Object remove(int index)
		{
			Entry e = _get(index);
			remove(e);
			// remove only unlinks, so e.item is still readable here.
			return e.item;
		}
		
		/// <summary> Find the index of the given Object within this LinkedList.
		/// 
		/// </summary>
		/// <param name="item">the Object
		/// </param>
		/// <returns> the index of the Object if found, or -1 if not
		/// </returns>
		/// <seealso cref="indexOf(Object)"/>
		public virtual int indexOf(System.Object item)
		{
			check(item);
			int index = 0;
			if (item == null)
			{
				for (Entry e = ll_header.ll_next; e != ll_header; e = e.ll_next)
				{
					if (e.item == null)
						return index;
					index++;
				}
			}
			else
			{
				for (Entry e = ll_header.ll_next; e != ll_header; e = e.ll_next)
				{
                    if (item.Equals(e.item))
                        return index;
					index++;
				}
			}
			return - 1;
		}
	
		/// <summary> Find the last index of the given Object within this LinkedList.
		/// 
		/// </summary>
		/// <param name="item">the Object
		/// </param>
		/// <returns> the last index of the Object if found, or -1
		/// if not
		/// </returns>
		/// <seealso cref="lastIndexOf(Object)"/>
		public virtual int lastIndexOf(System.Object item)
		{
			check(item);
			// index starts at count and is decremented before each test, so the last entry reports
			// count - 1.
			int index = count;
			if (item == null)
			{
				for (Entry e = ll_header.ll_previous; e != ll_header; e = e.ll_previous)
				{
					index -= 1;
					if (e.item == null)
						return index;
				}
			}
			else
			{
                for (Entry e = ll_header.ll_previous; e != ll_header; e = e.ll_previous)
				{
                    index -= 1;
                    if (item.Equals(e.item))
						return index;
				}
			}
			return - 1;
		}
		
		/// <summary> Returns a LinkedList whose contents are a shallow copy of
		/// this object.
		/// 
		/// </summary>
		/// <returns> a LinkedList.
		/// </returns>
		public virtual System.Object MemberwiseClone()
		{
			// Re-adding the items builds fresh entries and a fresh table. The items themselves are
			// shared with this list.
			LinkedList ll = new LinkedList();
			for (Entry e = ll_header.ll_next; e != ll_header; e = e.ll_next)
			{
				ll.add(e.item);
			}
			return ll;
		}

		object ICloneable.Clone()
		{
			return MemberwiseClone();
		}
		
		/// <summary> Returns an array which contains the elements of this LinkedList.
		/// 
		/// </summary>
		/// <returns> an array of Objects
		/// </returns>
		/// <seealso cref="Collection.toArray()"/>
		public virtual System.Object[] toArray()
		{
			System.Object[] array = new System.Object[count];
			int index = 0;
			for (Entry e = ll_header.ll_next; e != ll_header; e = e.ll_next)
                array[index++] = e.item;
			return array;
		}

		/// <summary> Returns this LinkedList's elements as an array.
		/// If the passed-in array is large enough, it will be filled
		/// with this LinkedList's elements, with the following element
		/// containing null. Otherwise, a new array will be
		/// allocated of the same type, and will be fully filled.
		/// 
		/// </summary>
		/// <param name="objects">the array
		/// </param>
		/// <returns> the resulting array
		/// </returns>
		/// <seealso cref="Collection.toArray(java.lang.Object[])"/>
		public virtual System.Object[] toArray(System.Object[] objects)
		{
			int len;
			if (objects == null)
			{
				objects = new System.Object[count];
				len = count;
			}
			else
			{
				len = objects.Length;
				if (len < count)
				{
					objects = new System.Object[count];
					len = count;
				}
			}
			int i = 0;
			for (Entry e = ll_header.ll_next; e != ll_header; e = e.ll_next)
				objects[i++] = e.item;
			// Zero off the rest of the array
			for (; i < len; i++)
				objects[i] = null;
			
			return objects;
		}
		
		/// <summary> Moves the given Object in this list to the first position.
		/// 
		/// </summary>
		/// <throws>  NullPointerException if <CODE>item</CODE> is null.</throws>
		/// <param name="item">the Object to move</param>
		/// <returns> <CODE>true</CODE> if the item was moved.</returns>
		public virtual bool moveFirst(System.Object item)
		{
			check(item);
			System.Object test = hm_get(item);
            if (test == null)
                return false;
			Entry e = (Entry) test;
			// hm_get never returns the header, because the header is never put into hm_table.
			if (e == ll_header)
                return false;
			// remove
            e.ll_previous.ll_next = e.ll_next;
            e.ll_next.ll_previous = e.ll_previous;
			// add before first.
			e.ll_next = ll_header.ll_next;
            // After the unlink this is always ll_header, so e lands between the header and the old
            // first entry.
            e.ll_previous = ll_header.ll_next.ll_previous;
			// modify surrounding links.
            e.ll_previous.ll_next = e;
            e.ll_next.ll_previous = e;
			// The table and count are unchanged because the same entry keeps the same item. The
			// method returns true even when the item was already first.
			return true;
		}
		
		/// <summary> Moves the given Object in this list to the last position.
		/// 
		/// </summary>
		/// <throws>  NullPointerException if <CODE>item</CODE> is null.</throws>
		/// <param name="item">the Object to move</param>
		/// <returns> <CODE>true</CODE> if the item was moved.</returns>
		public virtual bool moveLast(System.Object item)
		{
			check(item);
			System.Object test = hm_get(item);
            if (test == null)
                return false;
            Entry e = (Entry) test;
			if (e == ll_header)
                return false;
			// remove
            e.ll_previous.ll_next = e.ll_next;
            e.ll_next.ll_previous = e.ll_previous;
			// add before last.
			e.ll_next = ll_header;
            e.ll_previous = ll_header.ll_previous;
			// modify surrounding links.
            e.ll_previous.ll_next = e;
            e.ll_next.ll_previous = e;
			return true;
		}

		/// <summary> Returns an <code>Enumeration</code> of the Objects in this LinkedList
		/// using the LinkedListEnumeration class.
		/// 
		/// </summary>
		/// <returns> the Enumeration
		/// </returns>
		public virtual java.util.Enumeration elements()
		{
			return new LinkedListEnumeration(this, ll_header);
		}
		
		/// <summary> Check that the proposed object adheres to the collection.</summary>
		/// <throws>  NullPointerException if parameter is null.</throws>
		private void  check(System.Object item)
		{
			if (item == null)
                throw new java.lang.NullPointerException("Item cannot be null.");
        }
    }
}
