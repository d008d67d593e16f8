// Stand-in for the Unity engine: Animator and AnimatorStateInfo; the state is the last one asked for.
namespace UnityEngine
{
	public class Animator : Behaviour
	{
		string state = "Idle";

		public float speed = 1f;

		/// <summary>Setting a bool true enters the state of that name; clearing it goes back to "Idle".</summary>
		public void SetBool(string name, bool value)
		{
			if (value)
			{
				state = name;
			}
			else if (state == name)
			{
				state = "Idle";
			}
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
