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

	/// <summary>Host commands, as typed at the start program, ';' between them.</summary>
	public static void Do(string commands)
	{
		foreach (string command in commands.Split(';'))
		{
			Xunit.Assert.Empty(Host.Commands.Run(command));
		}
	}

	/// <summary>The host's setup and scene 0; returns the data folder.</summary>
	public static string Boot(string folder = null)
	{
		folder = folder ?? NewDataFolder();
		Host.Start.Setup(folder);
		NewAnalyticsProcess();
		NewStoreProcess();
		Host.Start.Boot();
		return folder;
	}

	/// <summary>
	/// As a new process would have: the real-money catalogue's events start empty (each start's
	/// top-up popup and store subscribe to them once, for the life of the process).
	/// </summary>
	public static void NewStoreProcess()
	{
		StoreKitProducts.onRequestSucceeded = delegate { };
		StoreKitProducts.onRequestFailed = delegate { };
		StoreKitProducts.onPurchaseSucceeded = delegate { };
		StoreKitProducts.onPurchaseFailed = delegate { };
		StoreKitProducts.onPurchaseCancelled = delegate { };
	}

	/// <summary>
	/// As a new process would have: the analytics SDK's singleton (RenbeZo.GA) starts over, reading
	/// its settings and queue from the new data folder.
	/// </summary>
	public static void NewAnalyticsProcess()
	{
		object fresh = System.Activator.CreateInstance(typeof(RenbeZo.GA), true);
		foreach (System.Reflection.FieldInfo f in typeof(RenbeZo.GA).GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic))
		{
			f.SetValue(RenbeZo.GA.Instance, f.GetValue(fresh));
		}
	}
}
