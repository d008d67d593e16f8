// Stand-in for the Unity engine: the messages (Awake, Update, SendMessage...) found by reflection.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Messages
	{
		static readonly Dictionary<(Type, string, int), MethodInfo> cache = new Dictionary<(Type, string, int), MethodInfo>();

		/// <summary>The most derived method of that name taking that many arguments, private or public, or null.</summary>
		internal static MethodInfo Find(Type type, string name, int argCount)
		{
			(Type, string, int) key = (type, name, argCount);
			MethodInfo found;
			if (cache.TryGetValue(key, out found))
			{
				return found;
			}
			for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name == name && m.GetParameters().Length == argCount && !m.IsGenericMethodDefinition)
					{
						found = m;
						break;
					}
				}
			}
			cache[key] = found;
			return found;
		}

		/// <summary>Calls the message if the behaviour has it; an exception is logged, as Unity does. Returns the method's result.</summary>
		internal static object Call(MonoBehaviour b, string name)
		{
			MethodInfo m = Find(b.GetType(), name, 0);
			return m == null ? null : Invoke(m, b, null);
		}

		/// <summary>With one argument when the method takes one that fits the value, else with none.</summary>
		internal static object Send(MonoBehaviour b, string name, object value)
		{
			MethodInfo m = Find(b.GetType(), name, 1);
			if (m != null)
			{
				Type p = m.GetParameters()[0].ParameterType;
				if (value == null ? !p.IsValueType : p.IsInstanceOfType(value))
				{
					return Invoke(m, b, new object[] { value });
				}
			}
			return Call(b, name);
		}

		static object Invoke(MethodInfo m, MonoBehaviour b, object[] args)
		{
			try
			{
				return m.Invoke(b, args);
			}
			catch (TargetInvocationException e)
			{
				Report(e.InnerException);
			}
			return null;
		}

		internal static void Report(Exception e)
		{
			Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
		}
	}
}
