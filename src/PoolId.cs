/// <summary>
/// Seven pool keys, numbered 0 to 6 in declaration order.
/// </summary>
public enum PoolId
{
	FloatingText,
	ButterflyTrail,
	NormalTileExplosion,
	LineDestroyer,
	SelectionSegment,
	ColorBombArrow,
	LineDestroyerEffect,
}
