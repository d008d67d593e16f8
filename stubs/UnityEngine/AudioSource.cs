// Stand-in for the Unity engine: AudioSource, plays a clip (nothing is heard; the playing state is kept).
namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		bool playing;

		public AudioClip clip;
		public bool loop;
		public float volume = 1f;

		public bool isPlaying { get { return playing; } }

		public void Play() { playing = clip != null; }
		public void Stop() { playing = false; }
		public void Pause() { playing = false; }

		public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
		{
		}
	}
}
