/// <summary>
/// Five alignment choices: left, right, top, bottom and center.
/// </summary>
public enum FAlign
{
	LEFT,
	RIGHT,
	TOP,
	BOTTOM,
	CENTER
}
