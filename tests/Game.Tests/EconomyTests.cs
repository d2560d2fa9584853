using System;
using System.Collections;
using System.IO;
using System.Linq;
using Servers;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>
/// The economy's jobs from the start through taps: top up, the store page, spin the
/// wheel, permit regeneration (with the widget bar showing each change); and the rules under
/// them.
/// </summary>
public class EconomyTests
{
	/// <summary>The main menu with the first visit's popup (tip or welcome) closed.</summary>
	static string ToTopPage(string folder = null)
	{
		folder = TestGame.ToMainMenu(folder);
		if (PopupBox.isActivePopupBox)
		{
			Tap("back");
		}
		return folder;
	}

	static void Tap(string what, float seconds = 0.5f)
	{
		Assert.True(Host.NuiScreen.Tap(what), what);
		Engine.Run(seconds);
	}

	static bool Shows(string line)
	{
		return Host.NuiScreen.Describe().Any(l => l.Contains(line));
	}

	static string Saved(string folder)
	{
		return File.ReadAllText(Path.Combine(folder, "playerprefs.txt"));
	}

	/// <summary>PermitTimer's clock: seconds since the start of the year.</summary>
	static int SecondsOfYear()
	{
		DateTime now = DateTime.Now;
		return now.DayOfYear * 86400 + (int)now.TimeOfDay.TotalSeconds;
	}

	[Fact]
	public void TopUpBuysPermitsWithNutsAndCurrencyWithRealMoneyOnlyWhenPaid()
	{
		string folder = ToTopPage();
		Tap("more0");
		Assert.True(Shows("\"More permits\""));
		Tap("OK", 1);
		Assert.True(Shows("text \"x250\""));
		Tap("button 0");
		Assert.True(Shows("\"permits\" text \"10\"") && Shows("\"coins\" text \"250\""));
		Assert.Contains("PP.Permits\t10", Saved(folder));

		// 1,000 nuts for real money: the store answers unpaid and nothing is granted.
		Tap("more1");
		Tap("OK", 1);
		Tap("button 0", 1);
		Assert.Equal(250, PlayerProgress.GetStigCoins());
		Tap("more1");
		Tap("OK", 1);
		Tap("button 0", 0);
		Assert.True(StoreKit.TestCompletePurchase("CARSTUNTS_NUTS_1000"));
		Engine.Run(0.5f);
		Assert.True(Shows("\"coins\" text \"1250\""));
	}

	[Fact]
	public void StorePageGrantsWhatNutsOrDollarsBuyAndInAppItemsOnlyWhenPaid()
	{
		string folder = ToTopPage();
		PlayerProgress.SetStigDollars(200);
		Tap("STORE", 1);
		Tap("StigDoubler/bg/button");
		Assert.True(Shows("\"title\" text \"Doubler\"") && Shows("\"cost amount\" text \"x50\""));
		Tap("BUY");
		Assert.True(PlayerProgress.GetStigDoubleOwned());
		Assert.True(Shows("\"dollars\" text \"150\"") && Shows("\"tick\""));
		Assert.Contains("PP.StigDouble\t1", Saved(folder));

		// The starter pack is in-app: unpaid it grants nothing; paid by the test it grants the pack.
		Assert.True(Host.NuiScreen.Drag("scroller root/touch area", 0, 80, 10));
		Tap("StarterPack/bg/button", 1);
		Assert.Equal(new[] { 500, 150, 5 }, new[] { PlayerProgress.GetStigCoins(), PlayerProgress.GetStigDollars(), PlayerProgress.GetRacePermits() });
		Tap("StarterPack/bg/button", 0);
		Assert.True(StoreKit.TestCompletePurchase("CARSTUNTS_STARTER_PACK"));
		Engine.Run(0.5f);
		Assert.Equal(new[] { 2500, 170, 25 }, new[] { PlayerProgress.GetStigCoins(), PlayerProgress.GetStigDollars(), PlayerProgress.GetRacePermits() });

		// Restoring purchases, at the foot of the list, finds nothing to give back.
		Assert.True(Host.NuiScreen.Drag("scroller root/touch area", 0, 500, 40));
		Assert.True(Host.NuiScreen.Drag("scroller root/touch area", 0, 500, 40));
		Tap("RESTORE PURCHASES", 1);
		Assert.Equal(new[] { 2500, 170, 25 }, new[] { PlayerProgress.GetStigCoins(), PlayerProgress.GetStigDollars(), PlayerProgress.GetRacePermits() });
		Assert.False(PopupBox.isActivePopupBox || Shows("\"restore button\" sprite GreenButton_Normal.png at (0, -2060) depth 220 disabled"));
	}

	[Fact]
	public void TheDailyFreeSpinAndAPaidSpinAwardPrizesAndTokens()
	{
		string folder = TestGame.ToMainMenu();
		PlayerProgress.SetHasBeatenGoal(19);
		PlayerProgress.SetLastPlayDate(365 * DateTime.Now.Year + DateTime.Now.DayOfYear - 1);
		ToTopPage(folder);
		Engine.Run(1);
		Assert.True(Shows("\"Free spin x1\""));
		Tap("OK");
		int coins = PlayerProgress.GetStigCoins();
		Tap("spin/button", 10);
		Assert.True(Shows("\"YOU WON\""));
		AssertTheWheelShowsThePrize();
		Tap("OK", 2);
		Assert.True(PlayerProgress.GetStigCoins() >= coins);

		// Once the free spins are used, a spin costs 50 nuts after a confirmation; the first paid
		// spin wins a token toward the bubble car.
		for (int i = 0; i < 5 && !Shows("\"Spin cost 50\""); i++)
		{
			Tap("spin/button", 10);
			Tap("OK", 2);
		}
		coins = PlayerProgress.GetStigCoins();
		int tokens = PlayerProgress.GetSpinTheWheelNumberOfTokens();
		Tap("spin/button");
		Assert.True(Shows("\"text 0\" text \"Spin cost\""));
		Tap("OK", 10);
		Assert.True(Shows("\"Token x1\""));
		AssertTheWheelShowsThePrize();
		Tap("OK", 2);
		Assert.Equal(coins - 50, PlayerProgress.GetStigCoins());
		Assert.Contains("PP.Tokens\t" + (tokens + 1), Saved(folder));

		// A third spin turns on from where the wheel stands and stops at its own prize too.
		Tap("spin/button", 10);
		AssertTheWheelShowsThePrize();

		// Each spin is reported with its cost in the mission position and the quantity won in the id position.
		Engine.Run(40);
		Assert.Contains("spw 50 - 1 Nuts Token", CollectServer.Events.Cast<Hashtable>()
			.Select(e => string.Join(" ", ((ArrayList)e["values"]).Cast<object>().Skip(1).Take(7).Where(v => v as string != string.Empty).Select(v => v ?? "-"))));
	}

	/// <summary>The wheel stopped at the segment whose prize the spin awarded (18 degrees each).</summary>
	static void AssertTheWheelShowsThePrize()
	{
		STWWheel wheel = STW.instance.GetComponent<STWWheel>();
		Assert.Equal(STWWheel.State.Ready, wheel.state);
		Assert.Equal(wheel.target, (int)Math.Round(wheel.rotation % 360f / 18f) % 20);
	}

	[Fact]
	public void PermitsRegenerateAcrossARestartAndNeverPassTheMaximum()
	{
		string folder = TestGame.ToMainMenu();
		PlayerProgress.SetRacePermits(1);
		PlayerProgress.SetTimeForNextPermit(SecondsOfYear() - 700);
		ToTopPage(folder);
		// The permit that was due and two more 300-second gaps: 4, and a new wait of one gap.
		Assert.True(Shows("\"permits\" text \"4\""));
		Assert.True(Shows("\"time\" text \"4:5") || Shows("\"time\" text \"5:00\""));

		PlayerProgress.SetTimeForNextPermit(SecondsOfYear() - 100000);
		Engine.Frame();
		Assert.Equal(PlayerProgress.GetMaxRacePermits(), PlayerProgress.GetRacePermits());
		Assert.Contains("PP.Permits\t5", Saved(folder));

		// A permit spent from full comes back a whole gap later, not at once.
		PlayerProgress.SetRacePermits(4);
		Engine.Run(1f);
		Assert.Equal(4, PlayerProgress.GetRacePermits());
	}

	[Fact]
	public void NotEnoughNutsRefusesAndSendsToTheTopUp()
	{
		ToTopPage();
		PlayerProgress.SetStigCoins(10);
		Tap("MORE");
		Tap("spin the wheel");
		Tap("spin/button");
		Tap("OK", 1);
		Assert.Equal(10, PlayerProgress.GetStigCoins());
		Assert.True(Shows("\"NOT ENOUGH NUTS\""));

		// The top-up's offers that cost more nuts than the player has are locked and buy nothing.
		Tap("CANCEL");
		Tap("back");
		Tap("more0");
		Tap("OK", 1);
		Assert.True(Shows("\"button 0\" sprite ButtonGray_880x192_Normal.png at (0, 50) depth 60 locked"));
		Tap("button 0");
		Assert.Equal(new[] { 10, 5 }, new[] { PlayerProgress.GetStigCoins(), PlayerProgress.GetRacePermits() });
	}

	[Fact]
	public void ARandomValuePicksTheSegmentItsProbabilityGives()
	{
		Host.Start.Setup(TestGame.NewDataFolder());
		STWData data = new GameObject("wheel").AddComponent<STWData>();
		data.Load();

		// Each value 0..999 falls in exactly one segment, and each segment takes as many values as
		// its probability: segment 0 (80) takes 0..79, segment 1 starts at 80, the last ends at 999.
		int[] hits = new int[data.segments.Count];
		for (int r = 0; r < 1000; r++)
		{
			hits[data.FindSegment(r).index]++;
		}
		Assert.Equal(data.segments.Select(s => s.probability), hits);
		Assert.Equal(new[] { 0, 0, 1, 19 }, new[] { 0, 79, 80, 999 }.Select(r => data.FindSegment(r).index));
		Assert.Null(data.FindSegment(1000));
	}
}
