// Stand-in for the Unity engine: Texture and Texture2D, image assets (blank here).
namespace UnityEngine
{
	public class Texture : Object
	{
	}

	public class Texture2D : Texture
	{
	}
}
