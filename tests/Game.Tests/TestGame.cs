using System.IO;
using UnityEngine.StandIn;

/// <summary>
/// Starts the game as the host does, in a data folder of its own.
/// </summary>
public static class TestGame
{
	public static string NewDataFolder()
	{
		string folder = Path.Combine(Path.GetTempPath(), "game-tests", Path.GetRandomFileName());
		Directory.CreateDirectory(folder);
		return folder;
	}

	/// <summary>Boots and runs until the main menu shows; returns the data folder.</summary>
	public static string ToMainMenu(string folder = null)
	{
		folder = Boot(folder);
		for (int frame = 0; frame < 1200 && (Engine.LoadedLevelName != Game.FrontEndScene || MainMenu.comp == null); frame++)
		{
			Engine.Frame();
		}
		Engine.Run(1f);
		return folder;
	}

	/// <summary>The host's setup and scene 0; returns the data folder.</summary>
	public static string Boot(string folder = null)
	{
		folder = folder ?? NewDataFolder();
		Host.Start.Setup(folder);
		Host.Start.Boot();
		return folder;
	}
}
