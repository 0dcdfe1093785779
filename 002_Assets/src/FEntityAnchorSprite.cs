/// <summary>
/// Pairs an anchor id with an FSpriteEngine reference.
/// </summary>
public struct FEntityAnchorSprite
{
	public int anchorId;
	public FSpriteEngine engine;
}
