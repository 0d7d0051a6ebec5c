// Stand-in for J#'s java.io.ObjectInputStream: reads back what ObjectOutputStream wrote, in the stand-in's own byte format.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using O = java.io.ObjectOutputStream;

namespace java.io
{
    public class ObjectInputStream : InputStream
    {
        private readonly InputStream input;
        private readonly List<object> handles = new List<object>();
        private readonly sbyte[] scratch = new sbyte[16];

        /// <summary>Reads and checks the stream header at once, as Java does.</summary>
        public ObjectInputStream(InputStream @in)
        {
            input = @in ?? throw new java.lang.NullPointerException();
            // Java throws StreamCorruptedException, a subclass of IOException, for a bad header;
            // this stub throws plain IOException.
            if (readInt() != O.Magic)
                throw new IOException("invalid stream header");
        }

        public override int read() => input.read();

        public override int read(sbyte[] b, int off, int len) => input.read(b, off, len);

        public override void close() => input.close();

        public virtual void readFully(sbyte[] b) => readFully(b, 0, b.Length);

        public virtual void readFully(sbyte[] b, int off, int len)
        {
            IOChecks.Range(b, off, len);
            int n = 0;
            while (n < len)
            {
                int count = input.read(b, off + n, len - n);
                if (count < 0)
                    throw new EOFException();
                n += count;
            }
        }

        private long Bytes(int count)
        {
            readFully(scratch, 0, count);
            long value = 0;
            for (int i = 0; i < count; i++)
                value = (value << 8) | (byte)scratch[i];
            return value;
        }

        public virtual bool readBoolean() => Bytes(1) != 0;

        public virtual int readUnsignedByte() => (int)Bytes(1);

        public virtual int readUnsignedShort() => (int)Bytes(2);

        public virtual int readInt() => (int)Bytes(4);

        public virtual long readLong() => Bytes(8);

        /// <summary>Java's readUTF: a 2-byte length, then modified UTF-8.</summary>
        public virtual string readUTF() => ReadModifiedUtf8(readUnsignedShort());

        private string ReadLongString()
        {
            int length = readInt();
            if (length < 0)
                throw new IOException("invalid string length " + length);
            return ReadModifiedUtf8(length);
        }

        private string ReadModifiedUtf8(int length)
        {
            sbyte[] bytes = new sbyte[length];
            readFully(bytes, 0, length);
            var sb = new System.Text.StringBuilder(length);
            int i = 0;
            while (i < length)
            {
                int a = (byte)bytes[i++];
                if (a < 0x80)
                    sb.Append((char)a);
                else if ((a & 0xE0) == 0xC0 && i < length)
                    sb.Append((char)(((a & 0x1F) << 6) | Continuation(bytes[i++])));
                else if ((a & 0xF0) == 0xE0 && i + 1 < length)
                {
                    int b = Continuation(bytes[i++]);
                    sb.Append((char)(((a & 0x0F) << 12) | (b << 6) | Continuation(bytes[i++])));
                }
                else
                    throw new IOException("malformed input around byte " + (i - 1));
            }
            return sb.ToString();
        }

        private static int Continuation(sbyte b)
        {
            if ((b & 0xC0) != 0x80)
                throw new IOException("malformed input: partial character");
            return b & 0x3F;
        }

        /// <summary>Finds a type by its assembly-qualified name, or by its full name in the loaded assemblies; ClassNotFoundException if none.</summary>
        private Type ReadType()
        {
            string name = ReadLongString();
            Type type = Type.GetType(name, false);
            if (type != null)
                return type;
            string fullName = FullName(name);
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                type = assembly.GetType(fullName, false);
                if (type != null)
                    return type;
            }
            throw new java.lang.ClassNotFoundException(fullName);
        }

        /// <summary>The part of an assembly-qualified name before the assembly (the first ',' outside brackets).</summary>
        private static string FullName(string qualified)
        {
            int depth = 0;
            for (int i = 0; i < qualified.Length; i++)
            {
                char c = qualified[i];
                if (c == '[')
                    depth++;
                else if (c == ']')
                    depth--;
                else if (c == ',' && depth == 0)
                    return qualified.Substring(0, i).Trim();
            }
            return qualified;
        }

        private T Register<T>(T obj)
        {
            handles.Add(obj);
            return obj;
        }

        private static object Create(Type type) =>
            type.IsValueType || type.GetConstructor(Type.EmptyTypes) == null ? RuntimeHelpers.GetUninitializedObject(type) : Activator.CreateInstance(type, true);

        /// <summary>Reads the next value written by writeObject; EOFException at the end, ClassNotFoundException for an unknown class.</summary>
        public virtual object readObject()
        {
            int tag = readUnsignedByte();
            switch (tag)
            {
                case O.TagNull:
                    return null;
                case O.TagString:
                    return ReadLongString();
                case O.TagRef:
                    int handle = readInt();
                    if (handle < 0 || handle >= handles.Count)
                        throw new IOException("invalid back reference " + handle);
                    return handles[handle];
                case O.TagValue:
                {
                    Type type = ReadType();
                    string text = ReadLongString();
                    return type.IsEnum ? Enum.Parse(type, text) : Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
                }
                case O.TagHashtable:
                {
                    var table = Register((java.util.Hashtable)Create(ReadType()));
                    int count = readInt();
                    for (int i = 0; i < count; i++)
                    {
                        object key = readObject();
                        table.put(key, readObject());
                    }
                    return table;
                }
                case O.TagVector:
                {
                    var vector = Register((java.util.Vector)Create(ReadType()));
                    int count = readInt();
                    for (int i = 0; i < count; i++)
                        vector.addElement(readObject());
                    return vector;
                }
                case O.TagInetAddress:
                    return Register(java.net.InetAddress.getByName(ReadLongString()));
                case O.TagSBytes:
                {
                    var bytes = Register(new sbyte[Length()]);
                    readFully(bytes);
                    return bytes;
                }
                case O.TagBytes:
                {
                    var sbytes = new sbyte[Length()];
                    var bytes = Register(new byte[sbytes.Length]);
                    readFully(sbytes);
                    Buffer.BlockCopy(sbytes, 0, bytes, 0, sbytes.Length);
                    return bytes;
                }
                case O.TagArray:
                {
                    Type elementType = ReadType();
                    Array array = Register(Array.CreateInstance(elementType, Length()));
                    for (int i = 0; i < array.Length; i++)
                        array.SetValue(readObject(), i);
                    return array;
                }
                case O.TagDictionary:
                {
                    var dictionary = Register((IDictionary)Create(ReadType()));
                    int count = readInt();
                    for (int i = 0; i < count; i++)
                    {
                        object key = readObject();
                        dictionary[key] = readObject();
                    }
                    return dictionary;
                }
                case O.TagList:
                {
                    var list = Register((IList)Create(ReadType()));
                    int count = readInt();
                    for (int i = 0; i < count; i++)
                        list.Add(readObject());
                    return list;
                }
                case O.TagObject:
                    return ReadFields();
                default:
                    // Java throws StreamCorruptedException for an unknown type code; this stub
                    // throws plain IOException.
                    throw new IOException("invalid type code: " + tag);
            }
        }

        private int Length()
        {
            int length = readInt();
            if (length < 0)
                throw new IOException("invalid array length " + length);
            return length;
        }

        /// <summary>An object made without running a constructor, its fields set class by class from the stream (unknown ones skipped).</summary>
        private object ReadFields()
        {
            // Java runs the no-argument constructor of the nearest non-serializable superclass and
            // any readObject or readResolve method of the class. Here no constructor or hook runs,
            // and the class is matched by name only, without Java's serialVersionUID check.
            Type type = ReadType();
            object obj = Register(RuntimeHelpers.GetUninitializedObject(type));
            var levels = new Dictionary<string, Type>();
            foreach (Type level in O.Levels(type))
                levels[level.FullName ?? level.Name] = level;
            int levelCount = readInt();
            for (int l = 0; l < levelCount; l++)
            {
                levels.TryGetValue(ReadLongString(), out Type level);
                int fieldCount = readInt();
                for (int f = 0; f < fieldCount; f++)
                {
                    string name = ReadLongString();
                    object value = readObject();
                    FieldInfo field = level?.GetField(name, O.InstanceFields);
                    // A value that does not fit the field's type is dropped silently here, and the
                    // field keeps its default. Java fails with an exception in that case.
                    if (field != null && !field.IsNotSerialized && (value == null ? !field.FieldType.IsValueType : field.FieldType.IsInstanceOfType(value)))
                        field.SetValue(obj, value);
                }
            }
            return obj;
        }
    }
}
