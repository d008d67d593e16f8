// Stand-in for the Unity engine: PlayerPrefs, kept in persistentDataPath/playerprefs.txt ("key<TAB>value" lines).
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static readonly Dictionary<string, int> ints = new Dictionary<string, int>();

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.txt"); } }

		public static int GetInt(string key)
		{
			int value;
			return ints.TryGetValue(key, out value) ? value : 0;
		}

		/// <summary>Written to the file at once.</summary>
		public static void SetInt(string key, int value)
		{
			ints[key] = value;
			Directory.CreateDirectory(Application.persistentDataPath);
			// Unity keeps changes in memory and writes them on PlayerPrefs.Save or at quit.
			File.WriteAllLines(FilePath, ints.Select(p => p.Key + "\t" + p.Value));
		}

		internal static void Load()
		{
			ints.Clear();
			if (File.Exists(FilePath))
			{
				foreach (string line in File.ReadAllLines(FilePath))
				{
					int tab = line.LastIndexOf('\t');
					if (tab > 0)
					{
						ints[line.Substring(0, tab)] = int.Parse(line.Substring(tab + 1));
					}
				}
			}
		}
	}
}
