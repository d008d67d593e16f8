// Stand-in for the Unity engine: TextAnchor and TextAlignment, how a TextMesh lays out its text.
namespace UnityEngine
{
	public enum TextAnchor
	{
		UpperLeft,
		MiddleLeft,
		MiddleCenter,
		MiddleRight
	}

	public enum TextAlignment
	{
		Left,
		Center,
		Right
	}
}
