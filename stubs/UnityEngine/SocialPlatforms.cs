// Stand-in for the Unity engine: the UnityEngine.SocialPlatforms namespace, named in a using only.
namespace UnityEngine.SocialPlatforms
{
	internal static class NamespacePlaceholder
	{
	}
}
