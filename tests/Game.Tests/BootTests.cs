using System.Collections.Generic;
using System.IO;
using UnityEngine.StandIn;
using Xunit;

/// <summary>
/// The phone's boot, from scene 0 through the splash to "Main"; what the start does once there,
/// and the host's screen print.
/// </summary>
public class BootTests
{
	[Fact]
	public void BootGoesThroughTheSplashToMain()
	{
		string folder = TestGame.Boot();
		List<string> scenes = new List<string> { Engine.LoadedLevelName };
		for (int frame = 0; frame < 600 && Engine.LoadedLevelName != "Main"; frame++)
		{
			Engine.Frame();
			if (scenes[scenes.Count - 1] != Engine.LoadedLevelName)
			{
				scenes.Add(Engine.LoadedLevelName);
			}
		}

		Assert.Equal(new[] { "AndroidBootup", "BootUp", "Main" }, scenes);
		Assert.Contains("EVLEDEX_Masterbrand_Animation_Retina_Landscape.mp4", Engine.MoviesPlayed);
		string prefs = File.ReadAllText(Path.Combine(folder, "playerprefs.txt"));
		Assert.Contains("AndroidUtils.LoadingState\t0", prefs);
		Assert.Contains("AndroidUtils.SystemTime", prefs);
	}

	// A start within seconds of the last boot skips the movie; the flag lasts only for that boot.
	[Fact]
	public void AQuickRestartSkipsTheMovieOnce()
	{
		string folder = TestGame.ToMainMenu();
		TestGame.ToMainMenu(folder);
		Assert.Empty(Engine.MoviesPlayed);
		UnityEngine.PlayerPrefs.SetString("AndroidUtils.SystemTime", "0");
		TestGame.ToMainMenu(folder);
		Assert.NotEmpty(Engine.MoviesPlayed);
	}

	[Fact]
	public void PushNotificationsSetTheirCredentialsWithTheAnalyticsUserIdAsAlias()
	{
		List<string> log = new List<string>();
		Engine.Log += log.Add;
		TestGame.ToMainMenu();
		Engine.Log -= log.Add;
		Assert.Contains("PushNotifications: Setting UA Credentials, appKey=YOUR_FREE_APP_KEY, alias=" + Analytics.instance.userId, log);
	}

	// The screen print tells the music that started and what the plugins were asked to send out.
	[Fact]
	public void TheScreenPrintShowsTheMusicAndThePluginCalls()
	{
		Host.ScreenRecord.Attach();
		TestGame.ToMainMenu();
		List<string> print = Host.Commands.Screen();
		Assert.Contains(print, l => l.StartsWith("  [music Theme starts at "));
		Assert.Contains("  plugin: flurry fetch ads results_banner", print);
	}
}
