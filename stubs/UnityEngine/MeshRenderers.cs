// Stand-in for the Unity engine: MeshRenderer, SkinnedMeshRenderer and TrailRenderer, renderers with nothing of their own here.
namespace UnityEngine
{
	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
	}

	public class TrailRenderer : Renderer
	{
	}
}
