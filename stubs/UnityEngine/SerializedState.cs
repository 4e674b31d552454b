// The part of Unity's serializer that the stand-in needs: which fields are serialized, and their defaults on a new component.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	internal static class SerializedState
	{
		static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

		internal static FieldInfo[] SerializedFields(Type type)
		{
			if (s_Fields.TryGetValue(type, out FieldInfo[] fields)) return fields;
			var list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsNotSerialized || f.IsInitOnly) continue;
					// Every auto-property backing field counts as serialized here, while Unity
					// takes one only when it is marked [field: SerializeField].
					if (f.IsPublic || f.IsDefined(typeof(SerializeField)) || f.Name.EndsWith(">k__BackingField")) list.Add(f);
				}
			}
			return s_Fields[type] = list.ToArray();
		}

		internal static bool IsSerializableClass(Type t) => t.IsClass && !t.IsAbstract && t.IsSerializable && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t) && t != typeof(string) && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null && !(t.IsGenericType && t.Namespace.StartsWith("System"));

		static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

		// Unity serializes a list or an array only of what it serializes alone: primitives, strings, enums, its objects, its own structs and [Serializable] classes and structs.
		static bool HoldsSerializable(Type collection)
		{
			Type t = collection.IsArray ? collection.GetElementType() : collection.GetGenericArguments()[0];
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			string space = t.Namespace ?? "";
			return t.IsSerializable ? !t.IsAbstract && !typeof(Delegate).IsAssignableFrom(t) && !space.StartsWith("System") : t.IsValueType && space == "UnityEngine";
		}

		internal static void FillDefaults(object target, int depth = 0)
		{
			// Gives up past depth 7, sooner than the depth limit of ten that Unity's serializer
			// uses.
			if (depth > 7) return;
			foreach (FieldInfo f in SerializedFields(target.GetType()))
			{
				if (f.Name.EndsWith(">k__BackingField")) continue;
				object value = f.GetValue(target);
				Type t = f.FieldType;
				if (value != null) continue;
				if (t == typeof(string)) f.SetValue(target, "");
				else if (t.IsArray) { if (HoldsSerializable(t)) f.SetValue(target, Array.CreateInstance(t.GetElementType(), 0)); }
				else if (IsList(t)) { if (HoldsSerializable(t)) f.SetValue(target, Activator.CreateInstance(t)); }
				else if (IsSerializableClass(t))
				{
					object inner = Activator.CreateInstance(t, true);
					FillDefaults(inner, depth + 1);
					f.SetValue(target, inner);
				}
			}
		}

		/// <summary>Copies a serialized value as Unity's Instantiate does: objects inside the clone map to their copies, serializable classes are copied.</summary>
		internal static object CopyValue(object value, Type type, Dictionary<Object, Object> map, int depth)
		{
			switch (value)
			{
				case null:
					return null;
				case Object o:
					return map.TryGetValue(o, out Object mapped) ? mapped : o;
				case string _:
					return value;
				case Events.IPersistentCalls calls:
					return calls.CopyFor(map);
				case Array array:
				{
					if (!HoldsSerializable(array.GetType())) return null;
					Type element = array.GetType().GetElementType();
					Array copy = Array.CreateInstance(element, array.Length);
					for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), element, map, depth + 1), i);
					return copy;
				}
			}
			Type vt = value.GetType();
			if (IsList(vt))
			{
				if (!HoldsSerializable(vt)) return null;
				var list = (IList)Activator.CreateInstance(vt);
				Type element = vt.GetGenericArguments()[0];
				foreach (object item in (IList)value) list.Add(CopyValue(item, element, map, depth + 1));
				return list;
			}
			if (depth < 8 && IsSerializableClass(vt))
			{
				object copy = Activator.CreateInstance(vt, true);
				CopyFields(value, copy, map, depth + 1);
				return copy;
			}
			return vt.IsValueType ? value : null;
		}

		internal static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth = 0)
		{
			foreach (FieldInfo f in SerializedFields(from.GetType()))
			{
				object copy = CopyValue(f.GetValue(from), f.FieldType, map, depth);
				if (copy != null) f.SetValue(to, copy);
			}
		}
	}
}
