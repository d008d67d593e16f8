// Stand-in for the SmartLocalization plugin: the game only has `using SmartLocalization;`, so the namespace just has to exist.
namespace SmartLocalization
{
	internal static class Placeholder
	{
	}
}
