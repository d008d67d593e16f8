// Stand-in for the Unity engine: Sprite, a 2D image asset; only its size in world units is kept.
namespace UnityEngine
{
	public class Sprite : Object
	{
		Vector2 worldSize = Vector2.one;

		/// <summary>Width and height in world units at scale 1; a blank sprite is 1x1.</summary>
		public Vector2 size
		{
			get { return worldSize; }
			set { worldSize = value; }
		}

		/// <summary>Centred on the pivot, flat in z.</summary>
		public Bounds bounds { get { return new Bounds(Vector3.zero, new Vector3(worldSize.x, worldSize.y, 0f)); } }
	}
}
