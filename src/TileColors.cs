/// <summary>
/// Tile colours; the values index colour arrays, Orange..Blue being 1..5.
/// </summary>
public enum TileColors
{
	None = 0,
	Orange = 1,
	Red = 2,
	Purple = 3,
	Green = 4,
	Blue = 5,
	Dont_Care = None,
}
