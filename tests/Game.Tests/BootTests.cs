using System.Collections.Generic;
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
}
