// Stands in for the MsgPack plug-in's ObjectPacker: packs an object's fields (public and private, those declared by the
// game's classes, not by the engine's) as a MessagePack map keyed by field name, and unpacks such maps into new objects.
// The byte-level work is done by the MessagePack NuGet package (MessagePackWriter / MessagePackReader).
using System;
using System.Buffers;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using MessagePack;

namespace MsgPack
{
	public class ObjectPacker
	{
		static readonly Assembly engine = typeof(UnityEngine.Object).Assembly;
		static readonly ConcurrentDictionary<Type, Dictionary<string, FieldInfo>> fieldCache = new ConcurrentDictionary<Type, Dictionary<string, FieldInfo>>();

		public byte[] Pack (object o)
		{
			ArrayBufferWriter<byte> buffer = new ArrayBufferWriter<byte>();
			MessagePackWriter writer = new MessagePackWriter(buffer);
			Write(ref writer, o);
			writer.Flush();
			return buffer.WrittenSpan.ToArray();
		}

		public T Unpack<T> (byte[] buf)
		{
			if (buf == null) throw new ArgumentNullException(nameof(buf));
			MessagePackReader reader = new MessagePackReader(new ReadOnlyMemory<byte>(buf));
			return (T)Read(ref reader, typeof(T));
		}

		static void Write (ref MessagePackWriter w, object o)
		{
			if (o == null) { w.WriteNil(); return; }
			Type t = o.GetType();
			switch (o) {
			case bool v: w.Write(v); return;
			case int v: w.Write(v); return;
			case uint v: w.Write(v); return;
			case long v: w.Write(v); return;
			case ulong v: w.Write(v); return;
			case short v: w.Write(v); return;
			case ushort v: w.Write(v); return;
			case byte v: w.Write(v); return;
			case sbyte v: w.Write(v); return;
			case float v: w.Write(v); return;
			case double v: w.Write(v); return;
			case string v: w.Write(v); return;
			case byte[] v: w.Write(v); return;		// bin
			}
			if (t.IsEnum) { w.Write(Convert.ToInt64(o)); return; }
			if (IsEngine(t)) { w.WriteNil(); return; }
			if (o is IList list) {
				w.WriteArrayHeader(list.Count);
				foreach (object item in list) Write(ref w, item);
				return;
			}
			Dictionary<string, FieldInfo> fields = Fields(t);
			w.WriteMapHeader(fields.Count);
			foreach (KeyValuePair<string, FieldInfo> f in fields) {
				w.Write(f.Key);
				Write(ref w, f.Value.GetValue(o));
			}
		}

		static object Read (ref MessagePackReader r, Type t)
		{
			if (r.TryReadNil()) return t.IsValueType ? Activator.CreateInstance(t) : null;
			if (t == typeof(bool)) return r.ReadBoolean();
			if (t == typeof(string)) return r.ReadString();
			if (t.IsEnum) return Enum.ToObject(t, ReadNumber(ref r));
			if (t.IsPrimitive) return Convert.ChangeType(ReadNumber(ref r), t);
			if (t == typeof(byte[]) && r.NextMessagePackType == MessagePackType.Binary) {
				return r.ReadBytes().Value.ToArray();
			}
			if (t.IsArray) {
				Type et = t.GetElementType();
				int n = r.ReadArrayHeader();
				Array a = Array.CreateInstance(et, n);
				for (int i = 0; i < n; i++) a.SetValue(Read(ref r, et), i);
				return a;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) {
				Type et = t.GetGenericArguments()[0];
				int n = r.ReadArrayHeader();
				IList list = (IList)Activator.CreateInstance(t);
				for (int i = 0; i < n; i++) list.Add(Read(ref r, et));
				return list;
			}
			if (t == typeof(object) || IsEngine(t)) {
				r.Skip();
				return null;
			}
			// no constructor runs (some read the game's state): the fields come from the data
			object o = RuntimeHelpers.GetUninitializedObject(t);
			Dictionary<string, FieldInfo> fields = Fields(t);
			int count = r.ReadMapHeader();
			for (int i = 0; i < count; i++) {
				string key = r.ReadString();
				FieldInfo f;
				if (key != null && fields.TryGetValue(key, out f)) {
					f.SetValue(o, Read(ref r, f.FieldType));
				} else {
					r.Skip();
				}
			}
			return o;
		}

		static object ReadNumber (ref MessagePackReader r)
		{
			if (r.NextMessagePackType == MessagePackType.Float) return r.ReadDouble();
			if (r.NextCode == MessagePackCode.UInt64) return r.ReadUInt64();
			return r.ReadInt64();
		}

		// Instance fields declared by the type and its bases, up to the engine's own types; engine-typed fields are left out.
		static Dictionary<string, FieldInfo> Fields (Type type)
		{
			return fieldCache.GetOrAdd(type, t => {
				Dictionary<string, FieldInfo> fields = new Dictionary<string, FieldInfo>();
				for (; t != null && t != typeof(object) && t.Assembly != engine; t = t.BaseType) {
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
						if (!IsEngine(f.FieldType) && !fields.ContainsKey(f.Name)) fields.Add(f.Name, f);
					}
				}
				return fields;
			});
		}

		static bool IsEngine (Type t)
		{
			while (t.IsArray) t = t.GetElementType();
			if (t.IsGenericType) {
				foreach (Type a in t.GetGenericArguments()) {
					if (IsEngine(a)) return true;
				}
			}
			return t.Assembly == engine;
		}
	}
}
