/*
 * Checks FSoundEngine's slot quotas and cleanup. Built with two one-shot slots and one loop slot,
 * it refuses a third one-shot and a second loop with -1, frees finished one-shots on update, and
 * keeps a paused sound alive.
 */
using UnityEngine;
using Xunit;

public class SoundEngineTests : PlayerTest
{
	[Fact]
	public void KeepsToItsOneShotAndLoopQuotasAndFreesFinishedSounds()
	{
		FSoundEngine engine = new FSoundEngine(new GameObject("Sounds"), 2, 1);
		AudioClip clip = new AudioClip { length = 0.5f };

		Assert.True(engine.playSound(clip, 1f, false) >= 0);
		Assert.True(engine.playSound(clip, 1f, false) >= 0);
		Assert.Equal(-1, engine.playSound(clip, 1f, false));
		Assert.True(engine.playSound(clip, 1f, true) >= 0);
		Assert.Equal(-1, engine.playSound(clip, 1f, true));

		RunFrames(30);
		engine.update();

		Assert.Equal(0, engine.m_soundsAlive);
		Assert.Equal(1, engine.m_loopSoundsAlive);
		int paused = engine.playSound(clip, 1f, false);
		Assert.True(paused >= 0);

		// a paused sound is kept until resumed
		engine.pauseSound(paused);
		// This wait is longer than the one that freed the one-shots, yet the paused sound must
		// still be alive after it.
		RunFrames(60);
		engine.update();
		Assert.True(engine.m_sounds[paused].alive);
		engine.resumeSound(paused);
		Assert.True(engine.m_sounds[paused].channel.isPlaying);
	}
}
