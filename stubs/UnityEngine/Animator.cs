// Stand-in for the Unity engine: Animator and AnimatorStateInfo; parameters are kept, the state is the last one asked for.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		Dictionary<string, bool> bools = new Dictionary<string, bool>();
		string state = "Idle";

		public float speed = 1f;

		/// <summary>Setting a bool true enters the state of that name; clearing it goes back to "Idle".</summary>
		public void SetBool(string name, bool value)
		{
			bools[name] = value;
			if (value)
			{
				state = name;
			}
			else if (state == name)
			{
				state = "Idle";
			}
		}

		public bool GetBool(string name)
		{
			bool value;
			return bools.TryGetValue(name, out value) && value;
		}

		public void SetTrigger(string name) { state = name; }

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(state); }
	}

	public struct AnimatorStateInfo
	{
		readonly string state;

		internal AnimatorStateInfo(string state) { this.state = state; }

		public bool IsName(string name) { return state == name; }
	}
}
