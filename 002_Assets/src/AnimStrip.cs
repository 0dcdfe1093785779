public struct AnimStrip
{
	public int frameCount; // number of frames
	public int loops; // number of loops
	public AnimStyle animStyle; // animation style (loop or one time)
	public FFrame[] frames; // frames in the animation
	public int[] frameTime; // time between frames
}
