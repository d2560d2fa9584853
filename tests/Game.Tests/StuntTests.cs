using System.IO;
using System.Linq;
using Host;
using UnityEngine.StandIn;
using Xunit;

/// <summary>
/// Play a stunt of each kind to a measured result, pause, restart and exit, the
/// scoreboard and the end-of-stunt popup, medals, rewards, XP and viewers saved, a level
/// pass; and the rules under them: each kind's measure, the medal thresholds by stage, the
/// permit a play spends.
/// </summary>
public class StuntTests
{
	static bool Shows(string text)
	{
		return NuiScreen.Describe().Any(l => l.Contains("\"" + text + "\""));
	}

	/// <summary>Host commands, as typed at the start program.</summary>
	static void Do(string commands)
	{
		foreach (string command in commands.Split(';'))
		{
			Assert.Empty(Commands.Run(command));
		}
	}

	/// <summary>From the start to the stunt's track as the stage select sends it there, with
	/// the progress set up first if need be.</summary>
	static string ToStunt(uint stunt, uint stage, uint car, System.Action setUp = null)
	{
		string folder = TestGame.ToMainMenu();
		if (setUp != null)
		{
			setUp();
		}
		Game.comp.selectedStunt = stunt;
		Game.comp.selectedChallenge = stage;
		Game.comp.selectedCar = car;
		BroadcastManager.comp.QueueBroadcast(new MainMenuBroadcast(MainMenuBroadcast.Content.OpenStunt));
		Engine.Run(3);
		Assert.Equal(StuntDataManager.GetScene((int)stunt), Engine.LoadedLevelName);
		return folder;
	}

	[Fact]
	public void TheFirstLongJumpFromTheMenusIsMeasuredScoredAndSpendsAPermit()
	{
		string folder = TestGame.ToMainMenu();
		// The first visit of a run shows the tip of the day.
		NuiScreen.Tap("back");
		Do("tap STUNTS;tap Play;tap stage 1 button;wait 12");
		Assert.Equal("Track_LongJump", Engine.LoadedLevelName);
		// The permit is spent as the stunt starts; the HUD shows it going as the lights start.
		Assert.True(Shows("NOVICE TARGET: 20.00 METRES") && Shows("x5"));
		Assert.Equal(1, PlayerProgress.GetTotalRacePermitsUsed());
		Do("tap PLAY;wait 4");
		Assert.True(StuntHUD.GetStartLightStage() >= 3);
		Assert.True(Shows("x4"));
		Assert.True(Shows("accelerator"));

		Do("place Car 0 0.5 45;trigger StartTrigger Car;place Car 0 3 80;wait 0.5");
		Assert.True(Shows("30.00"));
		Do("place Car 0 3 95;trigger EndTrigger Car;wait 12");
		Assert.True(Shows("45.00 METRES") && Shows("Gold medal!"));
		Assert.Equal(4500, PlayerProgress.GetCurrentPersonalBest(0, 0));
		Assert.Contains("PP.Best\t4500%2C", File.ReadAllText(Path.Combine(folder, "playerprefs.txt")));
	}

	/// <summary>Each kind on its Novice stage (stunt 0 on Rookie), the car of a class it allows,
	/// driven by the host's commands: the result shown, and the least score it must be.</summary>
	[Theory]
	[InlineData(0u, 1u, 0u, "place Car 0 0.5 45;trigger StartTrigger Car;place Car 0 3 95;trigger EndTrigger Car", "45.00 METRES", 4500)]
	[InlineData(0u, 1u, 0u, "trigger OutOfBounds Car", "FAILED", 0)]
	[InlineData(1u, 0u, 0u, "collide Cone1 Car;collide Cone1 Car;trigger EndTrigger Car", "Gold medal!", 500)]
	[InlineData(1u, 0u, 0u, "collide Barrel Car", "FAILED", 0)]
	[InlineData(2u, 0u, 0u, "collide Ball Car;trigger Goal Ball", "Gold medal!", 0)]
	[InlineData(2u, 0u, 0u, "collide Ball Car;trigger MissLeft Ball", "FAILED", 0)]
	[InlineData(3u, 0u, 2u, "collide Bull1 Car;collide Bull2 Car;wait 1;collide Bull3 Bull2", "Gold medal!", 0)]
	[InlineData(3u, 0u, 2u, "collide Bull1 Ground;collide Bull1 Car;collide Bull2 Car;wait 1;collide Bull3 Bull2", "Gold medal!", 0)]
	[InlineData(4u, 0u, 0u, "place Car 3 3 49;trigger StartTrigger Car;place Car 3 12.5 70;wait 0.5;place Car 0 1 90;trigger EndTrigger Car", "10.50 METRES", 1050)]
	[InlineData(5u, 0u, 0u, "collide Bin Car;collide Basketball_A Car;trigger Hoop Basketball_A", "Gold medal!", 500)]
	[InlineData(5u, 0u, 0u, "collide Basketball_A Car;place Basketball_A 0 0 30 0 -5 0", "FAILED", 0)]
	[InlineData(5u, 0u, 0u, "collide Basketball_A Car;collide Bin Car;trigger Hoop Basketball_A", "Gold medal!", 500)]
	[InlineData(6u, 0u, 0u, "trigger EndTrigger Car", "Gold medal!", 0)]
	[InlineData(6u, 0u, 0u, "collide WireLeft Car", "FAILED", 0)]
	[InlineData(7u, 0u, 2u, "tap special;place Projectile 3 1 75;collide Projectile Ground", "35.00 METRES", 3500)]
	[InlineData(7u, 0u, 2u, "trigger FoulTrigger Car", "FAILED", 0)]
	[InlineData(8u, 0u, 2u, "tap special;place Projectile 0.5 1 60;collide Projectile Target", "0.50 METRES", 50)]
	[InlineData(10u, 0u, 0u, "collide Cone1 Car;trigger EndTrigger Car", "Gold medal!", 500)]
	[InlineData(9u, 0u, 0u, "place Car 0 0.5 45;trigger StartTrigger Car;place Car 0 3 105;trigger EndTrigger Car", "55.00 METRES", 5500)]
	public void EachKindIsMeasuredOrFailed(uint stunt, uint stage, uint car, string actions, string shown, int atLeast)
	{
		ToStunt(stunt, stage, car);
		int exceptions = 0;
		System.Action<string> count = line => exceptions += line.StartsWith("Exception") ? 1 : 0;
		Engine.Log += count;
		Do("tap PLAY;wait 4;" + actions + ";wait 12");
		Engine.Log -= count;
		Assert.True(Shows(shown), shown);
		Assert.Equal(0, exceptions);
		if (shown != "FAILED")
		{
			Assert.InRange(PlayerProgress.GetLastPlayResult(), atLeast, atLeast + 500);
		}
	}

	/// <summary>The most a car input reaches while the finger is on the control (and moved by dx).</summary>
	static float Held(string control, float dx, System.Func<float> input)
	{
		float most = 0;
		System.Action spy = () => most = System.Math.Abs(input()) > System.Math.Abs(most) ? input() : most;
		Engine.FrameEnded += spy;
		bool dragged = NuiScreen.Drag(control, dx, 0, 5);
		Engine.FrameEnded -= spy;
		Assert.True(dragged, control);
		return most;
	}

	[Fact]
	public void TheCarTakesTiltPedalsButtonsAndTouchAndDrag()
	{
		ToStunt(1, 0, 0);
		Do("tap PLAY;wait 4;tilt 0 0.5 -1");
		Assert.True(Car.comp.inputHorizontal > 0);

		// A control type chosen in the pause menu's settings holds from the resume on.
		Settings.comp.controlType = Settings.ControlType.TouchButtons;
		Do("tap pause;tap back");
		Assert.Equal(1f, Held("accelerator", 0, () => Car.comp.inputVertical));
		Assert.Equal(-1f, Held("brake", 0, () => Car.comp.inputVertical));
		Assert.Equal(-1f, Held("left", 0, () => Car.comp.inputHorizontal));
		Assert.Equal(0f, Car.comp.inputHorizontal);

		Settings.comp.controlType = Settings.ControlType.TouchAndDrag;
		Do("tap pause;tap back");
		Assert.True(Held("touch area", 200, () => Car.comp.inputHorizontal) > 0);
	}

	[Fact]
	public void PauseRestartsAsAFailAndLeavesForTheGarageOrTheMenu()
	{
		ToStunt(0, 0, 0);
		int exceptions = 0;
		System.Action<string> count = line => exceptions += line.StartsWith("Exception") ? 1 : 0;
		Engine.Log += count;
		Do("tap PLAY;wait 4;tap pause");
		Assert.True(Stunt.comp.isPaused);
		Assert.Equal(0f, UnityEngine.Time.timeScale);
		Do("tap RESTART;wait 4");
		Assert.False(Stunt.comp.isPaused);
		Assert.Equal(2, PlayerProgress.GetTotalRacePermitsUsed());
		Assert.Equal(1, PlayerProgress.m_laststuntfailcount);

		// The exit asks first; its back returns to the pause popup.
		Do("tap pause;tap GARAGE");
		Assert.True(Shows("RETURN TO THE GARAGE?"));
		Do("tap back");
		Assert.True(Shows("RESTART"));
		// The car's intro drive timer runs on in the garage; the track's stunt state meets its challenge.
		Do("tap GARAGE;tap OK;wait 25");
		Assert.Equal(Game.GarageScene, Engine.LoadedLevelName);
		Do("tap PLAY;wait 2");
		Assert.Equal("Track_LongJump", Engine.LoadedLevelName);
		Engine.Log -= count;
		Assert.Equal(0, exceptions);
		Do("tap PLAY;wait 4;tap pause;tap MAIN MENU;tap OK;wait 2");
		Assert.Equal(Game.FrontEndScene, Engine.LoadedLevelName);
		Assert.Equal(1f, UnityEngine.Time.timeScale);
	}

	[Fact]
	public void TheScoreboardShowsTheMedalsAndTheEndOfStuntPopupLeadsOn()
	{
		ToStunt(0, 1, 0);
		Do("tap PLAY;wait 4;place Car 0 0.5 45;trigger StartTrigger Car;place Car 0 3 85;trigger EndTrigger Car;wait 12");
		Assert.True(Shows("35.00 METRES") && Shows("30.00 METRES") && Shows("40.00 METRES") && Shows("50.00 METRES") && Shows("Bronze medal!"));
		// A first medal below the Pro stage leads to the next stage.
		Do("tap Next stage;wait 2");
		Assert.Equal(Game.FrontEndScene, Engine.LoadedLevelName);
		Assert.True(Shows("stage 1 button"));

		ToStunt(0, 1, 0);
		Do("tap PLAY;wait 4;trigger OutOfBounds Car;wait 6;tap Continue;wait 2");
		Assert.True(Shows("CHOOSE STAGE") && Shows("MAIN MENU"));
		Do("tap GARAGE;wait 2");
		Assert.Equal(Game.GarageScene, Engine.LoadedLevelName);
	}

	[Fact]
	public void AGoldPaysItsRewardsShowsItsPopupsAndIsSaved()
	{
		string folder = ToStunt(0, 1, 0);
		Do("tap PLAY;wait 4;place Car 0 0.5 45;trigger StartTrigger Car;place Car 0 3 105;trigger EndTrigger Car;wait 12");
		Assert.True(Shows("A gold medal!"));
		// R_ROOKIEGOLDBEATENNOTROPHY: 180 nuts and 3 dollars; the viewers passed 1000, which pays 100 nuts.
		Assert.Equal(500 + 180 + 100, PlayerProgress.GetStigCoins());
		Assert.Equal(5 + 3, PlayerProgress.GetStigDollars());
		Assert.True(PlayerProgress.GetXPPoints() > 0 && PlayerProgress.GetTotalViewerFigures() > 0);
		// The medal's popup, then the new XP level's, then the viewer reward's.
		Do("tap back;wait 1");
		Assert.True(Shows("Level 2") && Shows("Total XP: " + PlayerProgress.GetXPPoints()));
		Do("tap back;wait 1");
		Assert.True(Shows("Viewer rewards"));
		string prefs = File.ReadAllText(Path.Combine(folder, "playerprefs.txt"));
		Assert.Contains("PP.XP\t" + PlayerProgress.GetXPPoints() + "\n", prefs);
		Assert.Contains("PP.Viewers\t" + PlayerProgress.GetTotalViewerFigures() + "\n", prefs);
		Assert.Contains("PP.Coins\t780\n", prefs);
	}

	[Fact]
	public void ALevelPassWinsTheGoldAndIsUsedUp()
	{
		string folder = ToStunt(0, 1, 0, () => PlayerProgress.SetHireTheStigCount(1));
		Do("tap PLAY;wait 1;tap hire the stig");
		Assert.True(Shows("Level pass used") && Stunt.comp.isPaused);
		Assert.Equal(5000, PlayerProgress.GetCurrentPersonalBest(0, 1));
		Do("tap OK");
		Assert.True(Shows("CHOOSE STAGE"));
		Assert.Contains("PP.HireTheStig\t0\n", File.ReadAllText(Path.Combine(folder, "playerprefs.txt")));
	}

	[Fact]
	public void MedalsFollowTheStagesThresholdsAndWhetherHighIsGood()
	{
		TestGame.ToMainMenu();
		Game.comp.selectedStunt = 0;
		Game.comp.selectedChallenge = 0;
		StuntRewards.DealWith(true, 3500, Stunt.Measure.distance);
		Assert.True(StuntRewards.haveyoujustBeatenSilver);
		Assert.Equal(RewardHandler.rewardFlags.R_NOVICESILVERBEATENNOTROPHY, RewardHandler.GetLastReward());
		Game.comp.selectedChallenge = 3;
		StuntRewards.DealWith(true, 3500, Stunt.Measure.distance);
		Assert.Equal(RewardHandler.rewardFlags.R_ANYCHALLENGEFAILED, RewardHandler.GetLastReward());
		StuntRewards.DealWith(true, 8000, Stunt.Measure.distance);
		Assert.Equal(RewardHandler.rewardFlags.R_PROGOLDBEATENNOTROPHY, RewardHandler.GetLastReward());

		// A time: lower is better (Expert: 35, 30, 27 s).
		Game.comp.selectedStunt = 1;
		Game.comp.selectedChallenge = 2;
		StuntRewards.DealWith(false, 3600, Stunt.Measure.time);
		Assert.Equal(RewardHandler.rewardFlags.R_ANYCHALLENGEFAILED, RewardHandler.GetLastReward());
		StuntRewards.DealWith(false, 3400, Stunt.Measure.time);
		Assert.Equal(RewardHandler.rewardFlags.R_EXPERTBRONZEBEATEN, RewardHandler.GetLastReward());
		StuntRewards.DealWith(false, 2700, Stunt.Measure.time);
		Assert.Equal(RewardHandler.rewardFlags.R_EXPERTGOLDBEATENBRONZEPREVIOUSLY, RewardHandler.GetLastReward());
		Assert.Equal("27.00 seconds", StuntRewards.bestString);
	}

	[Fact]
	public void APlaySpendsAPermitOnlyWhereOneIsNeededAndNoneLeftLocksPlayingAgain()
	{
		ToStunt(1, 0, 0, () => PlayerProgress.SetRacePermits(1000000));
		Do("tap PLAY;wait 4");
		Assert.Equal(0, PlayerProgress.GetTotalRacePermitsUsed());
		Assert.Equal(1000000, PlayerProgress.GetRacePermits());

		// The last permit, and the next one a gap away.
		ToStunt(1, 0, 0, () =>
		{
			PlayerProgress.SetRacePermits(1);
			PlayerProgress.SetTimeForNextPermit(int.MaxValue);
		});
		Do("tap PLAY;wait 4");
		Assert.Equal(0, PlayerProgress.GetRacePermits());
		Do("collide Barrel Car;wait 6");
		Assert.Contains(NuiScreen.Describe(), l => l.Contains("\"play again\"") && l.Contains("locked"));
	}
}
