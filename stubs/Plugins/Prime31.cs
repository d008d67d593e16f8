// Stand-in for the Prime31 native plugins: the game only has `using Prime31;`, so the namespace just has to exist.
namespace Prime31
{
	internal static class Placeholder
	{
	}
}
