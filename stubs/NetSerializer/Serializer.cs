// Stand-in for the NetSerializer library: a binary serializer for a fixed set of root types and the types they reach.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace NetSerializer
{
    public class Serializer
    {
        private readonly List<Type> _types = new List<Type>();
        private readonly Dictionary<Type, int> _ids = new Dictionary<Type, int>();

        public Serializer(IEnumerable<Type> rootTypes)
        {
            foreach (Type type in rootTypes)
            {
                AddType(type);
            }
        }

        public void Serialize(Stream stream, object ob)
        {
            BinaryWriter writer = new BinaryWriter(stream);
            WriteValue(writer, ob);
            writer.Flush();
        }

        public object Deserialize(Stream stream)
        {
            return ReadValue(new BinaryReader(stream));
        }

        private void AddType(Type type)
        {
            if (type == null || _ids.ContainsKey(type) || type.IsInterface || type.IsAbstract || type.IsPointer)
            {
                return;
            }
            // This stub registers a type without checking that it is marked [Serializable],
            // whereas NetSerializer rejects a type that is not.
            _ids[type] = _types.Count;
            _types.Add(type);
            if (type.IsArray)
            {
                AddType(type.GetElementType());
            }
            else if (!IsSimple(type))
            {
                foreach (Type arg in type.IsGenericType ? type.GetGenericArguments() : Type.EmptyTypes)
                {
                    AddType(arg);
                }
                foreach (FieldInfo field in GetFields(type))
                {
                    AddType(field.FieldType);
                }
            }
        }

        private static bool IsSimple(Type type)
        {
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime) || type == typeof(TimeSpan) || type == typeof(Guid);
        }

        private static IEnumerable<FieldInfo> GetFields(Type type)
        {
            List<FieldInfo> fields = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                fields.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(f => !f.IsNotSerialized));
            }
            return fields.OrderBy(f => f.DeclaringType.FullName).ThenBy(f => f.Name);
        }

        private void WriteValue(BinaryWriter writer, object value)
        {
            if (value == null)
            {
                writer.Write(-1);
                return;
            }
            Type type = value.GetType();
            int id;
            // Unlike NetSerializer, which throws for a value whose type was neither a root type
            // nor reached from one, this stub writes such a type by name and reads it back with
            // Type.GetType.
            if (_ids.TryGetValue(type, out id))
            {
                writer.Write(id);
            }
            else
            {
                // A type reached only at run time (e.g. a collection's comparer) is written by name.
                writer.Write(-2);
                writer.Write(type.AssemblyQualifiedName);
            }
            if (type.IsEnum)
            {
                writer.Write(Convert.ToInt64(value));
            }
            else if (type == typeof(string)) writer.Write((string)value);
            else if (type == typeof(bool)) writer.Write((bool)value);
            else if (type == typeof(char)) writer.Write((char)value);
            else if (type == typeof(byte)) writer.Write((byte)value);
            else if (type == typeof(sbyte)) writer.Write((sbyte)value);
            else if (type == typeof(short)) writer.Write((short)value);
            else if (type == typeof(ushort)) writer.Write((ushort)value);
            else if (type == typeof(int)) writer.Write((int)value);
            else if (type == typeof(uint)) writer.Write((uint)value);
            else if (type == typeof(long)) writer.Write((long)value);
            else if (type == typeof(ulong)) writer.Write((ulong)value);
            else if (type == typeof(float)) writer.Write((float)value);
            else if (type == typeof(double)) writer.Write((double)value);
            else if (type == typeof(decimal)) writer.Write((decimal)value);
            else if (type == typeof(DateTime)) writer.Write(((DateTime)value).ToBinary());
            else if (type == typeof(TimeSpan)) writer.Write(((TimeSpan)value).Ticks);
            else if (type == typeof(Guid)) writer.Write(((Guid)value).ToByteArray());
            else if (type.IsArray)
            {
                Array array = (Array)value;
                writer.Write(array.Length);
                foreach (object element in array)
                {
                    WriteValue(writer, element);
                }
            }
            else
            {
                foreach (FieldInfo field in GetFields(type))
                {
                    WriteValue(writer, field.GetValue(value));
                }
            }
        }

        private object ReadValue(BinaryReader reader)
        {
            int id = reader.ReadInt32();
            if (id == -1)
            {
                return null;
            }
            if (id < -2 || id >= _types.Count)
            {
                throw new InvalidDataException("Unknown type id " + id);
            }
            Type type = id == -2 ? Type.GetType(reader.ReadString(), true) : _types[id];
            if (type.IsEnum) return Enum.ToObject(type, reader.ReadInt64());
            if (type == typeof(string)) return reader.ReadString();
            if (type == typeof(bool)) return reader.ReadBoolean();
            if (type == typeof(char)) return reader.ReadChar();
            if (type == typeof(byte)) return reader.ReadByte();
            if (type == typeof(sbyte)) return reader.ReadSByte();
            if (type == typeof(short)) return reader.ReadInt16();
            if (type == typeof(ushort)) return reader.ReadUInt16();
            if (type == typeof(int)) return reader.ReadInt32();
            if (type == typeof(uint)) return reader.ReadUInt32();
            if (type == typeof(long)) return reader.ReadInt64();
            if (type == typeof(ulong)) return reader.ReadUInt64();
            if (type == typeof(float)) return reader.ReadSingle();
            if (type == typeof(double)) return reader.ReadDouble();
            if (type == typeof(decimal)) return reader.ReadDecimal();
            if (type == typeof(DateTime)) return DateTime.FromBinary(reader.ReadInt64());
            if (type == typeof(TimeSpan)) return new TimeSpan(reader.ReadInt64());
            if (type == typeof(Guid)) return new Guid(reader.ReadBytes(16));
            if (type.IsArray)
            {
                Array array = Array.CreateInstance(type.GetElementType(), reader.ReadInt32());
                for (int i = 0; i < array.Length; i++)
                {
                    array.SetValue(ReadValue(reader), i);
                }
                return array;
            }
            object result = FormatterServices.GetUninitializedObject(type);
            foreach (FieldInfo field in GetFields(type))
            {
                field.SetValue(result, ReadValue(reader));
            }
            return result;
        }
    }
}
