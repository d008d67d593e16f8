// Stand-in for the Unity engine: Gizmos (editor drawing) and RenderSettings (scene lighting); values kept, nothing drawn.
namespace UnityEngine
{
	public static class Gizmos
	{
		public static Color color;

		public static void DrawLine(Vector3 from, Vector3 to)
		{
		}

		public static void DrawWireCube(Vector3 center, Vector3 size)
		{
		}
	}

	public static class RenderSettings
	{
		public static Color ambientLight;
	}
}
