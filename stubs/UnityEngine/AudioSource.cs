// Stand-in for the Unity engine: AudioSource, plays a clip (nothing is heard; the playing state is kept).
namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		bool playing;

		public AudioClip clip;
		public bool loop;

		public bool isPlaying { get { return playing; } }

		public void Play() { playing = clip != null; }
		public void Stop() { playing = false; }
		public void Pause() { playing = false; }

		/// <summary>As in Unity: a "One shot audio" object plays the clip there and is destroyed once it is over.</summary>
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
		{
			GameObject go = new GameObject("One shot audio");
			go.transform.position = position;
			AudioSource source = go.AddComponent<AudioSource>();
			source.clip = clip;
			source.Play();
			Destroy(go, clip.length);
		}
	}
}
