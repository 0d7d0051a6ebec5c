// Stand-in for the object store's file: the entries of one store, shared by every ObjectStoreReference of the process
// open on that path, and kept in a journal file that survives restarts.
// File format (this stand-in's own): a header (magic "VPOS", version 1, the arguments given to ObjectStore.create),
// then one record per change: put (key, value), remove (key) or clear. Loading replays the records; a torn record at
// the end (a crash while writing) is cut off; the file is rewritten without dead records when they pile up.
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
        private const int Version = 1;
        private const byte OpPut = 1, OpRemove = 2, OpClear = 3;
        private const byte TagString = 1, TagLong = 2, TagBlob = 3;

        private static readonly Dictionary<string, StoreFile> Stores = new Dictionary<string, StoreFile>();

        private readonly string path;
        private readonly OrderedDictionary<object, object> entries = new OrderedDictionary<object, object>();
        private byte[] header;
        private long capacity;
        private FileStream writer;
        private int references;
        private int records;
        private long knownLength = -1;
        private DateTime knownWriteTime;

        private StoreFile(string path)
        {
            this.path = path;
        }

        internal static void Create(string path, long capacity, int option1, int option2, int option3, int keySize, int valueSize, bool option4)
        {
            if (capacity < 1)
                throw new java.lang.IllegalArgumentException("capacity must be at least 1: " + capacity);
            string full = Path.GetFullPath(path);
            MemoryStream bytes = new MemoryStream();
            using (BinaryWriter w = new BinaryWriter(bytes, Encoding.UTF8, true))
            {
                w.Write(Magic);
                w.Write(Version);
                w.Write(capacity);
                w.Write(option1);
                w.Write(option2);
                w.Write(option3);
                w.Write(keySize);
                w.Write(valueSize);
                w.Write(option4);
            }
            try
            {
                string directory = Path.GetDirectoryName(full);
                if (!string.IsNullOrEmpty(directory))
                    Directory.CreateDirectory(directory);
                using FileStream file = new FileStream(full, FileMode.CreateNew, FileAccess.Write, FileShare.Read);
                file.Write(bytes.ToArray());
            }
            catch (IOException e)
            {
                throw new java.io.IOException("cannot create object store " + full + ": " + e.Message);
            }
            catch (UnauthorizedAccessException e)
            {
                throw new java.io.IOException("cannot create object store " + full + ": " + e.Message);
            }
        }

        /// <summary>The store of that path, loaded (again, if the file changed since), with one more reference on it.</summary>
        internal static StoreFile Open(string path)
        {
            string full = Path.GetFullPath(path);
            StoreFile store;
            lock (Stores)
            {
                if (!Stores.TryGetValue(full, out store))
                    Stores[full] = store = new StoreFile(full);
            }
            lock (store)
            {
                try
                {
                    FileInfo info = new FileInfo(full);
                    if (!info.Exists)
                        throw new java.io.FileNotFoundException(full + " (no such object store)");
                    if (store.references == 0 && (info.Length != store.knownLength || info.LastWriteTimeUtc != store.knownWriteTime))
                        store.Load();
                    if (store.references == 0)
                        store.writer = new FileStream(full, FileMode.Open, FileAccess.Write, FileShare.ReadWrite);
                    store.references++;
                }
                catch (IOException e)
                {
                    throw new java.io.IOException("cannot open object store " + full + ": " + e.Message);
                }
                catch (UnauthorizedAccessException e)
                {
                    throw new java.io.IOException("cannot open object store " + full + ": " + e.Message);
                }
            }
            return store;
        }

        internal void Release()
        {
            lock (this)
            {
                if (--references == 0)
                {
                    writer.Dispose();
                    writer = null;
                }
            }
        }

        private void Load()
        {
            entries.Clear();
            records = 0;
            long good;
            long length;
            using (FileStream file = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (BinaryReader r = new BinaryReader(file, Encoding.UTF8))
            {
                length = file.Length;
                try
                {
                    if (r.ReadInt32() != Magic || r.ReadInt32() != Version)
                        throw new java.io.IOException("not an object store: " + path);
                    capacity = r.ReadInt64();
                    for (int i = 0; i < 5; i++)
                        r.ReadInt32();
                    r.ReadBoolean();
                }
                catch (EndOfStreamException)
                {
                    throw new java.io.IOException("not an object store: " + path);
                }
                good = file.Position;
                file.Position = 0;
                header = r.ReadBytes((int)good);
                try
                {
                    while (file.Position < length)
                    {
                        byte op = r.ReadByte();
                        if (op == OpPut)
                        {
                            object key = ReadItem(r);
                            entries[key] = ReadItem(r);
                        }
                        else if (op == OpRemove)
                            entries.Remove(ReadItem(r));
                        else if (op == OpClear)
                            entries.Clear();
                        else
                            break;
                        records++;
                        good = file.Position;
                    }
                }
                catch (EndOfStreamException) { }
                catch (FormatException) { }
            }
            if (good < length)
            {
                using FileStream file = new FileStream(path, FileMode.Open, FileAccess.Write, FileShare.ReadWrite);
                file.SetLength(good);
            }
            Remember();
            CompactIfWasteful();
        }

        private void Remember()
        {
            FileInfo info = new FileInfo(path);
            knownLength = info.Length;
            knownWriteTime = info.LastWriteTimeUtc;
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
                    int n = r.ReadInt32();
                    byte[] bytes = r.ReadBytes(n);
                    if (bytes.Length < n)
                        throw new EndOfStreamException();
                    return bytes;
                default:
                    throw new FormatException("bad item tag");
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
                CompactIfWasteful();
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
                    CompactIfWasteful();
                }
            }
        }

        internal void Clear()
        {
            lock (this)
            {
                entries.Clear();
                Compact();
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

        private void Append(byte op, object key, object value)
        {
            MemoryStream record = new MemoryStream();
            using (BinaryWriter w = new BinaryWriter(record, Encoding.UTF8, true))
            {
                w.Write(op);
                WriteItem(w, key);
                if (op == OpPut)
                    WriteItem(w, value);
            }
            try
            {
                writer.Seek(0, SeekOrigin.End);
                writer.Write(record.GetBuffer(), 0, (int)record.Length);
                writer.Flush();
            }
            catch (IOException e)
            {
                throw new java.io.IOException("cannot write object store " + path + ": " + e.Message);
            }
            records++;
            Remember();
        }

        private void CompactIfWasteful()
        {
            if (records > 2 * entries.Count + 256)
                Compact();
        }

        /// <summary>Rewrites the file with only the live entries.</summary>
        private void Compact()
        {
            string temporary = path + ".tmp";
            try
            {
                using (FileStream file = new FileStream(temporary, FileMode.Create, FileAccess.Write, FileShare.None))
                using (BinaryWriter w = new BinaryWriter(file, Encoding.UTF8))
                {
                    w.Write(header);
                    foreach (KeyValuePair<object, object> entry in entries)
                    {
                        w.Write(OpPut);
                        WriteItem(w, entry.Key);
                        WriteItem(w, entry.Value);
                    }
                }
                writer?.Dispose();
                File.Move(temporary, path, true);
                if (references > 0)
                    writer = new FileStream(path, FileMode.Open, FileAccess.Write, FileShare.ReadWrite);
            }
            catch (IOException e)
            {
                throw new java.io.IOException("cannot rewrite object store " + path + ": " + e.Message);
            }
            records = entries.Count;
            Remember();
        }
    }
}
