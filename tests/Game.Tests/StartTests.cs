/*
 * Checks the game's opening. The splash is still up after 100 frames and gives way to
 * MainMenuState by 160 with no input, and a tap at screen centre skips it within three frames. The
 * start object's AdcolonyMain must carry its configured ids and be the target of AdColony's
 * video-finished callback.
 */
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
	[Fact]
	public void TheSplashGivesWayToTheTitleScreenWithoutInput()
	{
		RunFrames(100);
		Assert.IsType<SplashState>(MenuState);
		RunFrames(60);
		Assert.IsType<MainMenuState>(MenuState);
	}

	[Fact]
	public void VideoAdsAreSetUpFromTheStartObjectsAdColonySettings()
	{
		RunFrames(2);
		AdcolonyMain ads = AdcolonySettings.main;
		Assert.Same(ads, GameObject.Find("Main").GetComponent<AdcolonyMain>());
		Assert.Equal("1.0", Ui.Field<string>(ads, "version"));
		Assert.Equal("app-rabbids-space", Ui.Field<string>(ads, "appId"));
		Assert.Equal("zone-video-1", Ui.Field<string>(ads, "zoneId1"));
		Assert.Equal("zone-v4vc", Ui.Field<string>(ads, "v4vcId"));
		Assert.Same(ads, AdColony.OnVideoFinished.Target);
	}

	[Fact]
	public void ATapDuringTheSplashSkipsToTheTitleScreen()
	{
		RunFrames(10);
		Tap(640, 360);
		RunFrames(3);
		Assert.IsType<MainMenuState>(MenuState);
	}
}
