// Stand-in for the Unity engine: Behaviour, a component that can be switched off.
namespace UnityEngine
{
	public class Behaviour : Component
	{
		public bool enabled { get; set; } = true;
	}
}
