// Stand-in for the Unity engine: LineRenderer, a line through points (kept, not drawn).
namespace UnityEngine
{
	public class LineRenderer : Renderer
	{
		Vector3[] positions = new Vector3[2];
		float startWidth = 1f;
		float endWidth = 1f;

		public void SetVertexCount(int count)
		{
			Vector3[] copy = new Vector3[count];
			System.Array.Copy(positions, copy, System.Math.Min(count, positions.Length));
			positions = copy;
		}

		public void SetPosition(int index, Vector3 position)
		{
			positions[index] = position;
		}

		public void SetWidth(float start, float end)
		{
			startWidth = start;
			endWidth = end;
		}
	}
}
