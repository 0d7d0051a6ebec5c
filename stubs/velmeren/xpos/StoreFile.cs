// Stand-in for the object store's file: the entries of one store, shared by every ObjectStoreReference of the process
// open on that path, and kept in a journal file that survives restarts.
// File format (this stand-in's own): "VPOS" and the capacity given to ObjectStore.create, then one record per change:
// put (key, value), remove (key) or clear. Opening replays the records.
// Keys are String or java.lang.Long; values String, java.lang.Long or Blob.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace velmeren.xpos
{
    internal sealed class StoreFile
    {
        private const int Magic = 0x534F5056; // "VPOS"
        private const byte OpPut = 1, OpRemove = 2, OpClear = 3;
        private const byte TagString = 1, TagLong = 2, TagBlob = 3;

        private static readonly Dictionary<string, StoreFile> Stores = new Dictionary<string, StoreFile>();

        private readonly string path;
        private readonly OrderedDictionary<object, object> entries = new OrderedDictionary<object, object>();
        private long capacity;

        private StoreFile(string path)
        {
            this.path = path;
        }

        internal static void Create(string path, long capacity)
        {
            string full = Path.GetFullPath(path);
            try
            {
                string directory = Path.GetDirectoryName(full);
                if (!string.IsNullOrEmpty(directory))
                    Directory.CreateDirectory(directory);
                using FileStream file = new FileStream(full, FileMode.CreateNew, FileAccess.Write);
                using BinaryWriter w = new BinaryWriter(file);
                w.Write(Magic);
                w.Write(capacity);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                throw new java.io.IOException("cannot create object store " + full + ": " + e.Message);
            }
        }

        /// <summary>The store of that path, read from its file the first time the process opens it.</summary>
        internal static StoreFile Open(string path)
        {
            string full = Path.GetFullPath(path);
            lock (Stores)
            {
                if (!Stores.TryGetValue(full, out StoreFile store))
                {
                    if (!File.Exists(full))
                        throw new java.io.FileNotFoundException(full + " (no such object store)");
                    store = new StoreFile(full);
                    store.Load();
                    Stores[full] = store;
                }
                return store;
            }
        }

        private void Load()
        {
            try
            {
                using FileStream file = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                using BinaryReader r = new BinaryReader(file, Encoding.UTF8);
                if (r.ReadInt32() != Magic)
                    throw new java.io.IOException("not an object store: " + path);
                capacity = r.ReadInt64();
                while (file.Position < file.Length)
                {
                    byte op = r.ReadByte();
                    if (op == OpPut)
                    {
                        object key = ReadItem(r);
                        entries[key] = ReadItem(r);
                    }
                    else if (op == OpRemove)
                        entries.Remove(ReadItem(r));
                    else
                        entries.Clear();
                }
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                throw new java.io.IOException("cannot open object store " + path + ": " + e.Message);
            }
        }

        private static object ReadItem(BinaryReader r)
        {
            switch (r.ReadByte())
            {
                case TagString:
                    return r.ReadString();
                case TagLong:
                    return r.ReadInt64();
                case TagBlob:
                    return r.ReadBytes(r.ReadInt32());
                default:
                    throw new InvalidDataException("bad item tag");
            }
        }

        private static void WriteItem(BinaryWriter w, object item)
        {
            switch (item)
            {
                case string s:
                    w.Write(TagString);
                    w.Write(s);
                    break;
                case long l:
                    w.Write(TagLong);
                    w.Write(l);
                    break;
                case byte[] bytes:
                    w.Write(TagBlob);
                    w.Write(bytes.Length);
                    w.Write(bytes);
                    break;
            }
        }

        /// <summary>A key as kept here: String, or the long of a java.lang.Long.</summary>
        internal static object Key(object key) => key switch
        {
            null => throw new java.lang.NullPointerException("key"),
            string s => s,
            java.lang.Long l => l.longValue(),
            _ => throw new java.lang.IllegalArgumentException("object store keys are String or Long, not " + key.GetType().FullName),
        };

        private static object Stored(object value) => value switch
        {
            null => throw new java.lang.NullPointerException("value"),
            string s => s,
            java.lang.Long l => l.longValue(),
            velmeren.pos.Blob b => (byte[])b.getValue().Clone(),
            _ => throw new java.lang.IllegalArgumentException("object store values are String, Long or Blob, not " + value.GetType().FullName),
        };

        /// <summary>A key or value as the callers see it.</summary>
        private static object Visible(object item) => item switch
        {
            long l => new java.lang.Long(l),
            byte[] bytes => new velmeren.pos.Blob(bytes),
            _ => item,
        };

        internal object Get(object key)
        {
            object k = Key(key);
            lock (this)
                return entries.TryGetValue(k, out object value) ? Visible(value) : null;
        }

        internal void Put(object key, object value)
        {
            object k = Key(key);
            object v = Stored(value);
            lock (this)
            {
                if (!entries.ContainsKey(k) && entries.Count >= capacity)
                    throw new java.io.IOException("object store " + path + " is full (capacity " + capacity + ")");
                Append(OpPut, k, v);
                entries[k] = v;
            }
        }

        internal void Remove(object key)
        {
            object k = Key(key);
            lock (this)
            {
                if (entries.ContainsKey(k))
                {
                    Append(OpRemove, k, null);
                    entries.Remove(k);
                }
            }
        }

        internal void Clear()
        {
            lock (this)
            {
                Append(OpClear, null, null);
                entries.Clear();
            }
        }

        internal object[] Keys()
        {
            lock (this)
            {
                object[] keys = new object[entries.Count];
                int i = 0;
                foreach (object key in entries.Keys)
                    keys[i++] = Visible(key);
                return keys;
            }
        }

        /// <summary>Adds a record for the change to the end of the file.</summary>
        private void Append(byte op, object key, object value)
        {
            MemoryStream record = new MemoryStream();
            using (BinaryWriter w = new BinaryWriter(record, Encoding.UTF8, true))
            {
                w.Write(op);
                WriteItem(w, key);
                WriteItem(w, value);
            }
            try
            {
                File.AppendAllBytes(path, record.ToArray());
            }
            catch (IOException e)
            {
                throw new java.io.IOException("cannot write object store " + path + ": " + e.Message);
            }
        }
    }
}
