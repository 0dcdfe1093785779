using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The game's services through their stand-ins: achievements and leaderboards on GameCircle through MSDK, the analytics
// events, the info console in admin mode.
public class ServicesTests : GameTest
{
	/// <summary>
	/// xUnit builds a fresh instance for each test, so this runs before every test.
	/// </summary>
	public ServicesTests()
	{
		// The SDK's statics outlive a test.
		MSDK.TrackedEvents.Clear();
		MSDK.ReportedAchievements.Clear();
		MSDK.SubmittedScores.Clear();
		// Emptied so a later copy can be told apart from what an earlier test left.
		GUIUtility.systemCopyBuffer = "";
		// So does the play time counted at a quit.
		MSDKTracking.totalTimePlayed = System.TimeSpan.Zero;
		MSDKTracking.SessionPlaytime = System.TimeSpan.Zero;
	}

	static MSDK.TrackedEvent LastEvent(string name)
	{
		return MSDK.TrackedEvents.FindLast(e => e.name == name);
	}

	[Fact]
	public void AnAchievementIsReachedSavedAndReportedOnce()
	{
		RunFrames(20);
		// As Ufo does on each hit: the tenth hit reaches HIT_UFOS.
		for (int i = 0; i < 10; i++)
		{
			AchievementManager.Instance.IncrementTrackingField(AchievementManager.TrackingField.HitUfoCount, 1f);
		}
		// Seventy frames let the report reach MSDK.
		RunFrames(70);

		MSDK.msdk_UserAchievement reported = Assert.Single(MSDK.ReportedAchievements);
		Assert.Equal("rabbids_achievement_hit_ufos", reported.achievementId);
		Assert.Equal(100f, reported.percentComplete);
		Assert.Equal(MSDK.msdk_NetworkId.GAMECIRCLE, reported.networkId);
		Assert.Equal(1, PlayerPrefs.GetInt("achievement_HIT_UFOS"));
		Assert.Equal("rabbids_achievement_hit_ufos", LastEvent(MSDKTracking.FE_ACHIEVEMENTS).parameters["AchievementID"]);

		AchievementManager.Instance.IncrementTrackingField(AchievementManager.TrackingField.HitUfoCount, 1f);
		// The eleventh hit is still tracked, but the achievement is not reported again.
		RunFrames(300);
		Assert.Single(MSDK.ReportedAchievements);
		Assert.Equal(11f, PlayerPrefs.GetFloat("tracking_HitUfoCount"));
	}

	[Fact]
	public void ABetterTrackedValueGoesToItsLeaderboard()
	{
		RunFrames(20);
		// As FlyingRabbid does on a new highest speed of the flight.
		AchievementManager.Instance.TrackField(AchievementManager.TrackingField.Speed, 120.7f, true);
		// A lower value does not replace the pending 120.7.
		AchievementManager.Instance.TrackField(AchievementManager.TrackingField.Speed, 80f, true);
		Assert.Empty(MSDK.SubmittedScores);

		// as GameState does at the end of a throw
		LeaderBoardManager.Instance.SubmitPendingScores();
		MSDK.SubmittedScore score = Assert.Single(MSDK.SubmittedScores);
		Assert.Equal("rabbids_leaderboard_topspeed", score.leaderboardId);
		// 120.7 is submitted as 120, cut down rather than rounded to 121.
		Assert.Equal(120L, score.score);
	}

	[Fact]
	public void TheSessionEventsCarryTheirFields()
	{
		// the play time starts at the splash's end and is counted at the quit
		ToTitleScreen();
		Assert.Equal("00:00:00", LastEvent(MSDKTracking.FE_START_SESSION).parameters["GlobalPlaytime"]);
		PlayerLoop.Quit();
		MSDK.TrackedEvent stop = LastEvent(MSDKTracking.FE_STOP_SESSION);
		Assert.NotEqual("00:00:00", stop.parameters["GlobalPlaytime"]);
		Assert.NotEqual("00:00:00", stop.parameters["SessionPlaytime"]);
		Assert.Equal(Options.s_coins.ToString(), stop.parameters["PlayerCoins"]);
		Assert.Contains("NbStoreVisit", stop.parameters.Keys);
	}

	[Fact]
	public void F2OpensTheInfoConsoleInAdminMode()
	{
		GameObject.Find("Game").GetComponent<Main>().AdminMode = true;
		RunFrames(20);
		// The console's Copy button, in its window at the right of the screen (GUI y from the top).
		Tap(900, 720 - 147);
		Assert.Equal("", GUIUtility.systemCopyBuffer);

		Key(KeyCode.F2);
		Tap(900, 720 - 147);
		Assert.Contains("[Trackings]", GUIUtility.systemCopyBuffer);
		Assert.Contains("START_SESSION", GUIUtility.systemCopyBuffer);
		Assert.Contains("[SystemInfos]", GUIUtility.systemCopyBuffer);
	}
}
