/// <summary>
/// Two playback modes for an animation: play through once, or repeat.
/// </summary>
public enum AnimStyle
{
	ONE_TIME,
	LOOP
}
