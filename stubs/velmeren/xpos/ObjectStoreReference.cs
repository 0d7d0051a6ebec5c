// Stand-in for the object store library's velmeren.xpos.ObjectStoreReference: an open store, used like a Hashtable
// (keys String or java.lang.Long, values String, java.lang.Long or Blob) until close().
namespace velmeren.xpos
{
    public class ObjectStoreReference
    {
        private readonly StoreFile store;
        private readonly bool readOnly;
        private bool closed;

        internal ObjectStoreReference(StoreFile store, bool readOnly)
        {
            this.store = store;
            this.readOnly = readOnly;
        }

        /// <summary>The value of key, null if none.</summary>
        public object get(object key) => Store().Get(key);

        public void put(object key, object value) => Writable().Put(key, value);

        public void remove(object key) => Writable().Remove(key);

        public void clear() => Writable().Clear();

        /// <summary>The keys in the order they were first put; removing entries meanwhile does not disturb it.</summary>
        public velmeren.pos.ObjectStoreEnumeration keys() => new velmeren.pos.ObjectStoreEnumeration(Store().Keys());

        public void close()
        {
            closed = true;
        }

        private StoreFile Store()
        {
            if (closed)
                throw new java.lang.IllegalStateException("object store reference is closed");
            return store;
        }

        private StoreFile Writable()
        {
            if (readOnly)
                throw new java.io.IOException("object store was opened read-only");
            return Store();
        }
    }
}
