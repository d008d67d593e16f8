// Stand-in for the Unity engine: 2D colliders, boxes that Physics2D.Raycast finds points in.
namespace UnityEngine
{
	public class Collider2D : Behaviour
	{
		internal virtual bool Contains(Vector2 point) { return false; }
	}

	public sealed class BoxCollider2D : Collider2D
	{
		public Vector2 size { get; set; } = new Vector2(1f, 1f);

		/// <summary>The box around the object's world position, scaled by lossyScale; rotation is ignored.</summary>
		internal override bool Contains(Vector2 point)
		{
			Vector3 scale = transform.lossyScale, p = transform.position;
			float hw = System.Math.Abs(size.x * scale.x) / 2f, hh = System.Math.Abs(size.y * scale.y) / 2f;
			return point.x >= p.x - hw && point.x <= p.x + hw && point.y >= p.y - hh && point.y <= p.y + hh;
		}
	}
}
