// Stand-in for the Unity engine: LayerMask, layer names from the project settings (ProjectSettings/Layers.txt).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public struct LayerMask
	{
		static Dictionary<string, int> layers;

		/// <summary>-1 for a name the project does not define.</summary>
		public static int NameToLayer(string layerName)
		{
			if (layers == null)
			{
				layers = new Dictionary<string, int>();
				foreach (string line in File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "ProjectSettings", "Layers.txt")))
				{
					string[] parts = line.Trim().Split(new[] { ' ' }, 2);
					if (parts.Length == 2)
					{
						layers[parts[1].Trim()] = int.Parse(parts[0]);
					}
				}
			}
			int layer;
			return layers.TryGetValue(layerName, out layer) ? layer : -1;
		}
	}
}
