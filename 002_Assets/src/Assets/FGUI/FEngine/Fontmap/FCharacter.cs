/// <summary>
/// Holds one glyph's atlas rectangle, drawing offsets and horizontal pen advance.
/// </summary>
public class FCharacter
{
    public int x;
    public int y;
    public int width;
    public int height;
    public int offsetX;
    public int offsetY;
    public int xAdvance;
}
