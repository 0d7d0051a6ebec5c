// Stand-in for J#'s java.util.Hashtable, over Dictionary<object, object>, synchronized like Java's.
using System.Collections.Generic;
using System.Text;

namespace java.util
{
    public class Hashtable
    {
        private Dictionary<object, object> map;

        public Hashtable()
        {
            map = new Dictionary<object, object>();
        }

        public Hashtable(int initialCapacity)
        {
            if (initialCapacity < 0)
                throw new java.lang.IllegalArgumentException("Illegal Capacity: " + initialCapacity);
            map = new Dictionary<object, object>(initialCapacity);
        }

        public virtual object get(object key)
        {
            if (key == null)
                throw new java.lang.NullPointerException();
            lock (this)
                return map.TryGetValue(key, out object value) ? value : null;
        }

        /// <summary>Stores the pair and gives the value the key had before, or null.</summary>
        public virtual object put(object key, object value)
        {
            if (key == null || value == null)
                throw new java.lang.NullPointerException();
            lock (this)
            {
                map.TryGetValue(key, out object old);
                map[key] = value;
                return old;
            }
        }

        public virtual object remove(object key)
        {
            if (key == null)
                throw new java.lang.NullPointerException();
            lock (this)
                return map.Remove(key, out object old) ? old : null;
        }

        public virtual bool containsKey(object key)
        {
            if (key == null)
                throw new java.lang.NullPointerException();
            lock (this)
                return map.ContainsKey(key);
        }

        public virtual int size()
        {
            lock (this)
                return map.Count;
        }

        public virtual void clear()
        {
            lock (this)
                map.Clear();
        }

        /// <summary>System.Collections.Hashtable's names for get/put, remove, size() and the keys, used by two admin files.</summary>
        public object this[object key]
        {
            // A null key here throws NullPointerException, where System.Collections.Hashtable
            // throws ArgumentNullException. A null value, which that class stores, throws
            // NullPointerException too.
            get => get(key);
            set => put(key, value);
        }

        public void Remove(object key) => remove(key);

        public int Count => size();

        public System.Collections.ICollection Keys
        {
            get
            {
                // This is a copy taken now, unlike System.Collections.Hashtable.Keys, which stays
                // a live view of the table.
                lock (this)
                    return new List<object>(map.Keys);
            }
        }

        /// <summary>The keys as they are now; later changes to the table do not show.</summary>
        public virtual Enumeration keys()
        {
            lock (this)
            {
                object[] items = new object[map.Count];
                map.Keys.CopyTo(items, 0);
                return new ArrayEnumeration(items);
            }
        }

        /// <summary>The values as they are now; later changes to the table do not show.</summary>
        public virtual Enumeration elements()
        {
            lock (this)
            {
                object[] items = new object[map.Count];
                map.Values.CopyTo(items, 0);
                return new ArrayEnumeration(items);
            }
        }

        /// <summary>A shallow copy: a new table holding the same keys and values.</summary>
        public virtual object clone()
        {
            lock (this)
            {
                Hashtable copy = (Hashtable)base.MemberwiseClone();
                copy.map = new Dictionary<object, object>(map);
                return copy;
            }
        }

        public override string ToString()
        {
            lock (this)
            {
                StringBuilder sb = new StringBuilder("{");
                bool first = true;
                foreach (KeyValuePair<object, object> pair in map)
                {
                    if (!first)
                        sb.Append(", ");
                    first = false;
                    sb.Append(pair.Key == this ? "(this Map)" : com.ms.vjsharp.lang.StringImpl.valueOf(pair.Key));
                    sb.Append('=');
                    sb.Append(pair.Value == this ? "(this Map)" : com.ms.vjsharp.lang.StringImpl.valueOf(pair.Value));
                }
                return sb.Append('}').ToString();
            }
        }
    }
}
