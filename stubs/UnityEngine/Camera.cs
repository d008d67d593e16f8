// Stand-in for the Unity engine: Camera, orthographic, with Unity's screen/viewport/world maths.
namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		public float orthographicSize { get; set; } = 5f;
		public float depth { get; set; }
		public int cullingMask { get; set; } = -1;
		/// <summary>The viewport rect, in fractions of the screen.</summary>
		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

		/// <summary>The enabled camera on an active object named "Main Camera", else the first enabled camera.</summary>
		public static Camera main
		{
			get
			{
				Camera first = null;
				foreach (GameObject go in EngineLoop.objects)
				{
					if (go.destroyed || !go.activeInHierarchy)
					{
						continue;
					}
					Camera c = go.GetComponent<Camera>();
					if (c != null && c.enabled)
					{
						if (go.name == "Main Camera")
						{
							return c;
						}
						if (first == null)
						{
							first = c;
						}
					}
				}
				return first;
			}
		}

		float HalfHeight { get { return orthographicSize; } }

		/// <summary>The aspect of the camera's pixel rect, as Unity computes it.</summary>
		float HalfWidth { get { return orthographicSize * (rect.width * Screen.width) / (rect.height * Screen.height); } }

		/// <summary>Pixels from the screen's bottom left; z is the distance in front of the camera.</summary>
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			float vx = (position.x - rect.x * Screen.width) / (rect.width * Screen.width);
			float vy = (position.y - rect.y * Screen.height) / (rect.height * Screen.height);
			Vector3 local = new Vector3((vx * 2f - 1f) * HalfWidth, (vy * 2f - 1f) * HalfHeight, position.z);
			return transform.position + transform.rotation * local;
		}

		/// <summary>(0,0) at the bottom left of the camera's rect, (1,1) at the top right; z is the distance in front.</summary>
		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			return new Vector3(local.x / (2f * HalfWidth) + 0.5f, local.y / (2f * HalfHeight) + 0.5f, local.z);
		}
	}
}
