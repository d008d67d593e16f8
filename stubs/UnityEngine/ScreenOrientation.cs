// Stand-in for the Unity engine: ScreenOrientation, the way the screen is held.
namespace UnityEngine
{
	public enum ScreenOrientation
	{
		Portrait = 1,
		LandscapeLeft = 3
	}
}
