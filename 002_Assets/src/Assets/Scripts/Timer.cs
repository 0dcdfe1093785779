/*
 * Sums frame durations into one shared static total until reset zeroes it.
 */
using UnityEngine;

public static class Timer
{
	private static float s_timerValue;

	public static float TimerValue => s_timerValue;

	public static void reset()
	{
		s_timerValue = 0f;
	}

	public static void update()
	{
		// Calling this twice in one frame counts that frame twice.
		s_timerValue += Time.deltaTime;
	}
}
