/// <summary>
/// Holds four integer crop amounts, one per side, all set together by the constructor.
/// </summary>
public struct FCrop
{
    public int cropLeft;
    public int cropRight;
    public int cropTop;
    public int cropBottom;

    public FCrop(int left, int right, int top, int bottom)
    {
        cropLeft = left;
        cropRight = right;
        cropTop = top;
        cropBottom = bottom;
    }
}
