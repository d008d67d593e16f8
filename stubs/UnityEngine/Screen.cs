// Stand-in for the Unity engine: Screen, the size the host sets (landscape by default).
namespace UnityEngine
{
	public static class Screen
	{
		/// <summary>
		/// Settable here; in Unity, width and height are read-only and change through
		/// Screen.SetResolution.
		/// </summary>
		public static int width { get; set; } = 1280;
		public static int height { get; set; } = 768;
		public static bool autorotateToPortrait = true;
		public static bool autorotateToPortraitUpsideDown = true;
		public static bool autorotateToLandscapeLeft = true;
		public static bool autorotateToLandscapeRight = true;

		public static ScreenOrientation orientation
		{
			get { return width >= height ? ScreenOrientation.LandscapeLeft : ScreenOrientation.Portrait; }
		}

		internal static void Reset()
		{
			width = 1280;
			height = 768;
			autorotateToPortrait = autorotateToPortraitUpsideDown = autorotateToLandscapeLeft = autorotateToLandscapeRight = true;
		}
	}
}
