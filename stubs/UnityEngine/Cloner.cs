// Stand-in for the Unity engine: Instantiate, the deep copy of a GameObject tree.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	internal static class Cloner
	{
		/// <summary>The copy is a live root named "(Clone)", at the given or the original's world place; Awake runs once it is whole.</summary>
		internal static Object Clone(Object original, Tuple<Vector3, Quaternion> place)
		{
			if ((object)original == null)
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			GameObject root = original as GameObject;
			if ((object)root == null && original is Component)
			{
				root = ((Component)original).gameObject;
			}
			if ((object)root == null)
			{
				Object asset = original.ShallowCopy();
				asset.name = original.name + "(Clone)";
				return asset;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			List<Component> sources = new List<Component>();
			GameObject copy = CopyTree(root, null, map, sources);
			foreach (Component c in sources)
			{
				Serialization.CopyComponent(c, (Component)map[c], map);
			}
			copy.name = root.name + "(Clone)";
			copy.transform.localPosition = place != null ? place.Item1 : root.transform.position;
			copy.transform.localRotation = place != null ? place.Item2 : root.transform.rotation;
			foreach (Transform t in copy.GetComponentsInChildren<Transform>(true))
			{
				t.gameObject.live = true;
				EngineLoop.objects.Add(t.gameObject);
				foreach (Component c in t.gameObject.components)
				{
					EngineLoop.Register(c);
				}
			}
			EngineLoop.AwakeTree(copy);
			return original is Component ? map[original] : copy;
		}

		static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<Component> sources)
		{
			GameObject copy = new GameObject(src.name, false);
			copy.layer = src.layer;
			copy.SetActiveQuiet(src.activeSelf);
			Transform t = copy.transform;
			t.localPosition = src.transform.localPosition;
			t.localRotation = src.transform.localRotation;
			t.localScale = src.transform.localScale;
			t.SetParentKeepLocal(parent);
			map[src] = copy;
			map[src.transform] = t;
			foreach (Component c in src.components)
			{
				if (!(c is Transform))
				{
					Component n = (Component)Activator.CreateInstance(c.GetType(), true);
					n.owner = copy;
					copy.components.Add(n);
					map[c] = n;
					sources.Add(c);
				}
			}
			foreach (Transform child in src.transform.children)
			{
				CopyTree(child.gameObject, t, map, sources);
			}
			return copy;
		}
	}
}
