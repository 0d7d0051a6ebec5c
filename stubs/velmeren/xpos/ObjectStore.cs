// Stand-in for the object store library's velmeren.xpos.ObjectStore: creates and opens the persistent
// key/value stores (one file each, see StoreFile) that the POS realm, logger and session store use.
namespace velmeren.xpos
{
    public static class ObjectStore
    {
        public static bool exists(string path) => System.IO.File.Exists(path);

        /// <summary>Creates an empty store holding at most capacity entries (parent folders are made as needed);
        /// throws java.io.IOException if it exists. The other arguments (-1, -1, -1, expected key and value sizes,
        /// a flag) are not used by this stand-in.</summary>
        public static void create(string path, long capacity, int option1, int option2, int option3, int keySize, int valueSize, bool option4)
        {
            if (exists(path))
                throw new java.io.IOException("object store already exists: " + path);
            StoreFile.Create(path, capacity);
        }

        /// <summary>Opens a store made by create(); throws java.io.FileNotFoundException if there is none.
        /// References of one process share the entries; each change is written to the file at once.</summary>
        public static ObjectStoreReference open(string path, bool readOnly) => new ObjectStoreReference(StoreFile.Open(path), readOnly);
    }
}
