using System.IO;
using UnityEngine.StandIn;
using Xunit;

/// <summary>
/// J1: the phone's boot, from scene 0 through the splash to "Main".
/// </summary>
public class BootTests
{
	[Fact]
	public void BootGoesThroughTheSplashToMain()
	{
		string folder = TestGame.Boot();
		Engine.Run(2f);
		Assert.Equal("BootUp", Engine.LoadedLevelName);
		Engine.Run(18f);

		Assert.Equal("Main", Engine.LoadedLevelName);
		Assert.Contains("EVLEDEX_Masterbrand_Animation_Retina_Landscape.mp4", Engine.MoviesPlayed);
		string prefs = File.ReadAllText(Path.Combine(folder, "playerprefs.txt"));
		Assert.Contains("AndroidUtils.LoadingState\t0", prefs);
		Assert.Contains("AndroidUtils.SystemTime", prefs);
	}
}
