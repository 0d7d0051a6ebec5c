// Stand-in for the object store's velmeren.pos.ObjectStoreEnumeration: the keys of a store, as they were when keys()
// was called (so the caller may remove entries while enumerating).
namespace velmeren.pos
{
    public class ObjectStoreEnumeration : java.util.Enumeration
    {
        private readonly object[] keys;
        private int index;

        internal ObjectStoreEnumeration(object[] keys)
        {
            this.keys = keys;
        }

        public bool hasMoreElements() => index < keys.Length;

        public object nextElement()
        {
            if (index >= keys.Length)
                throw new java.util.NoSuchElementException("ObjectStoreEnumeration");
            return keys[index++];
        }
    }
}
