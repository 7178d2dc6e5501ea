// Stand-in for MsgPack.Cli (namespaces MsgPack, MsgPack.Serialization): packs the members marked
// [MessagePackMember(n)] as a MessagePack array indexed by n (a class with no marked member: its public
// fields and properties as a map by name); the bytes are written and read by the MessagePack package.
using System;
using System.Buffers;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using MessagePack;
using MsgPack.Serialization;

namespace MsgPack
{
	public static class ObjectPacker
	{
		sealed class Member { public string Name; public int Id; public Type Type; public MemberInfo Info; }
		sealed class Layout { public bool ById; public Member[] Members; public Member[] ByIndex; }
		static readonly ConcurrentDictionary<Type, Layout> s_layouts = new ConcurrentDictionary<Type, Layout>();

		public static byte[] Pack(object value, Type type)
		{
			var buffer = new ArrayBufferWriter<byte>();
			var w = new MessagePackWriter(buffer);
			Write(ref w, value, type);
			w.Flush();
			return buffer.WrittenSpan.ToArray();
		}

		public static object Unpack(ReadOnlyMemory<byte> bytes, Type type, out long consumed)
		{
			var r = new MessagePackReader(bytes);
			object result = Read(ref r, type);
			consumed = r.Consumed;
			return result;
		}

		static Layout GetLayout(Type t) => s_layouts.GetOrAdd(t, type =>
		{
			const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
			var marked = new List<Member>();
			var plain = new List<Member>();
			foreach (MemberInfo m in type.GetFields(all).Cast<MemberInfo>().Concat(type.GetProperties(all).Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0)))
			{
				Type mt = m is FieldInfo f ? f.FieldType : ((PropertyInfo)m).PropertyType;
				var attr = m.GetCustomAttribute<MessagePackMemberAttribute>();
				if (attr != null)
					marked.Add(new Member { Name = m.Name, Id = attr.Id, Type = mt, Info = m });
				else if (m is FieldInfo fi ? fi.IsPublic && !fi.IsDefined(typeof(NonSerializedAttribute)) && !fi.IsInitOnly : ((PropertyInfo)m).GetMethod.IsPublic && ((PropertyInfo)m).SetMethod.IsPublic)
					plain.Add(new Member { Name = m.Name, Type = mt, Info = m });
			}
			var layout = new Layout { ById = marked.Count > 0, Members = (marked.Count > 0 ? marked : plain).ToArray() };
			if (layout.ById)
			{
				layout.ByIndex = new Member[marked.Max(m => m.Id) + 1];
				foreach (var m in marked)
					layout.ByIndex[m.Id] = m;
			}
			return layout;
		});

		static object GetValue(Member m, object o) => m.Info is FieldInfo f ? f.GetValue(o) : ((PropertyInfo)m.Info).GetValue(o);

		static void SetValue(Member m, object o, object v)
		{
			if (m.Info is FieldInfo f) f.SetValue(o, v);
			else ((PropertyInfo)m.Info).SetValue(o, v);
		}

		static Type ElementType(Type t)
		{
			if (t.IsArray) return t.GetElementType();
			var list = t.GetInterfaces().Concat(new[] { t }).FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IList<>));
			return list != null ? list.GetGenericArguments()[0] : typeof(object);
		}

		static Type[] PairTypes(Type t)
		{
			var dict = t.GetInterfaces().Concat(new[] { t }).FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IDictionary<,>));
			return dict != null ? dict.GetGenericArguments() : new[] { typeof(object), typeof(object) };
		}

		static void Write(ref MessagePackWriter w, object v, Type t)
		{
			if (v == null) { w.WriteNil(); return; }
			t = Nullable.GetUnderlyingType(t) ?? t;
			if (t == typeof(object)) t = v.GetType();
			// Enums are packed as their Int64 value and read back through Enum.ToObject, while
			// MsgPack.Cli by default packs an enum by its name, so the bytes differ from the
			// library's for any enum member.
			if (t.IsEnum) { w.Write(Convert.ToInt64(v)); return; }
			switch (Type.GetTypeCode(t))
			{
				case TypeCode.Boolean: w.Write((bool)v); return;
				case TypeCode.Char: w.Write((char)v); return;
				case TypeCode.SByte: case TypeCode.Int16: case TypeCode.Int32: case TypeCode.Int64: w.Write(Convert.ToInt64(v)); return;
				case TypeCode.Byte: case TypeCode.UInt16: case TypeCode.UInt32: case TypeCode.UInt64: w.Write(Convert.ToUInt64(v)); return;
				case TypeCode.Single: w.Write((float)v); return;
				case TypeCode.Double: w.Write((double)v); return;
				case TypeCode.Decimal: w.Write(((decimal)v).ToString(CultureInfo.InvariantCulture)); return;
				case TypeCode.String: w.Write((string)v); return;
				case TypeCode.DateTime: w.Write(((DateTime)v).ToBinary()); return;
			}
			if (v is byte[] bytes) { w.Write(bytes); return; }
			if (v is IDictionary dict)
			{
				Type[] kv = PairTypes(t);
				w.WriteMapHeader(dict.Count);
				foreach (DictionaryEntry e in dict) { Write(ref w, e.Key, kv[0]); Write(ref w, e.Value, kv[1]); }
				return;
			}
			if (v is IList list)
			{
				Type et = ElementType(t);
				w.WriteArrayHeader(list.Count);
				foreach (object e in list) Write(ref w, e, et);
				return;
			}
			Layout layout = GetLayout(t);
			if (layout.ById)
			{
				w.WriteArrayHeader(layout.ByIndex.Length);
				foreach (Member m in layout.ByIndex)
				{
					if (m == null) w.WriteNil();
					else Write(ref w, GetValue(m, v), m.Type);
				}
				return;
			}
			w.WriteMapHeader(layout.Members.Length);
			foreach (Member m in layout.Members) { w.Write(m.Name); Write(ref w, GetValue(m, v), m.Type); }
		}

		static object Read(ref MessagePackReader r, Type t)
		{
			Type u = Nullable.GetUnderlyingType(t);
			if (r.TryReadNil()) return t.IsValueType && u == null ? Activator.CreateInstance(t) : null;
			t = u ?? t;
			if (t.IsEnum) return Enum.ToObject(t, r.ReadInt64());
			switch (Type.GetTypeCode(t))
			{
				case TypeCode.Boolean: return r.ReadBoolean();
				case TypeCode.Char: return r.ReadChar();
				case TypeCode.SByte: case TypeCode.Int16: case TypeCode.Int32: case TypeCode.Int64: return Convert.ChangeType(r.ReadInt64(), t);
				case TypeCode.Byte: case TypeCode.UInt16: case TypeCode.UInt32: case TypeCode.UInt64: return Convert.ChangeType(r.ReadUInt64(), t);
				case TypeCode.Single: return r.ReadSingle();
				case TypeCode.Double: return r.ReadDouble();
				case TypeCode.Decimal: return decimal.Parse(r.ReadString(), CultureInfo.InvariantCulture);
				case TypeCode.String: return r.ReadString();
				case TypeCode.DateTime: return DateTime.FromBinary(r.ReadInt64());
			}
			if (t == typeof(byte[])) return r.ReadBytes()?.ToArray();
			if (t.IsArray)
			{
				int n = r.ReadArrayHeader();
				Array a = Array.CreateInstance(t.GetElementType(), n);
				for (int i = 0; i < n; i++) a.SetValue(Read(ref r, t.GetElementType()), i);
				return a;
			}
			if (typeof(IDictionary).IsAssignableFrom(t))
			{
				Type[] kv = PairTypes(t);
				int n = r.ReadMapHeader();
				var d = (IDictionary)Activator.CreateInstance(t);
				for (int i = 0; i < n; i++) { object k = Read(ref r, kv[0]); d[k] = Read(ref r, kv[1]); }
				return d;
			}
			if (typeof(IList).IsAssignableFrom(t))
			{
				Type et = ElementType(t);
				int n = r.ReadArrayHeader();
				var l = (IList)Activator.CreateInstance(t);
				for (int i = 0; i < n; i++) l.Add(Read(ref r, et));
				return l;
			}
			object o = t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
			Layout layout = GetLayout(t);
			if (layout.ById)
			{
				int n = r.ReadArrayHeader();
				for (int i = 0; i < n; i++)
				{
					Member m = i < layout.ByIndex.Length ? layout.ByIndex[i] : null;
					if (m == null) r.Skip();
					else SetValue(m, o, Read(ref r, m.Type));
				}
				return o;
			}
			int count = r.ReadMapHeader();
			for (int i = 0; i < count; i++)
			{
				string name = r.ReadString();
				Member m = Array.Find(layout.Members, x => x.Name == name);
				if (m == null) r.Skip();
				else SetValue(m, o, Read(ref r, m.Type));
			}
			return o;
		}
	}
}

namespace MsgPack.Serialization
{
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public sealed class MessagePackMemberAttribute : Attribute
	{
		public MessagePackMemberAttribute(int id) { Id = id; }
		public int Id { get; }
	}

	public sealed class SerializationContext
	{
		public static SerializationContext Default { get; } = new SerializationContext();
		/// <summary>
		/// A new serializer is made on each call, whereas the library's context caches one
		/// serializer per type; this one holds no state, so the results are the same either way.
		/// </summary>
		public MessagePackSerializer<T> GetSerializer<T>() => new MessagePackSerializer<T>();
	}

	public static class MessagePackSerializer
	{
		public static MessagePackSerializer<T> Get<T>() => SerializationContext.Default.GetSerializer<T>();
	}

	public class MessagePackSerializer<T>
	{
		public void Pack(Stream stream, T objectTree) => stream.Write(ObjectPacker.Pack(objectTree, typeof(T)));

		public T Unpack(Stream stream)
		{
			long start = stream.CanSeek ? stream.Position : 0;
			var rest = new MemoryStream();
			stream.CopyTo(rest);
			var result = (T)ObjectPacker.Unpack(rest.ToArray(), typeof(T), out long consumed);
			if (stream.CanSeek) stream.Position = start + consumed;
			return result;
		}
	}
}
