/*
 * Drives the game from its start to the main menu and checks the loaded tables, the daily day
 * counter, progress saved between runs, and the config and text parsers. TestGame.ToMainMenu
 * returns the data folder it used, and passing that folder back starts again over the same saved
 * prefs. Today() builds the day number that GetLastPlayDate is compared with, so subtracting one
 * from it stands for the day before.
 */
using System;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>
/// The data load, the daily start, the saved progress, and the rules under them.
/// </summary>
public class DataTests
{
	static int Today()
	{
		DateTime now = DateTime.Now;
		// The number rises by one from each day to the next within a year, so Today() - 1 is the
		// day before and Today() - 2 is a two-day gap.
		return 365 * now.Year + now.DayOfYear;
	}

	[Fact]
	public void TheStartParsesEveryTable()
	{
		// A fresh start with no folder given, so every table is loaded from the shipped data.
		TestGame.ToMainMenu();

		Assert.Equal("0", Game.comp.textFiles.dataVersion);
		Assert.True(Dravevia.ConfigHandler.KeyExists("timeBetweenRateThisAppPopUps"));
		Assert.Equal("Play", Dravevia.TextHandler.GetString("playMess"));
		// The stunts that the medal totals count are all in the table.
		Assert.Equal(StuntDataManager.GetTotalNumberOfAvailableStunts(), StuntDataManager.GetTotalNumberOfStunts());
		// Stunt 0's scene is reused on the next lines to check that chassis 0 is allowed on that
		// track.
		Assert.Equal("Track_LongJump", StuntDataManager.GetScene(0));
		Assert.Equal("ID_pickup", CarPartData.FindIDforCarPart(CarPartData.carpartType.T_Chassis, CarPartData.vehicleClasses.C_Utility, 0));
		Assert.True(StuntCarPartDataManager.IsChassisTypeAllowed(StuntDataManager.GetScene(0), 0, 0));
		Assert.NotNull(StuntCarPartRecommended.FindRecommendedForStuntStageAndCar(0, 0, 0));
		Assert.True(Goals.GetNumberofGoals() > 0);
		// GetString returns "@@@@" for a key the text file lacks, as the last test shows, so this
		// checks that the hard ad's title key resolves to real text.
		Assert.NotEqual("@@@@", Dravevia.TextHandler.GetString(HardAds.GetHardAdTitletext(0)));
		Assert.True(RewardHandler.GetTodaysCoinsReward(0) > 0);
		Assert.True(RewardHandler.GetThresholdOnViewerReward(0) > 0);
		Assert.True(VFtoXP.GetTotalNumXPlevels() > 1);
		Assert.True(ExchangeData.NumInstances("Buy_Permits") > 0);
		Assert.NotNull(IdToSceneMap.GetScene("ID_whitevan"));
		Assert.True(Engage.instance.GetNumProducts() > 0);
		Assert.NotEmpty(StigStore.instance.items);
		Assert.NotNull(STWData.textAsset);
		// The menus play the theme.
		Assert.Equal(MusicPlayer.Track.Theme, MusicPlayer.comp.currentTrack);
		Assert.True(MusicPlayer.comp.GetComponent<AudioSource>().isPlaying);
	}

	[Fact]
	public void ADayAfterTheLastPlayMovesTheDayCounterOnAndWelcomesTheDayAfterThatStartsAgain()
	{
		string folder = TestGame.ToMainMenu();
		// The first start stamps today as the last play date and keeps the counter at 0, so there
		// is no day gap and no welcome popup.
		Assert.Equal(Today(), PlayerProgress.GetLastPlayDate());
		Assert.Equal(0, PlayerProgress.GetTodaysDayNum());
		Assert.False(MainMenu.comp.canShowWelcomePopupBox);

		PlayerProgress.SetTodaysDayNum(3);
		PlayerProgress.SetLastPlayDate(Today() - 1);
		// Zeroes the rate timer, as a new run of the game would.
		PlayerProgress.ratethisapptimer = 0;
		TestGame.ToMainMenu(folder);
		// The last play was yesterday with the counter at 3, so this start moves it to 4 and the
		// welcome popup shows day 4's coin reward as "x<coins>".
		Assert.Equal(4, PlayerProgress.GetTodaysDayNum());
		Assert.Equal(Today(), PlayerProgress.GetLastPlayDate());
		Assert.Contains(Host.NuiScreen.Describe(), line => line.Contains("\"x" + RewardHandler.GetTodaysCoinsReward(4) + "\""));

		// A two-day gap resets the counter to 0 instead of moving it on.
		PlayerProgress.SetLastPlayDate(Today() - 2);
		TestGame.ToMainMenu(folder);
		Assert.Equal(0, PlayerProgress.GetTodaysDayNum());
	}

	[Fact]
	public void ProgressSavedInOneRunIsThereInTheNext()
	{
		string folder = TestGame.ToMainMenu();
		PlayerProgress.SetStigCoins(1234);
		PlayerProgress.SetPlayerOwnsCarPart("ID_muscleV8", 2);
		// A frame passes so the changed values reach the folder's saved prefs before the restart
		// reads them.
		Engine.Frame();

		// Loading from a new empty folder gives other values, which shows the coins come from the
		// folder and not from memory.
		Host.Start.Setup(TestGame.NewDataFolder());
		PlayerProgress.Load();
		Assert.NotEqual(1234, PlayerProgress.GetStigCoins());

		TestGame.ToMainMenu(folder);
		Assert.Equal(1234, PlayerProgress.GetStigCoins());
		Assert.Equal(2, PlayerProgress.AtWhatLevelDoesPlayerOwnCarPart("ID_muscleV8"));
		Assert.Contains(Host.NuiScreen.Describe(), line => line.Contains("\"1234\""));
	}

	[Fact]
	public void AConfigValueIsReadByColumnAndAMissingTextShowsAMarker()
	{
		Engine.Reset();
		// Lines starting with // are skipped, and fields are tab separated with the key first.
		// GetFloat("hTilt", 0) reads column 0 (0.5), GetInt("hTilt", 1) reads column 1 (2), and
		// GetString with no column reads "value".
		Dravevia.ConfigHandler.Init(Engine.CreateTextAsset("config", "// comment\nhTilt\t0.5\t2\nname\tvalue\n"));
		Assert.Equal(0.5f, Dravevia.ConfigHandler.GetFloat("hTilt", 0));
		Assert.Equal(2, Dravevia.ConfigHandler.GetInt("hTilt", 1));
		Assert.Equal("value", Dravevia.ConfigHandler.GetString("name"));
		Assert.False(Dravevia.ConfigHandler.KeyExists("missing"));

		// The heading row names the language columns, and choosing FRENCH makes helloMess give its
		// second column.
		Dravevia.TextHandler.SetUpTextFile(Engine.CreateTextAsset("TGtext", "langageheadingsMess\tENGLISH\tFRENCH\t2\nhelloMess\tHello\tBonjour\n"), "FRENCH");
		Assert.Equal("Bonjour", Dravevia.TextHandler.GetString("helloMess"));
		Assert.Equal("@@@@", Dravevia.TextHandler.GetString("nosuchMess"));
	}
}
