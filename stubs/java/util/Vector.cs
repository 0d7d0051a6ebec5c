// Stand-in for J#'s java.util.Vector, over List<object>, synchronized like Java's.
using System.Collections.Generic;
using System.Text;

namespace java.util
{
    public class Vector
    {
        private readonly List<object> items;

        public Vector()
        {
            items = new List<object>();
        }

        public Vector(int initialCapacity)
        {
            if (initialCapacity < 0)
                throw new java.lang.IllegalArgumentException("Illegal Capacity: " + initialCapacity);
            items = new List<object>(initialCapacity);
        }

        public virtual int size()
        {
            lock (this)
                return items.Count;
        }

        public virtual void addElement(object obj)
        {
            lock (this)
                items.Add(obj);
        }

        public virtual object elementAt(int index)
        {
            lock (this)
            {
                check(index, items.Count);
                return items[index];
            }
        }

        public virtual void setElementAt(object obj, int index)
        {
            lock (this)
            {
                check(index, items.Count);
                items[index] = obj;
            }
        }

        public virtual void removeElementAt(int index)
        {
            lock (this)
            {
                check(index, items.Count);
                items.RemoveAt(index);
            }
        }

        public virtual void removeAllElements()
        {
            lock (this)
                items.Clear();
        }

        /// <summary>The elements as they are now; later changes to the vector do not show.</summary>
        public virtual Enumeration elements()
        {
            lock (this)
                return new ArrayEnumeration(items.ToArray());
        }

        public virtual void copyInto(object[] anArray)
        {
            lock (this)
            {
                if (anArray.Length < items.Count)
                    throw new java.lang.IndexOutOfBoundsException("Array index out of range: " + items.Count);
                items.CopyTo(anArray, 0);
            }
        }

        public override string ToString()
        {
            lock (this)
            {
                StringBuilder sb = new StringBuilder("[");
                for (int i = 0; i < items.Count; i++)
                {
                    if (i > 0)
                        sb.Append(", ");
                    sb.Append(items[i] == this ? "(this Collection)" : com.ms.vjsharp.lang.StringImpl.valueOf(items[i]));
                }
                return sb.Append(']').ToString();
            }
        }

        private static void check(int index, int limit)
        {
            // Out-of-range indexes throw IndexOutOfBoundsException in this stub, unlike Java's
            // Vector, which throws its subclass ArrayIndexOutOfBoundsException, so a catch for
            // that subclass will not see these errors.
            if (index < 0 || index >= limit)
                throw new java.lang.IndexOutOfBoundsException(index < 0 ? "Array index out of range: " + index : index + " >= " + (limit));
        }
    }
}
