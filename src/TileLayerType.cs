/// <summary>
/// Cell codes of a tutorial layer: NoTile is a free cell, Path1..Path10 the pointer path
/// (LevelData.TUTORIAL_PATH_START..TUTORIAL_PATH_END).
/// </summary>
public enum TileLayerType
{
	NoTile = 0,
	Path1 = 37,
	Path2,
	Path3,
	Path4,
	Path5,
	Path6,
	Path7,
	Path8,
	Path9,
	Path10,
}
