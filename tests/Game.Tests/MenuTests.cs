using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.StandIn;
using Xunit;

/// <summary>
/// The main menu's jobs, from the start through the pages and popups on taps: daily bonus,
/// quick play, pick a stunt, buy a stunt, stage and car class, goals, collection,
/// tips and lessons; and the rules under them.
/// </summary>
public class MenuTests
{
	/// <summary>A new run of the game: the top page's once-a-session popups and the rate timer start
	/// again, and the stunt page opens on the first group.</summary>
	static string Start(string folder = null)
	{
		foreach (string flag in new[] { "s_NagShown", "s_TipShown", "s_StigRewardsShown" })
		{
			typeof(NewTopMenuPage).GetField(flag, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
		}
		PlayerProgress.ratethisapptimer = 0;
		folder = TestGame.ToMainMenu(folder);
		StuntGroupsBar.SetGroupToShow(0);
		return folder;
	}

	/// <summary>Starts and closes the tip of the day, which a session's first visit shows.</summary>
	static string ToTopPage(string folder = null)
	{
		folder = Start(folder);
		Assert.True(Shows("Tip of the day"));
		Tap("back");
		return folder;
	}

	static void Tap(string what)
	{
		Assert.True(Host.NuiScreen.Tap(what), what + " is not on the screen:\n" + string.Join("\n", Host.NuiScreen.Describe()));
		Engine.Run(0.5f);
	}

	static bool Shows(string text)
	{
		return Host.NuiScreen.Describe().Any(line => line.Contains(" text \"" + text + "\"") && !line.Contains("offscreen"));
	}

	static string Saved(string folder, string key)
	{
		return File.ReadAllLines(Path.Combine(folder, "playerprefs.txt")).First(line => line.Contains("\t" + key + "\t")).Split('\t')[2];
	}

	[Fact]
	public void QuickPlayShowsANewPlayerTheLessonsThenTakesThemToTheFirstGoalInTheGarage()
	{
		ToTopPage();
		Tap("play button");
		Assert.True(Shows("Distance stunts"));
		Tap("next");
		Assert.True(Shows("The stunt screen"));
		Tap("next");
		Assert.True(Shows("Steering") && Shows("Tilt") && Shows("Touch") && Shows("Choose how you steer in Settings, Controls."));

		Tap("play");
		Assert.Equal(0, Game.comp.selectedGoal);
		Assert.Equal(Game.GameState.Garage, Game.comp.GetGameState());
		Assert.Equal(Game.GarageScene, Engine.LoadedLevelName);
	}

	[Fact]
	public void PickingAStuntOpensItsStagesAndALockedStuntCannotBePicked()
	{
		ToTopPage();
		Tap("STUNTS");
		Assert.True(Shows("CAR FOOTBALL"));
		Assert.False(StuntDataManager.IsStuntOpen(2, 0));
		Assert.False(Host.NuiScreen.Tap("CAR FOOTBALL"));
		// Stunt 3's pro bronze opens the last of the chain.
		Assert.False(StuntDataManager.IsStuntOpen(12, 0));
		PlayerProgress.SetCurrentPersonalBest(3, 3, 4000, true);
		Assert.True(new uint[] { 2, 8, 10, 11, 12 }.All(stunt => StuntDataManager.IsStuntOpen(stunt, 0)));

		Tap("Play");
		Assert.Equal(0u, Game.comp.selectedStunt);
		Assert.True(Shows("LONG JUMP") && Shows("Novice"));
	}

	[Fact]
	public void AStuntBoughtForNutsOrDollarsCostsTheTablesPriceAndIsSaved()
	{
		string folder = ToTopPage();
		PlayerProgress.SetEverythingOpen(1);
		int nuts = PlayerProgress.GetStigCoins();
		int dollars = PlayerProgress.GetStigDollars();
		Tap("STUNTS");
		Tap("" + StuntDataManager.GetStuntCost(2));
		Tap("BUY");
		Tap("" + StuntDataManager.GetStuntCost(3));
		Tap("BUY");

		Assert.Equal(StuntDataManager.StuntCostType.Coins, StuntDataManager.GetStuntCostType(2));
		Assert.Equal(StuntDataManager.StuntCostType.Dollars, StuntDataManager.GetStuntCostType(3));
		Assert.Equal("" + (nuts - StuntDataManager.GetStuntCost(2)), Saved(folder, "PP.Coins"));
		Assert.Equal("" + (dollars - StuntDataManager.GetStuntCost(3)), Saved(folder, "PP.Dollars"));
		TestGame.ToMainMenu(folder);
		Assert.Equal(1, PlayerProgress.GetHasPlayerBoughtStunt(2));
		Assert.Equal(1, PlayerProgress.GetHasPlayerBoughtStunt(3));
	}

	[Fact]
	public void TheStageAndClassChosenAreWhatGameLoads()
	{
		string folder = ToTopPage();
		Tap("STUNTS");
		Tap("Play");
		Tap("stage 1 button");
		Assert.Equal(Game.GameState.Stunt, Game.comp.GetGameState());
		Assert.Equal(new uint[] { 0, 0, 0 }, new[] { Game.comp.selectedStunt, Game.comp.selectedChallenge, Game.comp.selectedCar });

		// The pro stage is played with a class the player picks, here on the free time trial.
		ToTopPage(folder);
		PlayerProgress.SetEverythingOpen(1);
		Tap("STUNTS");
		Tap("Free");
		Tap("pro button");
		Assert.True(Shows("CHOOSE A CAR CLASS"));
		Tap("SPORTS");
		Assert.Equal(new uint[] { 1, 3, 1 }, new[] { Game.comp.selectedStunt, Game.comp.selectedChallenge, Game.comp.selectedCar });
		Assert.Equal(Game.GarageScene, Engine.LoadedLevelName);
		Assert.Equal(1, PlayerProgress.GetHasPlayerBoughtStunt(1));
	}

	[Fact]
	public void TheGoalsPageListsTheGoalsWhoseConditionsPassAndPlaysOneInTheGarage()
	{
		string folder = ToTopPage();
		for (int goal = 0; goal < 4; goal++)
		{
			PlayerProgress.SetHasBeatenGoal(goal);
		}
		ToTopPage(folder);
		Tap("MORE");
		Tap("challenges button");
		Assert.True(Shows("LOB IT"));
		Assert.False(Shows("STEADY HANDS"));

		Tap("PLAY");
		Assert.Equal(4, Game.comp.selectedGoal);
		Assert.Equal(new uint[] { 7, 0, 2 }, new[] { Game.comp.selectedStunt, Game.comp.selectedChallenge, Game.comp.selectedCar });
		Assert.Equal(Game.GarageScene, Engine.LoadedLevelName);
	}

	[Fact]
	public void AGoalIsShownOnceItsConditionsPassAndUntilItIsBeaten()
	{
		TestGame.ToMainMenu();
		Assert.Equal(new[] { 0 }, Goals.GetActiveGoals());
		PlayerProgress.SetCurrentPersonalBest(0, 0, 2500, true);
		Assert.Equal(new[] { 0, 1 }, Goals.GetActiveGoals());
		PlayerProgress.SetHasBeatenGoal(0);
		PlayerProgress.SetHasBeatenGoal(1);
		Assert.Empty(Goals.GetActiveGoals());
		PlayerProgress.SetCurrentPersonalBest(4, 0, 600, true);
		Assert.Equal(new[] { 2 }, Goals.GetActiveGoals());
		for (int goal = 2; goal < 6; goal++)
		{
			PlayerProgress.SetHasBeatenGoal(goal);
		}
		Assert.Equal(new[] { 19 }, Goals.GetActiveGoals());
	}

	[Fact]
	public void TheCollectionShowsEachClassesChassisWithTheirStars()
	{
		ToTopPage();
		PlayerProgress.SetPlayerOwnsCarPart("ID_supercar", 2);
		Tap("MORE");
		Tap("collection button");
		Assert.True(Shows("Hatchback") && Shows("1/15") && Shows("4/15"));

		Tap("Sports");
		Assert.True(Shows("Roadster"));
		Tap("ID_supercar");
		Assert.True(Shows("Supercar"));
	}

	[Fact]
	public void ANewDayOpensTheWelcomeBackPopupAndPaysTheDailyBonus()
	{
		string folder = ToTopPage();
		DateTime now = DateTime.Now;
		PlayerProgress.SetLastPlayDate(365 * now.Year + now.DayOfYear - 1);
		int nuts = PlayerProgress.GetStigCoins();

		Start(folder);
		int bonus = RewardHandler.GetTodaysCoinsReward(1);
		Assert.True(Shows("Daily reward") && Shows("Day 2 rewards") && Shows("x" + bonus));
		Assert.Equal("" + (nuts + bonus), Saved(folder, "PP.Coins"));
	}

	[Fact]
	public void ALaterVisitPromotesTheStigRewardsWhichLeadToTheStunts()
	{
		ToTopPage();
		for (uint stage = 0; stage < 4; stage++)
		{
			PlayerProgress.SetCurrentPersonalBest(0, stage, 6000, true);
		}
		// Back from a stunt: the front end loads again, in the same session.
		BroadcastManager.comp.QueueBroadcast(new StuntBroadcast(StuntBroadcast.Content.ExitToMainMenu));
		Engine.Run(2f);
		Assert.True(Shows("New stunt"));
		// The same bronze brings the rate prompt (a native dialog): put off.
		Assert.True(StandIn.NativeDialogs.Answer("Later"));

		// The promoted stunt (config StigRewardsType) is shown in its group.
		Tap("GO THERE NOW");
		Assert.True(Shows("CAR BASKETBALL"));
	}
}
