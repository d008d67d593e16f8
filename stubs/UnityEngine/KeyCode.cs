// Stand-in for the Unity engine: KeyCode, keyboard keys (Unity's values).
namespace UnityEngine
{
	public enum KeyCode
	{
		Escape = 27
	}
}
