// Stand-in for the Unity engine: Time, a fixed step per frame so runs repeat exactly.
namespace UnityEngine
{
	public static class Time
	{
		/// <summary>Scaled seconds since the start, kept in double so long runs stay exact.</summary>
		internal static double now;

		public static float timeScale = 1f;
		public static float time { get { return (float)now; } }
		public static float deltaTime { get { return EngineLoop.FrameTime * timeScale; } }
		public static float smoothDeltaTime { get { return deltaTime; } }
	}
}
