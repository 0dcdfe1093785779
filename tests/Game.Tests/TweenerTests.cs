/*
 * Checks FTweener's timing and easing, mostly with a fixed step of 0.25 s, so each update is
 * exactly a quarter of a one-second tween. FixedStep builds such a tweener, and Step runs updates
 * and then reads a tween's x. The tests cover the delay, the linear, in_quad and ease_out_back
 * curves, a mirrored tween, a full tweener returning -1, and stepping by frame time.
 */
using UnityEngine;
using Xunit;

public class TweenerTests : PlayerTest
{
	static FTweener FixedStep(int max)
	{
		FTweener tweener = new FTweener(max);
		tweener.useFixedTimestep(true);
		tweener.setTweenerTimestep(0.25f);
		return tweener;
	}

	static float Step(FTweener tweener, int id, int updates)
	{
		for (int i = 0; i < updates; i++)
		{
			tweener.update();
		}
		return tweener.getTweenValue(id).x;
	}

	[Fact]
	public void WaitsOutTheDelayThenEasesToTheEnd()
	{
		FTweener tweener = FixedStep(4);
		int linear = tweener.addTween(TweenStyle.linear, Vector3.zero, new Vector3(10f, 0f, 0f), 1f, 0.5f);
		int quad = tweener.addTween(TweenStyle.in_quad, Vector3.zero, new Vector3(10f, 0f, 0f), 1f, 0f);
		int back = tweener.addTween(TweenStyle.ease_out_back, Vector3.zero, new Vector3(10f, 0f, 0f), 1f, 0f);

		Step(tweener, linear, 1);
		Assert.True(tweener.m_tweens[linear].delay > 0f);
		// The 0.5 s delay takes two steps: 0.25 is left after the first and none after the second,
		// so the value is still 0.
		Assert.Equal(0f, Step(tweener, linear, 1));
		Assert.True(tweener.m_tweens[linear].delay <= 0f);
		// Two more steps put the tween 0.5 s in, giving 10 * 0.5 = 5. The in_quad tween, which has
		// no delay, has had all four of its steps and ended.
		Assert.Equal(5f, Step(tweener, linear, 2));
		Assert.Equal(10f, tweener.getTweenValue(quad).x, 4);
		Assert.False(tweener.m_tweens[quad].alive);
		Assert.True(tweener.m_tweens[linear].alive);
		Assert.Equal(10f, Step(tweener, linear, 2));
		Assert.False(tweener.m_tweens[linear].alive);

		tweener.removeAllTweens();
		quad = tweener.addTween(TweenStyle.in_quad, Vector3.zero, new Vector3(10f, 0f, 0f), 1f, 0f);
		back = tweener.addTween(TweenStyle.ease_out_back, Vector3.zero, new Vector3(10f, 0f, 0f), 1f, 0f);
		// in_quad at t = 0.5 gives 10 * 0.5² = 2.5. One more step puts ease_out_back at t = 0.75,
		// where it is past its end value.
		Assert.Equal(2.5f, Step(tweener, quad, 2), 4);
		Assert.True(Step(tweener, back, 1) > 10f);
	}

	[Fact]
	public void AMirroredTweenPlaysBackToItsStart()
	{
		FTweener tweener = FixedStep(1);
		int id = tweener.addTween(TweenStyle.linear, Vector3.zero, new Vector3(8f, 0f, 0f), 1f, 0f);
		tweener.setTweenMirror(id);

		Assert.Equal(-1, tweener.addTween(TweenStyle.linear, Vector3.zero, Vector3.one, 1f, 0f));
		// Four steps reach 8, then the mirror plays back: two steps give 4, and two more give 0,
		// where the tween ends.
		Assert.Equal(8f, Step(tweener, id, 4));
		Assert.Equal(4f, Step(tweener, id, 2));
		Assert.True(tweener.m_tweens[id].alive);
		Assert.Equal(0f, Step(tweener, id, 2));
		Assert.False(tweener.m_tweens[id].alive);
	}

	[Fact]
	public void WithoutAFixedTimestepItAdvancesByTheFrameTime()
	{
		FTweener tweener = new FTweener(1);
		int id = tweener.addTween(TweenStyle.linear, Vector3.zero, new Vector3(1f, 0f, 0f), 1f, 0f);
		RunFrames(1);
		tweener.update();
		// Going from 0 to 1 over one second makes one frame's value equal to that frame's
		// deltaTime.
		Assert.Equal(Time.deltaTime, tweener.getTweenValue(id).x, 5);
	}
}
