/*
 * Drives the main menu from its start through taps, the Escape key and broadcasts, then checks
 * what ends up in settings, saved prefs, native dialogs, opened URLs and the log. Start clears
 * three private static once-a-session flags on NewTopMenuPage by reflection and zeroes the rate
 * timer, so each call behaves like a new run over the given folder. FolderWithConfig writes the
 * shipped config, with one line replaced, into a new data folder, and the next start reads that
 * config instead. Tests that change static state (the debug build flag, the config, the log
 * handler) restore it in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using Dialogs = StandIn.NativeDialogs;

/// <summary>
/// The settings and service jobs of the main menu, from the start through taps: settings,
/// the more page's shortcuts, debug menu, quit, update nag and rate prompt,
/// notifications, season decoration and music volume; and the rules under them.
/// </summary>
public class SettingsTests
{
	/// <summary>A new run of the game: the once-a-session popups and the rate timer start again.</summary>
	static string Start(string folder = null)
	{
		foreach (string flag in new[] { "s_NagShown", "s_TipShown", "s_StigRewardsShown" })
		{
			// These fields are private and static, so they are set through reflection. Without
			// this, a second Start in the same process would skip the tip, the update nag and the
			// rewards popup.
			typeof(NewTopMenuPage).GetField(flag, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
		}
		PlayerProgress.ratethisapptimer = 0;
		return TestGame.ToMainMenu(folder);
	}

	/// <summary>A data folder whose config has one line changed.</summary>
	static string FolderWithConfig(string line, string changed)
	{
		string folder = TestGame.NewDataFolder();
		string config = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "config.txt"));
		// Fails here if the shipped config no longer holds the line, rather than quietly writing
		// an unchanged copy.
		Assert.Contains(line, config);
		Directory.CreateDirectory(Path.Combine(folder, "Resources"));
		// The copy goes under the folder's own Resources directory, which the next start reads.
		File.WriteAllText(Path.Combine(folder, "Resources", "config.txt"), config.Replace(line, changed));
		return folder;
	}

	static void Tap(string what)
	{
		Assert.True(Host.NuiScreen.Tap(what), what);
		Engine.Run(0.5f);
	}

	static bool Shows(string textOrName)
	{
		return Host.NuiScreen.Describe().Any(line => line.Contains("\"" + textOrName + "\""));
	}

	static void Escape()
	{
		Engine.PressKey(KeyCode.Escape);
		// The key is handled on a later frame, so a little time is run after the press.
		Engine.Run(0.1f);
	}

	/// <summary>Back to the front end as a stunt's exit does: the main menu starts again.</summary>
	static void ExitToMainMenu()
	{
		BroadcastManager.comp.QueueBroadcast(new StuntBroadcast(StuntBroadcast.Content.ExitToMainMenu));
		// Two seconds let the front end load again, as it does after a stunt.
		Engine.Run(2f);
	}

	[Fact]
	public void SettingsChosenInTheMenuAreSavedAndBackAfterARestart()
	{
		string folder = Start();
		// The first visit shows the tip of the day, and back closes it.
		Tap("back");
		Tap("MORE");
		Tap("settings button");
		Assert.True(Shows("Tilt sensitivity"));
		Tap("touchanddrag/bar/button");
		Assert.True(Shows("Drag sensitivity"));
		// Dragging right raises the touch sensitivity; the drag on the sound page lowers the music
		// volume below its default.
		Assert.True(Host.NuiScreen.Drag("slider", 100, 0, 10));
		Tap("Sound");
		Assert.True(Host.NuiScreen.Drag("slider", -100, 0, 10));
		float music = Settings.comp.musicVolume;
		Assert.True(music < Settings.DefaultMusicVolume);
		// The music player follows the setting as it changes.
		Assert.Equal(music * MusicPlayer.comp.m_VolumeScale, MusicPlayer.comp.GetComponent<AudioSource>().volume);
		// Leaves the settings page; the top page's STUNTS button is shown again.
		Tap("settings menu root/button");
		Assert.True(Shows("STUNTS"));

		// A restart over the same folder reads the control type, sensitivity and volume back from
		// the saved prefs.
		Start(folder);
		Assert.Equal(Settings.ControlType.TouchAndDrag, Settings.comp.controlType);
		Assert.True(Settings.comp.touchSensitivity > Settings.DefaultTouchSensitivity);
		Assert.Equal(music, Settings.comp.musicVolume);
	}

	[Fact]
	public void TheMorePageOffersOnlyTheSettingsShortcutOnThisBuild()
	{
		Start();
		Tap("back");
		Tap("MORE");
		Assert.True(Shows("settings button"));
		// No GameCircle on the Google Play build; the rest the page hides itself.
		foreach (string hidden in new[] { "openfeint button", "gamecenter button", "achievements button", "evledex button" })
		{
			Assert.False(Shows(hidden), hidden);
		}
	}

	[Fact]
	public void TheDebugMenuOpensEverythingResetsTheSaveButTheTextFilesKeysAndQuits()
	{
		// The DEBUG button only appears in a debug build. The finally block turns the flag off
		// again so later tests do not see it.
		Engine.DebugBuild = true;
		try
		{
			Start();
			Tap("back");
			Tap("DEBUG");
			Tap("(OPEN EVERYTHING)");
			Assert.Equal(1, PlayerProgress.GetEverythingOpen());
			PlayerProgress.SetSpinTheWheelNumberOfTokens(3);
			Tap("(RESET STW)");
			Assert.Equal(0, PlayerProgress.GetSpinTheWheelNumberOfTokens());

			PlayerProgress.SetStigCoins(1234);
			string key = Game.comp.textFiles.prefsKey_LastRequested;
			int requested = PlayerPrefs.GetInt(key);
			Assert.True(PlayerPrefs.HasKey("AndroidUtils.SystemTime"));
			Tap("(RESET SAVE DATA)");
			// Resetting the save data keeps the text files' last-requested key at its old value
			// but drops AndroidUtils.SystemTime. Progress returns to its starting values,
			// including 500 coins.
			Assert.Equal(requested, PlayerPrefs.GetInt(key, -1));
			Assert.False(PlayerPrefs.HasKey("AndroidUtils.SystemTime"));
			Assert.Equal(0, PlayerProgress.GetEverythingOpen());
			Assert.Equal(500, PlayerProgress.GetStigCoins());

			Tap("(QUIT APP)");
			Assert.True(Engine.QuitRequested);
		}
		finally
		{
			Engine.DebugBuild = false;
		}
	}

	[Fact]
	public void EscapeAsksBeforeQuitting()
	{
		Start();
		Tap("back");
		Escape();
		// Escape opens a native alert. Cancel leaves the app running, and only OK sets
		// QuitRequested.
		Assert.Contains("[alert] Info: Are you sure you want to quit? [OK] [Cancel]", Dialogs.Open);
		Assert.True(Dialogs.Answer("Cancel"));
		Engine.Run(0.1f);
		Assert.False(Engine.QuitRequested);
		Escape();
		Assert.True(Dialogs.Answer("OK"));
		Engine.Run(0.1f);
		Assert.True(Engine.QuitRequested);
	}

	[Fact]
	public void TheUpdateNagShowsWhenTheConfigNamesANewerVersionAndOpensTheStorePage()
	{
		Start();
		// The shipped config names no newer version, so the nag stays off.
		Assert.False(MainMenu.comp.canShowNagPopupBox);
		Assert.False(Shows("New update available"));

		// A config naming 1.0.1 as the latest version makes the nag show. UPDATE NOW then opens
		// the URL stored under the config key iTunesURL.Free.
		Start(FolderWithConfig("AndroidLatestVersion\t1.0.0", "AndroidLatestVersion\t1.0.1"));
		Assert.True(Shows("New update available"));
		Tap("UPDATE NOW");
		Assert.Contains(Dravevia.ConfigHandler.GetString("iTunesURL.Free"), Engine.OpenedUrls);
	}

	[Theory]
	[InlineData("0.9.9", false)]
	[InlineData("1.10", true)]
	public void TheNagComparesVersionsByNumber(string latest, bool newer)
	{
		try
		{
			// A config of this single line: 0.9.9 is not newer, while 1.10 is, because each part
			// of the version is compared as a number.
			Dravevia.ConfigHandler.Init(new TextAsset("AndroidLatestVersion\t" + latest));
			Assert.Equal(newer, Dravevia.AppVersion.IsNewerVersionAvailable());
		}
		finally
		{
			// Puts back the shipped config so that later tests read the real values.
			Dravevia.ConfigHandler.Init(new TextAsset(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "config.txt"))));
		}
	}

	[Fact]
	public void TheRatePromptComesAfterTheFirstProBronzeThenWaitsForItsTimer()
	{
		Start();
		Tap("back");
		// Dialogs left open by earlier runs are counted out.
		Func<int> reviews = () => Dialogs.Open.Count(d => d.StartsWith("[review]"));
		int before = reviews();

		// Scores exactly the bronze threshold on stunt 0's stage 3, with the direction taken from
		// GetHighIsGood, and the exit to the menu then brings the review dialog.
		PlayerProgress.SetCurrentPersonalBest(0, 3, StuntDataManager.GetBronzeThresholdForChallenge(0, 3), StuntDataManager.GetHighIsGood(0) == 1);
		ExitToMainMenu();
		Assert.Contains("[review] Rate this game: Enjoying the stunts? Please take a moment to rate the game. [Rate] [Later]", Dialogs.Open);
		int wait = Dravevia.ConfigHandler.GetInt("timeBetweenRateThisAppPopUps");
		// The timer is set to the configured wait, allowing up to the game time already elapsed on
		// top of it.
		Assert.InRange(PlayerProgress.ratethisapptimer, wait, wait + (int)Time.time);
		Assert.True(Dialogs.Answer("Rate"));
		Engine.Run(0.1f);
		// Answering Rate opens the store page for this bundle and closes the dialog, so the count
		// returns to its earlier value.
		Assert.Contains("market://details?id=" + AndroidUtils.bundleName, Engine.OpenedUrls);

		Assert.Equal(before, reviews());

		ExitToMainMenu();
		// A second exit while the timer still runs adds no new prompt.
		Assert.Equal(before, reviews());
	}

	[Fact]
	public void ANewDayCancelsTheRemindersAndSchedulesThreeNew()
	{
		List<string> log = new List<string>();
		// Only the notification lines are kept, so other log output cannot change the count.
		Action<string> record = line => { if (line.Contains("LocalNotifications:")) log.Add(line); };
		Engine.Log += record;
		try
		{
			Start();
			// A start on the same day logs nothing.
			Assert.Empty(log);
			// Moving the last play date back one day makes the next exit count as a new day.
			PlayerProgress.SetLastPlayDate(PlayerProgress.GetLastPlayDate() - 1);
			ExitToMainMenu();
			// One cancel-all followed by three reminders, due in 86400, 172800 and 604800 seconds:
			// one, two and seven days.
			Assert.Equal(4, log.Count);
			Assert.EndsWith("all cancelled", log[0]);
			Assert.EndsWith("in 86400 s: Your permits are full. Time for some stunts!", log[1]);
			Assert.EndsWith("in 172800 s: We miss you! New stunts are waiting.", log[2]);
			Assert.EndsWith("in 604800 s: We miss you! New stunts are waiting.", log[3]);
		}
		finally
		{
			// Unsubscribes so later tests do not add to this list.
			Engine.Log -= record;
		}
	}

	[Fact]
	public void TheChristmasConfigDecoratesTheTopPageWithFallingSnow()
	{
		Start();
		Tap("back");
		// The shipped config has XmasMainMenu set to 0, so there is no holly.
		Assert.False(Shows("holly TL"));

		Start(FolderWithConfig("XmasMainMenu\t0", "XmasMainMenu\t1"));
		Tap("back");
		Assert.True(Shows("holly TL"));
		Assert.True(Shows("top lights"));
		// The first flake's description is saved; 0.1 seconds later it is gone from the screen, so
		// the flakes have moved.
		string flake = Host.NuiScreen.Describe().First(line => line.Contains("\"snowflake 0\""));
		Engine.Run(0.1f);
		Assert.DoesNotContain(flake, Host.NuiScreen.Describe());
		Tap("MORE");
		// The decoration belongs to the top page only, so the more page has none.
		Assert.False(Shows("holly TL"));
	}
}
