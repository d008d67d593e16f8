// Stand-in for the Unity engine: AudioClip, a sound asset; only its length is kept.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		float seconds = 1f;

		public float length { get { return seconds; } }
	}
}
