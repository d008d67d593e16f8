// Stand-in for the Unity engine: SpriteRenderer, draws a sprite tinted by a colour.
namespace UnityEngine
{
	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;

		internal override Vector3 LocalSize() { return sprite != null ? sprite.bounds.size : Vector3.zero; }
	}
}
