// Stand-in for the Unity engine: Sprite, a 2D image asset (blank here, 1x1 world units).
namespace UnityEngine
{
	public class Sprite : Object
	{
		/// <summary>Centred on the pivot, flat in z.</summary>
		public Bounds bounds { get { return new Bounds(Vector3.zero, new Vector3(1f, 1f, 0f)); } }
	}
}
