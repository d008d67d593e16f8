// Stand-in for the Unity engine: coroutines and the yield instructions they wait on.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	/// <summary>A running routine: a stack of enumerators (a yielded IEnumerator runs nested) and what it waits on.</summary>
	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		internal readonly string methodName;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool done;
		internal int yieldFrame;
		internal double resumeAt;
		internal bool endOfFrame;
		internal Coroutine waitingFor;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			this.owner = owner;
			this.methodName = methodName;
			stack.Push(routine);
		}

		/// <summary>Resumed after Update: yields of null and of elapsed WaitForSeconds from an earlier frame.</summary>
		internal bool Due
		{
			get { return !endOfFrame && waitingFor == null && yieldFrame < EngineLoop.frame && resumeAt <= Time.now + 1e-5; }
		}

		internal void Advance()
		{
			while (!done)
			{
				IEnumerator top = stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					Messages.Report(e);
					Finish();
					return;
				}
				if (done)
				{
					return;
				}
				if (!moved)
				{
					stack.Pop();
					if (stack.Count == 0)
					{
						Finish();
						return;
					}
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator)
				{
					stack.Push((IEnumerator)y);
					continue;
				}
				Coroutine other = y as Coroutine;
				if (other != null && other.done)
				{
					continue;
				}
				waitingFor = other;
				endOfFrame = y is WaitForEndOfFrame;
				resumeAt = y is WaitForSeconds ? Time.now + ((WaitForSeconds)y).seconds : 0.0;
				yieldFrame = EngineLoop.frame;
				return;
			}
		}

		void Finish()
		{
			done = true;
			foreach (Coroutine c in EngineLoop.coroutines.ToArray())
			{
				if (c.waitingFor == this && !c.done)
				{
					c.waitingFor = null;
					c.Advance();
				}
			}
		}
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}
}
