// Stand-in for the Unity engine: Physics2D point picking and its RaycastHit2D.
namespace UnityEngine
{
	public struct RaycastHit2D
	{
		internal RaycastHit2D(Collider2D collider) { this.collider = collider; }

		public Collider2D collider { get; }
	}

	public static class Physics2D
	{
		/// <summary>Picks at origin only (the game casts with a zero direction): the enabled collider on an active object
		/// whose world box holds the point, the lowest world z first.</summary>
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance)
		{
			Collider2D best = null;
			float bestZ = 0f;
			foreach (GameObject go in EngineLoop.objects)
			{
				foreach (Component c in go.components)
				{
					Collider2D collider = c as Collider2D;
					if (collider != null && collider.enabled && !go.destroyed && go.activeInHierarchy && collider.Contains(origin))
					{
						float z = go.transform.position.z;
						if (best == null || z < bestZ)
						{
							best = collider;
							bestZ = z;
						}
					}
				}
			}
			return new RaycastHit2D(best);
		}
	}
}
