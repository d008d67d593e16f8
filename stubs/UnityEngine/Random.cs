// Stand-in for the Unity engine: Random, one shared generator the engine loop reseeds so runs repeat.
namespace UnityEngine
{
	public static class Random
	{
		static System.Random generator = new System.Random(0);

		internal static void Seed(int seed) { generator = new System.Random(seed); }

		/// <summary>An int in [min, max); min when max is not above min.</summary>
		public static int Range(int min, int max) { return max > min ? generator.Next(min, max) : min; }

		/// <summary>A float in [min, max], both ends included.</summary>
		public static float Range(float min, float max)
		{
			return min + (max - min) * (float)(generator.Next(0, 16777217) / 16777216.0);
		}
	}
}
