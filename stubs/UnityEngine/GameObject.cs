// Stand-in for the Unity engine: GameObject, a node of the scene with its components.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		/// <summary>False for prefab templates: they get no messages and are not found until instantiated.</summary>
		internal bool live;
		internal bool keepOnLoad;
		bool selfActive = true;
		Transform t;

		public GameObject(string name) : this(name, true) { }

		internal GameObject(string name, bool live)
		{
			this.name = name;
			this.live = live;
			t = new Transform();
			t.owner = this;
			components.Add(t);
			if (live)
			{
				EngineLoop.objects.Add(this);
			}
		}

		public Transform transform { get { return t; } }
		public GameObject gameObject { get { return this; } }
		public int layer;
		public bool activeSelf { get { return selfActive; } }
		public bool activeInHierarchy { get { return selfActive && (t.parent == null || t.parent.gameObject.activeInHierarchy); } }
		public bool active { get { return activeInHierarchy; } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }

		/// <summary>Turning on wakes (Awake) what became active; turning off stops the coroutines below.</summary>
		public void SetActive(bool value)
		{
			if (selfActive == value)
			{
				return;
			}
			bool was = activeInHierarchy;
			selfActive = value;
			EngineLoop.ActiveChanged(this, was);
		}

		internal void SetActiveQuiet(bool value) { selfActive = value; }

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.owner = this;
			components.Add(c);
			if (live)
			{
				EngineLoop.Register(c);
				if (activeInHierarchy)
				{
					EngineLoop.Awake(c);
				}
			}
			return c;
		}

		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
			{
				if (type.IsInstanceOfType(c))
				{
					return c;
				}
			}
			return null;
		}

		/// <summary>Depth first from this object, over active objects only.</summary>
		public T GetComponentInChildren<T>() where T : Component
		{
			if (activeInHierarchy)
			{
				T c = GetComponent<T>();
				if (c != null)
				{
					return c;
				}
			}
			foreach (Transform child in t.children)
			{
				T c = child.gameObject.GetComponentInChildren<T>();
				if (c != null)
				{
					return c;
				}
			}
			return null;
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : Component
		{
			List<T> found = new List<T>();
			Collect(found, includeInactive);
			return found.ToArray();
		}

		void Collect<T>(List<T> found, bool includeInactive) where T : Component
		{
			if (includeInactive || activeInHierarchy)
			{
				foreach (Component c in components)
				{
					if (c is T)
					{
						found.Add((T)c);
					}
				}
			}
			foreach (Transform child in t.children)
			{
				child.gameObject.Collect(found, includeInactive);
			}
		}

		/// <summary>Calls the method of that name on every MonoBehaviour here, with value when it takes one argument.</summary>
		public void SendMessage(string methodName, object value = null)
		{
			foreach (Component c in components.ToArray())
			{
				MonoBehaviour b = c as MonoBehaviour;
				if (b != null)
				{
					Messages.Send(b, methodName, value);
				}
			}
		}

		/// <summary>By name over the live active objects, or by a "a/b" path (a leading "/" for a root).</summary>
		public static GameObject Find(string name)
		{
			string first, rest = null;
			bool rootOnly = name.StartsWith("/");
			if (rootOnly)
			{
				name = name.Substring(1);
			}
			int slash = name.IndexOf('/');
			if (slash >= 0)
			{
				first = name.Substring(0, slash);
				rest = name.Substring(slash + 1);
			}
			else
			{
				first = name;
			}
			foreach (GameObject go in EngineLoop.objects)
			{
				if (go.destroyed || go.name != first || (rootOnly && go.t.parent != null))
				{
					continue;
				}
				GameObject target = go;
				if (rest != null)
				{
					Transform child = go.t.Find(rest);
					target = child != null ? child.gameObject : null;
				}
				if (target != null && target.activeInHierarchy)
				{
					return target;
				}
			}
			return null;
		}
	}
}
