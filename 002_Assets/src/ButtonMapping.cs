/// <summary>
/// Holds four direction strings, one each for up, down, left and right.
/// </summary>
public struct ButtonMapping
{
	public string up;
	public string down;
	public string left;
	public string right;
}
