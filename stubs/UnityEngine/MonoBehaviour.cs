// Stand-in for the Unity engine: MonoBehaviour, the base of the game's scripts.
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool awoken;
		internal bool started;

		/// <summary>Runs the routine to its first yield at once; null (with an error) when the object is inactive.</summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Start(routine, null);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			return Start(Messages.Send(this, methodName, null) as IEnumerator, methodName);
		}

		Coroutine Start(IEnumerator routine, string methodName)
		{
			if (routine == null)
			{
				return null;
			}
			if (!gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine(this, routine, methodName);
			EngineLoop.coroutines.Add(c);
			c.Advance();
			return c;
		}

		/// <summary>Stops the coroutines started by that name.</summary>
		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine c in EngineLoop.coroutines)
			{
				if (c.owner == this && c.methodName == methodName)
				{
					c.done = true;
				}
			}
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine c in EngineLoop.coroutines)
			{
				if (c.owner == this)
				{
					c.done = true;
				}
			}
		}

		public void Invoke(string methodName, float time)
		{
			EngineLoop.invokes.Add(new EngineLoop.Invocation(this, methodName, Time.now + time, EngineLoop.frame));
		}

		public void CancelInvoke(string methodName)
		{
			EngineLoop.invokes.RemoveAll(i => i.owner == this && i.method == methodName);
		}
	}
}
