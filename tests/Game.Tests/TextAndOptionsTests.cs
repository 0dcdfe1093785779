using Xunit;

public class TextAndOptionsTests : PlayerTest
{
	[Fact]
	public void StringsComeInTheCurrentLanguageByIdAndByABuiltName()
	{
		try
		{
			Strings.currentLanguage = Language.En;
			Assert.Equal("Exit", Strings.get(StringID.EXIT));
			Assert.Equal("Earth", Strings.get("PLANET_EARTH"));
			Strings.currentLanguage = Language.Fr;
			Assert.Equal("Quitter", Strings.get(StringID.EXIT));
			Assert.Equal(Strings.get(StringID.SOLAR_SYSTEM_1), Strings.get((StringID)109));
			Assert.Contains("%x", Strings.get(StringID.SHOP_UPGRADES_LEVEL));
		}
		finally
		{
			// The language is static, so it is set back to English even when an assertion fails;
			// otherwise later tests would read French text.
			Strings.currentLanguage = Language.En;
		}
	}

	// The rest of the saved options goes through the same save and load as the title's sound and music (MenuTests).
	[Fact]
	public void ABestRaceTimeIsKeptForItsSystemAndSpendingStopsAtNoCoins()
	{
		Options.load();
		Options.setBestRaceTimeForLevel(42, 2);
		Assert.Equal(42, Options.getBestRaceTimeForLevel(2));
		Options.AddCoins(120, false, false);
		// 120 coins followed by -500 stops at 0 instead of going to -380.
		Options.AddCoins(-500, false, true);
		Assert.Equal(0, Options.s_coins);
	}
}
