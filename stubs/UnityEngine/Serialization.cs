// Stand-in for the Unity engine: which fields Unity serializes, and their deep copy for Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Serialization
	{
		const int MaxDepth = 7;
		static readonly Dictionary<Type, FieldInfo[]> cache = new Dictionary<Type, FieldInfo[]>();

		internal static bool IsEngine(Type t) { return t.Assembly == typeof(Object).Assembly; }

		/// <summary>The fields declared by t (not its bases) that are copied: every one for engine types, else Unity's serialized ones.</summary>
		internal static FieldInfo[] Fields(Type t)
		{
			FieldInfo[] fields;
			if (!cache.TryGetValue(t, out fields))
			{
				List<FieldInfo> list = new List<FieldInfo>();
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (IsEngine(t) || IsSerialized(f))
					{
						list.Add(f);
					}
				}
				fields = cache[t] = list.ToArray();
			}
			return fields;
		}

		/// <summary>Public and not [NonSerialized], or [SerializeField]; not readonly; of a type Unity serializes.</summary>
		internal static bool IsSerialized(FieldInfo f)
		{
			return !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && IsSerializable(f.FieldType, false);
		}

		static bool IsSerializable(Type t, bool element)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
			{
				return true;
			}
			if (t.IsArray)
			{
				return !element && t.GetArrayRank() == 1 && IsSerializable(t.GetElementType(), true);
			}
			if (IsList(t))
			{
				return !element && IsSerializable(t.GetGenericArguments()[0], true);
			}
			return IsPlain(t);
		}

		static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

		/// <summary>A [System.Serializable] class or struct of the game, or an engine value (Vector3, Color, AnimationCurve...).</summary>
		static bool IsPlain(Type t)
		{
			if (typeof(Delegate).IsAssignableFrom(t) || t.IsAbstract || t.IsInterface || t.IsGenericType)
			{
				return false;
			}
			if (IsEngine(t))
			{
				return t.IsValueType || t == typeof(AnimationCurve);
			}
			return t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith("System");
		}

		/// <summary>Copies the component's fields level by level, below Component; MonoBehaviour's bookkeeping and Transform are left out.</summary>
		internal static void CopyComponent(Component src, Component dst, Dictionary<Object, Object> map)
		{
			for (Type t = src.GetType(); t != typeof(Component); t = t.BaseType)
			{
				if (t != typeof(MonoBehaviour) && t != typeof(Transform))
				{
					CopyFields(t, src, dst, map, 0);
				}
			}
			FillDefaults(dst, 0);
		}

		static void CopyFields(Type t, object src, object dst, Dictionary<Object, Object> map, int depth)
		{
			foreach (FieldInfo f in Fields(t))
			{
				f.SetValue(dst, Copy(f.GetValue(src), map, depth));
			}
		}

		/// <summary>References into the copied tree go to the copies; collections and plain objects are copied anew.</summary>
		static object Copy(object value, Dictionary<Object, Object> map, int depth)
		{
			if (value == null)
			{
				return null;
			}
			Object o = value as Object;
			if ((object)o != null)
			{
				Object copy;
				return map.TryGetValue(o, out copy) ? copy : o;
			}
			Type t = value.GetType();
			if (t.IsPrimitive || t.IsEnum || value is string || (t.IsValueType && IsEngine(t)))
			{
				return value;
			}
			if (depth >= MaxDepth)
			{
				return null;
			}
			Array array = value as Array;
			if (array != null)
			{
				if (array.Rank != 1)
				{
					return array.Clone();
				}
				Array n = Array.CreateInstance(t.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++)
				{
					n.SetValue(Copy(array.GetValue(i), map, depth + 1), i);
				}
				return n;
			}
			if (IsList(t))
			{
				IList n = (IList)Activator.CreateInstance(t);
				foreach (object item in (IList)value)
				{
					n.Add(Copy(item, map, depth + 1));
				}
				return n;
			}
			if (IsPlain(t))
			{
				object n = RuntimeHelpers.GetUninitializedObject(t);
				for (Type level = t; level != null && level != typeof(object); level = level.BaseType)
				{
					CopyFields(level, value, n, map, depth + 1);
				}
				return n;
			}
			if (value is IDictionary)
			{
				return Activator.CreateInstance(t, value);
			}
			return value;
		}

		/// <summary>Unity never leaves a serialized string, array, list or plain object null: it makes an empty one.</summary>
		internal static void FillDefaults(object target, int depth)
		{
			for (Type t = target.GetType(); t != null && !IsEngine(t) && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in Fields(t))
				{
					object value = f.GetValue(target);
					if (value == null)
					{
						value = Empty(f.FieldType, depth);
						if (value != null)
						{
							f.SetValue(target, value);
						}
					}
					else if (!value.GetType().IsValueType && IsPlain(value.GetType()) && depth < MaxDepth)
					{
						FillDefaults(value, depth + 1);
					}
				}
			}
		}

		static object Empty(Type t, int depth)
		{
			if (t == typeof(string))
			{
				return "";
			}
			if (t.IsArray)
			{
				return Array.CreateInstance(t.GetElementType(), 0);
			}
			if (IsList(t))
			{
				return Activator.CreateInstance(t);
			}
			if (typeof(Object).IsAssignableFrom(t) || t.IsValueType || depth >= MaxDepth)
			{
				return null;
			}
			object n = New(t);
			FillDefaults(n, depth + 1);
			return n;
		}

		internal static object New(Type t)
		{
			if (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
			{
				return Activator.CreateInstance(t, true);
			}
			return RuntimeHelpers.GetUninitializedObject(t);
		}
	}
}
