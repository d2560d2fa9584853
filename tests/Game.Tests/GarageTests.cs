using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using Type = CarPartData.carpartType;

/// <summary>
/// Build a car from parts, buy or upgrade a part, the garage's info popups, leave
/// the garage; and the rules under them: parts opened by XP level or viewers, the stat deltas
/// shown, a goal's fixed parts.
/// </summary>
public class GarageTests
{
	static bool Shows(string text)
	{
		return NuiScreen.Describe().Any(l => l.Contains("\"" + text + "\""));
	}

	static int Count(string sprite)
	{
		return NuiScreen.Describe().Count(l => l.Contains(sprite));
	}

	static void Tap(string textOrName)
	{
		Assert.True(NuiScreen.Tap(textOrName), textOrName);
		Engine.Run(0.5f);
	}

	/// <summary>From the start through the menus to the garage of the first stunt's first stage,
	/// which the stage button opens once the stage has a bronze.</summary>
	static string ToGarage()
	{
		string folder = TestGame.ToMainMenu();
		PlayerProgress.SetCurrentPersonalBest(0, 0, 2500, true);
		// The first visit of a run shows the tip of the day.
		NuiScreen.Tap("back");
		Engine.Run(0.5f);
		Tap("STUNTS");
		Tap("Play");
		Tap("stage 1 button");
		Engine.Run(1);
		Assert.Equal(Game.GarageScene, Engine.LoadedLevelName);
		return folder;
	}

	/// <summary>Shows a location's parts and buys the one with this price.</summary>
	static void Buy(int location, string price)
	{
		Tap("location " + location);
		Tap(price);
		Tap("buy button");
	}

	[Fact]
	public void TheClassChassisAndAPartAtEachLocationAreBuiltOntoTheCar()
	{
		ToGarage();
		Assert.Equal("ID_hatchback", Car.comp.carBody.id);
		Assert.Equal(4, Car.go.GetComponentsInChildren<CarWheel>(true).Length);

		// XP level 2 opens every location.
		PlayerProgress.SetStigCoins(5000);
		PlayerProgress.SetXPPoints(60);
		Buy(5, "300");
		Buy(6, "300");
		Buy(7, "600");
		Buy(8, "300");
		Buy(0, "300");

		CarAddOns on = Car.comp.addOns;
		Assert.Equal(new[] { "ID_bubblecar", "ID_roofrack", "ID_frontprop", "ID_luggage", "ID_bumperbars" },
			new[] { Car.comp.carBody.id, on.top.id, on.front.id, on.back.id, on.sides.id });
		Assert.Equal(Car.comp.locators.m_SideRight.transform, on.sides.bits[1].transform.parent);
		Assert.Equal(4, Car.go.GetComponentsInChildren<CarWheel>(true).Length);
	}

	[Fact]
	public void AnUpgradeIsPaidAndSavedAShortfallOpensTheTopUpAndALockedLocationSaysWhy()
	{
		string folder = ToGarage();
		Tap("Upgrade");
		Tap("buy button");
		Assert.Equal(400, PlayerProgress.GetStigCoins());
		Assert.Equal(1, PlayerProgress.AtWhatLevelDoesPlayerOwnCarPart("ID_compact1000"));
		string prefs = File.ReadAllText(Path.Combine(folder, "playerprefs.txt"));
		Assert.Contains("PP.Coins\t400", prefs);
		Assert.Contains("ID_compact1000%3A1", prefs);

		// Level 2 costs 200, level 3 costs 300: the 200 left fall short.
		Tap("Upgrade");
		Tap("buy button");
		Tap("Upgrade");
		Tap("buy button");
		Assert.Equal(200, PlayerProgress.GetStigCoins());
		Assert.True(Shows("NOT ENOUGH NUTS"));

		Tap("CANCEL");
		Tap("back button");
		Tap("location 7");
		Assert.True(Shows("REACH XP LEVEL 3 TO OPEN THIS OPTION"));
	}

	[Fact]
	public void PropertyHelpAndTheCollectionEachOpenTheirPopup()
	{
		ToGarage();
		Tap("element 5/icon");
		Assert.True(Shows("Viewer appeal: how much the viewers like your car."));
		Tap("back");
		Buy(0, "300");
		Assert.True(Shows("BUBBLE CAR / Acquired"));
		Assert.True(Shows("2/15"));
	}

	[Fact]
	public void AFailedTryAtTheExpertStageInTheSportsCarLeadsToTheUpgradeLesson()
	{
		TestGame.ToMainMenu();
		PlayerProgress.SetCurrentPersonalBest(0, 0, 2500, true);
		PlayerProgress.SetCurrentPersonalBest(0, 1, 3500, true);
		NuiScreen.Tap("back");
		Engine.Run(0.5f);
		Tap("STUNTS");
		Tap("Play");
		Assert.True(Shows("Sports"));
		TestGame.Do("tap stage 3 button;wait 12;tap PLAY;wait 4;trigger OutOfBounds Car;wait 6;tap Continue;wait 2;tap GARAGE;wait 2");
		Tap("Upgrade");
		Tap("buy button");
		Assert.True(Shows("Part upgraded!"));
		Tap("OK");
		Assert.True(Shows("Watch how the vehicle properties change."));
	}

	[Fact]
	public void ABoughtGearboxIsFittedAndUseFitsTheOtherAgain()
	{
		ToGarage();
		Buy(2, "300");
		Assert.Equal("ID_compactclose", GarageBackend.comp.currentPartDataSet.gearboxData.IDstring);
		Assert.True(Shows("108"));
		Tap("Use");
		Assert.Equal("ID_compactmanual", GarageBackend.comp.currentPartDataSet.gearboxData.IDstring);
		Assert.True(Shows("104"));
		Assert.Equal(0, PlayerProgress.WhichGearboxSelected[0, 0]);
	}

	[Fact]
	public void PlayLoadsTheTrackWithTheCarSavedAndBackReturnsToTheStages()
	{
		string folder = ToGarage();
		Tap("back");
		Assert.Equal(Game.FrontEndScene, Engine.LoadedLevelName);
		Tap("stage 1 button");
		Engine.Run(1);

		Buy(1, "300");
		Assert.StartsWith("0,0,", PlayerPrefs.GetString("PP.Car.0"));
		Tap("PLAY");
		Engine.Run(1);
		Assert.Equal("Track_LongJump", Engine.LoadedLevelName);
		Assert.Contains("PP.Car.0\t0%2C1%2C", File.ReadAllText(Path.Combine(folder, "playerprefs.txt")));
	}

	[Fact]
	public void PartsOpenedByXpLevelOrViewersComeWithThemAndABuyShowsTheStatChanges()
	{
		ToGarage();
		// The electric motor opens at XP level 4 (shown as 5): its panel only tells of it.
		Tap("Level 5");
		Assert.True(Shows("ELECTRIC MOTOR"));
		Assert.False(NuiScreen.Tap("buy button"));
		Tap("back button");
		PlayerProgress.SetPartstobeownedonXPLevel(3);
		Assert.Null(GarageBackend.comp.GetPartOwnershipLevel(Type.T_Engine, 2));
		PlayerProgress.SetPartstobeownedonXPLevel(4);
		Assert.Equal(0, GarageBackend.comp.GetPartOwnershipLevel(Type.T_Engine, 2));
		PlayerProgress.SetViewers(4999);
		Assert.False(PlayerProgress.DoesPlayerOwnCarPart("ID_minicoupe"));
		PlayerProgress.SetViewers(5000);
		Assert.True(PlayerProgress.DoesPlayerOwnCarPart("ID_minicoupe"));

		// The bubble car beside the hatchback: less drag and more appeal are good, more weight bad.
		Tap("location 0");
		Tap("300");
		Assert.True(Shows("-3") && Shows("+60") && Shows("+15"));
		Assert.Equal(2, Count("UpgradeStarGood"));
		Assert.Equal(1, Count("UpgradeStarBad"));
	}

	[Fact]
	public void AGoalsFixedPartsAreBuiltAndCannotBeChanged()
	{
		TestGame.ToMainMenu();
		Game.comp.selectedGoal = 0;
		BroadcastManager.comp.QueueBroadcast(new MainMenuBroadcast(MainMenuBroadcast.Content.OpenGarage));
		Engine.Run(2);

		GarageBackend garage = GarageBackend.comp;
		Assert.Equal(new[] { "ID_hatchback", "ID_turbo1600" }, new[] { Car.comp.carBody.id, garage.currentPartDataSet.engineData.IDstring });
		Assert.True(garage.IsPartAllowed(Type.T_Engine, 1));
		Assert.False(garage.IsPartAllowed(Type.T_Engine, 0));
		Assert.Equal(1, garage.GetPartOwnershipLevel(Type.T_Engine, 1));
		Tap("Info");
		Assert.True(Shows("1.6 TURBO ENGINE"));
		Assert.False(NuiScreen.Tap("buy button"));
		Assert.Equal(0, PlayerProgress.WhichEngineSelected[0, 0]);
	}
}
