// Stand-in for the Unity engine: the player loop, run by the host one frame at a time.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class EngineLoop
	{
		internal sealed class Invocation
		{
			internal readonly MonoBehaviour owner;
			internal readonly string method;
			internal readonly double due;
			internal readonly int frame;

			internal Invocation(MonoBehaviour owner, string method, double due, int frame)
			{
				this.owner = owner;
				this.method = method;
				this.due = due;
				this.frame = frame;
			}
		}

		public static float FrameTime = 1f / 30f;
		/// <summary>Builds a scene's start objects; called by LoadScene and at the end of a frame after Application.LoadLevel.</summary>
		public static Action<string> SceneBuilder;
		public static Action<string> UrlOpened;
		public static Action Quitted;
		public static bool QuitRequested;
		public static string CurrentScene;

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		internal static readonly List<Tuple<Object, double>> destroys = new List<Tuple<Object, double>>();
		static readonly List<string> sceneOrder = new List<string>();
		internal static string pendingLevel;
		internal static int frame;

		public static IEnumerable<GameObject> LiveObjects
		{
			get { return objects.Where(o => !o.destroyed).ToArray(); }
		}

		/// <summary>Forgets every object and all engine state; the host's callbacks and FrameTime are kept.</summary>
		public static void Reset(string persistentDataPath)
		{
			foreach (GameObject go in objects)
			{
				go.destroyed = true;
				foreach (Component c in go.components)
				{
					c.destroyed = true;
				}
			}
			objects.Clear();
			behaviours.Clear();
			coroutines.Clear();
			invokes.Clear();
			destroys.Clear();
			sceneOrder.Clear();
			pendingLevel = null;
			frame = 0;
			CurrentScene = null;
			QuitRequested = false;
			Time.now = 0.0;
			Time.timeScale = 1f;
			Random.Seed(0);
			Input.Reset();
			Screen.Reset();
			Resources.Reset();
			Application.Reset(persistentDataPath);
			PlayerPrefs.Load();
		}

		/// <summary>Destroys every object not kept with DontDestroyOnLoad, builds the scene, then sends OnLevelWasLoaded.</summary>
		public static void LoadScene(string name)
		{
			pendingLevel = null;
			foreach (GameObject go in objects.ToArray())
			{
				if (!go.destroyed && go.transform.parent == null && !go.keepOnLoad)
				{
					DestroyNow(go);
				}
			}
			Prune();
			if (!sceneOrder.Contains(name))
			{
				sceneOrder.Add(name);
			}
			CurrentScene = name;
			if (SceneBuilder != null)
			{
				SceneBuilder(name);
			}
			// The argument here is the scene's place in first-load order, unlike Unity, which
			// passes the scene's build index.
			SendToAll("OnLevelWasLoaded", sceneOrder.IndexOf(name));
		}

		/// <summary>Sends the message to every behaviour on an active object.</summary>
		public static void SendToAll(string message, object arg)
		{
			foreach (MonoBehaviour b in behaviours.ToArray())
			{
				if (!b.destroyed && b.gameObject.activeInHierarchy)
				{
					Messages.Send(b, message, arg);
				}
			}
		}

		public static void Run(float seconds)
		{
			int frames = (int)Math.Ceiling(seconds / FrameTime - 1e-3);
			for (int i = 0; i < frames; i++)
			{
				Step();
			}
		}

		/// <summary>One frame: Start, FixedUpdate, Update, Invoke and coroutines, LateUpdate, end-of-frame coroutines, destroys, a pending load.</summary>
		public static void Step()
		{
			frame++;
			for (int i = 0; i < behaviours.Count; i++)
			{
				StartIfDue(behaviours[i]);
			}
			// FixedUpdate runs once per frame here, unlike Unity, which runs it on its own fixed
			// timestep, zero or more times a frame.
			UpdatePass("FixedUpdate");
			UpdatePass("Update");
			foreach (Invocation v in invokes.ToArray())
			{
				if (v.frame < frame && v.due <= Time.now + 1e-5)
				{
					invokes.Remove(v);
					if (!v.owner.destroyed)
					{
						Messages.Call(v.owner, v.method);
					}
				}
			}
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (!c.done && (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy))
				{
					c.done = true;
				}
				if (!c.done && c.Due)
				{
					c.Advance();
				}
			}
			UpdatePass("LateUpdate");
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (!c.done && c.endOfFrame)
				{
					c.endOfFrame = false;
					c.Advance();
				}
			}
			for (Tuple<Object, double> d = NextDestroy(); d != null; d = NextDestroy())
			{
				destroys.Remove(d);
				DestroyNow(d.Item1);
			}
			if (pendingLevel != null)
			{
				LoadScene(pendingLevel);
			}
			Input.EndFrame();
			Time.now += Time.deltaTime;
			Prune();
		}

		static Tuple<Object, double> NextDestroy()
		{
			return destroys.FirstOrDefault(d => d.Item2 <= Time.now + 1e-5);
		}

		static bool Runs(MonoBehaviour b)
		{
			return !b.destroyed && b.enabled && b.awoken && b.gameObject.activeInHierarchy;
		}

		static void StartIfDue(MonoBehaviour b)
		{
			if (!b.started && Runs(b))
			{
				b.started = true;
				System.Collections.IEnumerator routine = Messages.Call(b, "Start") as System.Collections.IEnumerator;
				if (routine != null)
				{
					b.StartCoroutine(routine);
				}
			}
		}

		static void UpdatePass(string message)
		{
			int count = behaviours.Count;
			for (int i = 0; i < count; i++)
			{
				MonoBehaviour b = behaviours[i];
				if (Runs(b) && Messages.Find(b.GetType(), message, 0) != null)
				{
					StartIfDue(b);
					if (Runs(b))
					{
						Messages.Call(b, message);
					}
				}
			}
		}

		static void Prune()
		{
			objects.RemoveAll(o => o.destroyed);
			behaviours.RemoveAll(b => b.destroyed);
			coroutines.RemoveAll(c => c.done);
		}

		internal static void Register(Component c)
		{
			MonoBehaviour b = c as MonoBehaviour;
			if (b != null)
			{
				behaviours.Add(b);
			}
		}

		internal static void Awake(Component c)
		{
			MonoBehaviour b = c as MonoBehaviour;
			if (b != null && !b.awoken && !b.destroyed)
			{
				b.awoken = true;
				Messages.Call(b, "Awake");
			}
		}

		/// <summary>After an object's activity may have changed: wakes what came alive, stops the coroutines of what went inactive.</summary>
		internal static void ActiveChanged(GameObject go, bool was)
		{
			// Activity changes send no OnEnable or OnDisable here, unlike Unity; going active only
			// wakes the tree, and going inactive only stops coroutines.
			if (!go.live || go.activeInHierarchy == was)
			{
				return;
			}
			if (was)
			{
				foreach (MonoBehaviour b in go.GetComponentsInChildren<MonoBehaviour>(true))
				{
					b.StopAllCoroutines();
				}
			}
			else
			{
				AwakeTree(go);
			}
		}

		internal static void AwakeTree(GameObject go)
		{
			foreach (MonoBehaviour b in go.GetComponentsInChildren<MonoBehaviour>())
			{
				if (b.gameObject.activeInHierarchy)
				{
					Awake(b);
				}
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if ((object)obj == null || obj.destroyed)
			{
				return;
			}
			GameObject go = obj as GameObject;
			Component component = obj as Component;
			if (go != null)
			{
				if (!go.live)
				{
					return;
				}
				Component[] all = go.GetComponentsInChildren<Component>(true);
				foreach (Component c in all)
				{
					// Only OnDestroy is sent, and only to awoken behaviours; Unity first sends
					// OnDisable to enabled behaviours on active objects.
					SendOnDestroy(c);
				}
				go.transform.SetParentKeepLocal(null);
				foreach (Component c in all)
				{
					c.destroyed = true;
					c.gameObject.destroyed = true;
				}
			}
			else if (component != null)
			{
				if (component is Transform || !component.gameObject.live)
				{
					return;
				}
				SendOnDestroy(component);
				component.destroyed = true;
				component.gameObject.components.Remove(component);
			}
			else
			{
				obj.destroyed = true;
			}
		}

		static void SendOnDestroy(Component c)
		{
			MonoBehaviour b = c as MonoBehaviour;
			if (b != null && b.awoken)
			{
				b.StopAllCoroutines();
				Messages.Call(b, "OnDestroy");
			}
		}
	}
}
