// Stand-in for J#'s java.io.ObjectOutputStream: writes primitives and object graphs in this stand-in's own byte format,
// which ObjectInputStream reads back (Hashtable, Vector, InetAddress, arrays, boxed values and serializable objects by their fields).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace java.io
{
    public class ObjectOutputStream : OutputStream
    {
        internal const int Magic = 0x4A534F53; // "JSOS"

        internal const byte TagNull = 0, TagString = 1, TagRef = 2, TagValue = 3;
        internal const byte TagHashtable = 30, TagVector = 31, TagInetAddress = 32, TagSBytes = 33, TagBytes = 34, TagArray = 35,
            TagDictionary = 36, TagList = 37, TagObject = 38;

        internal const BindingFlags InstanceFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private readonly OutputStream output;
        private readonly Dictionary<object, int> handles = new Dictionary<object, int>(ReferenceEqualityComparer.Instance);
        private readonly sbyte[] scratch = new sbyte[16];

        /// <summary>Writes the stream header at once, as Java does.</summary>
        public ObjectOutputStream(OutputStream @out)
        {
            output = @out ?? throw new java.lang.NullPointerException();
            writeInt(Magic);
        }

        public override void write(int b) => output.write(b);

        public override void write(sbyte[] b, int off, int len) => output.write(b, off, len);

        public override void flush() => output.flush();

        public override void close()
        {
            try
            {
                flush();
            }
            finally
            {
                output.close();
            }
        }

        private void Bytes(long value, int count)
        {
            for (int i = 0; i < count; i++)
                scratch[i] = (sbyte)(value >> (8 * (count - 1 - i)));
            output.write(scratch, 0, count);
        }

        public virtual void writeBoolean(bool v) => Bytes(v ? 1 : 0, 1);

        public virtual void writeByte(int v) => Bytes(v, 1);

        public virtual void writeShort(int v) => Bytes(v, 2);

        public virtual void writeInt(int v) => Bytes(v, 4);

        public virtual void writeLong(long v) => Bytes(v, 8);

        /// <summary>Java's writeUTF: a 2-byte length, then the string in modified UTF-8 (at most 65535 bytes).</summary>
        public virtual void writeUTF(string str)
        {
            if (str == null)
                throw new java.lang.NullPointerException();
            sbyte[] bytes = ModifiedUtf8(str);
            if (bytes.Length > 65535)
                throw new IOException("encoded string too long: " + bytes.Length + " bytes");
            writeShort(bytes.Length);
            output.write(bytes, 0, bytes.Length);
        }

        private void WriteLongString(string str)
        {
            sbyte[] bytes = ModifiedUtf8(str);
            writeInt(bytes.Length);
            output.write(bytes, 0, bytes.Length);
        }

        /// <summary>Java's modified UTF-8: each UTF-16 char on its own (so lone surrogates survive), '\0' on two bytes.</summary>
        internal static sbyte[] ModifiedUtf8(string str)
        {
            var bytes = new List<sbyte>(str.Length);
            foreach (char c in str)
            {
                if (c >= 0x0001 && c <= 0x007F)
                    bytes.Add((sbyte)c);
                else if (c > 0x07FF)
                {
                    bytes.Add((sbyte)(0xE0 | ((c >> 12) & 0x0F)));
                    bytes.Add((sbyte)(0x80 | ((c >> 6) & 0x3F)));
                    bytes.Add((sbyte)(0x80 | (c & 0x3F)));
                }
                else
                {
                    bytes.Add((sbyte)(0xC0 | ((c >> 6) & 0x1F)));
                    bytes.Add((sbyte)(0x80 | (c & 0x3F)));
                }
            }
            return bytes.ToArray();
        }

        private void WriteTypeName(Type type) => WriteLongString(type.AssemblyQualifiedName);

        /// <summary>Writes a value and everything it refers to; an object met twice is written once and referred back to.</summary>
        public virtual void writeObject(object obj)
        {
            switch (obj)
            {
                case null:
                    writeByte(TagNull);
                    return;
                // Strings never get a handle here, so a string met twice is written twice and read
                // back as two objects. Java writes a back reference to the first.
                case string s:
                    writeByte(TagString);
                    WriteLongString(s);
                    return;
            }

            if (handles.TryGetValue(obj, out int handle))
            {
                writeByte(TagRef);
                writeInt(handle);
                return;
            }
            Type type = obj.GetType();
            if (obj is Delegate || obj is IntPtr || obj is UIntPtr || obj is MemberInfo || obj is Assembly)
                throw new NotSerializableException(type.FullName);
            // Boxed values get no handle either, so a box shared by several references comes back
            // as separate objects, unlike Java.
            if (type.IsPrimitive || type.IsEnum || obj is decimal)
            {
                // A boxed number, char, bool or enum: its type and its invariant text.
                writeByte(TagValue);
                WriteTypeName(type);
                WriteLongString(Convert.ToString(obj, CultureInfo.InvariantCulture));
                return;
            }
            handles.Add(obj, handles.Count);

            switch (obj)
            {
                case java.util.Hashtable table:
                    writeByte(TagHashtable);
                    WriteTypeName(type);
                    writeInt(table.size());
                    for (java.util.Enumeration keys = table.keys(); keys.hasMoreElements();)
                    {
                        object key = keys.nextElement();
                        writeObject(key);
                        writeObject(table.get(key));
                    }
                    return;
                case java.util.Vector vector:
                    writeByte(TagVector);
                    WriteTypeName(type);
                    int size = vector.size();
                    writeInt(size);
                    for (int i = 0; i < size; i++)
                        writeObject(vector.elementAt(i));
                    return;
                case java.net.InetAddress address:
                    writeByte(TagInetAddress);
                    // Only the numeric address is written, so the host name is lost. Java's
                    // InetAddress keeps its host name through serialization.
                    WriteLongString(address.getHostAddress());
                    return;
                case sbyte[] bytes:
                    writeByte(TagSBytes);
                    writeInt(bytes.Length);
                    output.write(bytes, 0, bytes.Length);
                    return;
                case byte[] bytes:
                    writeByte(TagBytes);
                    writeInt(bytes.Length);
                    foreach (byte b in bytes)
                        output.write(b);
                    return;
                case Array array when array.Rank == 1:
                    writeByte(TagArray);
                    WriteTypeName(type.GetElementType());
                    writeInt(array.Length);
                    foreach (object element in array)
                        writeObject(element);
                    return;
                case IDictionary dictionary when !type.IsArray && HasDefaultConstructor(type):
                    writeByte(TagDictionary);
                    WriteTypeName(type);
                    writeInt(dictionary.Count);
                    foreach (DictionaryEntry entry in dictionary)
                    {
                        writeObject(entry.Key);
                        writeObject(entry.Value);
                    }
                    return;
                case IList list when !type.IsArray && HasDefaultConstructor(type):
                    writeByte(TagList);
                    WriteTypeName(type);
                    writeInt(list.Count);
                    foreach (object element in list)
                        writeObject(element);
                    return;
            }

            if (!IsSerializable(type))
                throw new NotSerializableException(type.FullName);
            writeByte(TagObject);
            WriteTypeName(type);
            // Java writes fields only of the serializable classes in the chain and honours
            // writeObject and writeReplace methods. This stub writes the fields of every class
            // down to System.Object and calls no such method.
            List<Type> levels = Levels(type);
            writeInt(levels.Count);
            foreach (Type level in levels)
            {
                WriteLongString(level.FullName ?? level.Name);
                var fields = new List<FieldInfo>();
                foreach (FieldInfo field in level.GetFields(InstanceFields))
                {
                    if (!field.IsNotSerialized && !field.FieldType.IsPointer && !field.FieldType.IsByRef)
                        fields.Add(field);
                }
                writeInt(fields.Count);
                foreach (FieldInfo field in fields)
                {
                    WriteLongString(field.Name);
                    writeObject(field.GetValue(obj));
                }
            }
        }

        private static bool HasDefaultConstructor(Type type) => type.IsValueType || type.GetConstructor(Type.EmptyTypes) != null;

        /// <summary>Java's rule (java.io.Serializable) and .NET's ([Serializable]); the J# library stand-ins count as serializable like their Java originals.</summary>
        private static bool IsSerializable(Type type) =>
            typeof(Serializable).IsAssignableFrom(type) || type.IsSerializable || type.Assembly == typeof(ObjectOutputStream).Assembly;

        /// <summary>The classes of a type from the most basic one (below System.Object) to the type itself.</summary>
        internal static List<Type> Levels(Type type)
        {
            var levels = new List<Type>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
                levels.Insert(0, t);
            return levels;
        }
    }
}
