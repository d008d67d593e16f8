// Stand-in for the Unity engine: Resources, reading the Resources folder beside the game assembly.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

		public static Object Load(string path) { return Load(path, typeof(Object)); }

		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

		/// <summary>A .prefab file gives its template (never live), other files a TextAsset; art with no file
		/// (Sprite, AudioClip, Font...) a blank placeholder of the asked type; anything else missing is null.</summary>
		public static Object Load(string path, Type systemTypeInstance)
		{
			Type type = systemTypeInstance;
			string file = FindFile(path, type);
			if (file == null)
			{
				if (type == typeof(Object) || type == typeof(GameObject) || type == typeof(TextAsset) || typeof(Component).IsAssignableFrom(type))
				{
					return null;
				}
				return Cached(type.Name + ":" + path, () =>
				{
					Object art = (Object)Activator.CreateInstance(type);
					art.name = Path.GetFileName(path);
					return art;
				});
			}
			if (!file.EndsWith(".prefab"))
			{
				return Cached(file, () => new TextAsset(File.ReadAllText(file)) { name = Path.GetFileNameWithoutExtension(file) });
			}
			GameObject template = (GameObject)Cached(file, () => PrefabReader.Read(file, Path.GetFileNameWithoutExtension(file), t => loaded[file] = t));
			return typeof(Component).IsAssignableFrom(type) ? template.GetComponent(type) : template;
		}

		/// <summary>Every asset of that type in the folder and below, in path order.</summary>
		public static T[] LoadAll<T>(string path) where T : Object
		{
			string dir = Path.Combine(Root, path);
			if (!Directory.Exists(dir))
			{
				return new T[0];
			}
			List<T> found = new List<T>();
			foreach (string file in Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
			{
				if (Fits(file, typeof(T)))
				{
					string relative = Path.GetRelativePath(Root, file).Replace('\\', '/');
					T asset = Load(relative.Substring(0, relative.Length - Path.GetExtension(relative).Length), typeof(T)) as T;
					if (asset != null)
					{
						found.Add(asset);
					}
				}
			}
			return found.ToArray();
		}

		/// <summary>A file of that name with any extension, the case ignored as on the device.</summary>
		static string FindFile(string path, Type type)
		{
			string dir = Path.Combine(Root, Path.GetDirectoryName(path) ?? "");
			if (!Directory.Exists(dir))
			{
				return null;
			}
			string name = Path.GetFileName(path);
			return Directory.GetFiles(dir)
				.Where(f => string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase) && Fits(f, type))
				.OrderBy(f => Path.GetFileNameWithoutExtension(f) == name ? 0 : 1).ThenBy(f => f, StringComparer.Ordinal)
				.FirstOrDefault();
		}

		static bool Fits(string file, Type type)
		{
			if (file.EndsWith(".prefab"))
			{
				return type.IsAssignableFrom(typeof(GameObject)) || typeof(Component).IsAssignableFrom(type);
			}
			return type.IsAssignableFrom(typeof(TextAsset));
		}

		static Object Cached(string key, Func<Object> make)
		{
			Object asset;
			if (!loaded.TryGetValue(key, out asset))
			{
				asset = loaded[key] = make();
			}
			return asset;
		}

		internal static void Reset() { loaded.Clear(); }
	}
}
