// The game is built with its analytics on; Analytics' methods are Conditional on this at the call site.
#define ANALYTICS_ENABLED
using System.Collections;
using System.IO;
using System.Linq;
using Host;
using Servers;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>
/// J36 analytics, J25 engage offers, J19 the house ad after a stunt, J37 ad rewards; and the rules
/// under them: the upload queue, the engage replies, the house ads' language and conditions.
/// </summary>
public class AnalyticsTests
{
	const string CollectHost = "tgssr.collect.renbezo.net";
	const string EngageHost = "tgssr.engage.renbezo.net";
	const string Unreachable = "127.0.0.1:1";

	static long Queued(string folder)
	{
		string dir = Path.Combine(folder, "persistent", "data");
		return Directory.Exists(dir) ? Directory.GetFiles(dir).Sum(f => new FileInfo(f).Length) : 0;
	}

	static string[] Received()
	{
		// The event and its fields after the session id, leaving out the unset ones and the goal counts.
		return CollectServer.Events.Cast<Hashtable>().Select(e => string.Join(" ", new[] { e["event"] }.Concat(((ArrayList)e["values"]).Cast<object>()
			.Skip(1).Where(v => v != null && !(v is Hashtable) && v.ToString() != string.Empty)))).ToArray();
	}

	static bool Shows(string text)
	{
		return NuiScreen.Describe().Any(l => l.Contains("\"" + text + "\"") || l.Contains("sprite " + text + " "));
	}

	/// <summary>The main menu, with the tip of the day (shown at a process's first start) closed.</summary>
	static string ToMainMenu(string folder = null)
	{
		folder = TestGame.ToMainMenu(folder);
		if (Shows("Tip of the day"))
		{
			Tap("back");
		}
		return folder;
	}

	/// <summary>A tap, then the frames for the game to answer it.</summary>
	static void Tap(string text)
	{
		Assert.True(NuiScreen.Tap(text), text);
		Engine.Run(0.5f);
	}

	/// <summary>The stunt select page, which asks the engage server (ssl) for the offer set here.</summary>
	static void OpenStuntsWithOffer(string kind, string currency, int extra)
	{
		EngageServer.SetOffer("ssl", kind == null ? null : new Hashtable { { "kind", kind }, { "currency", currency }, { "amount", 5 },
			{ "extra", extra }, { "title", "Offer" }, { "message", "Just for you" }, { "engagement_id", 7 }, { "message_id", 3 } });
		Tap("STUNTS");
		Engine.Run(2);
	}

	[Fact]
	public void J36_TheStartAndAMenuVisitAreQueuedThenUploaded()
	{
		string folder = ToMainMenu();
		Tap("MORE");
		Tap("settings button");
		// A stunt's start and gold as Stunt and RewardHandler send them (the stunt scene is not built yet).
		Game.comp.analytics.StuntStart("Long Jump", 1, 2);
		Game.comp.analytics.StuntSuccessGold("Long Jump", 1, 2, 100, 0, 0, 50, 10);
		Assert.True(Queued(folder) > 0);
		Assert.Empty(CollectServer.Events);

		Engine.Run(40);
		Assert.Equal(new[] { "GAME_START_END 1 0", "CUSTOM Access Options Settings", "MISSION 1 1 Long Jump Stunt", "MISSION 1 2 Long Jump Stunt Gold" },
			Received());
		Assert.Equal(0, Queued(folder));
	}

	[Fact]
	public void AFailedUploadKeepsTheQueueAndSendsItLater()
	{
		string folder = ToMainMenu();
		Assert.False(string.IsNullOrEmpty(RenbeZo.GA.Instance.GetUserId()));
		string collect = Engine.HostMap[CollectHost];
		Engine.HostMap[CollectHost] = Unreachable;
		Engine.Run(40);
		Assert.Empty(CollectServer.Events);
		Assert.True(Queued(folder) > 0);

		Engine.HostMap[CollectHost] = collect;
		Engine.Run(RenbeZo.GA.Instance.GA_REQUEST_ERROR_DELAY + 5);
		Assert.Equal(new[] { "GAME_START_END 1 0" }, Received());
		Assert.Equal(0, Queued(folder));
	}

	[Fact]
	public void J25_AStuntSelectOfferShowsItsRewardAndGrantsIt()
	{
		string folder = ToMainMenu();
		int permits = PlayerProgress.GetRacePermits();
		OpenStuntsWithOffer("REWARD", "PERMITS", 0);
		Assert.True(Shows("OFFER") && Shows("JUST FOR YOU") && Shows("x5"));

		Tap("OK");
		Assert.False(Shows("OFFER"));
		Assert.Equal(permits + 5, PlayerProgress.GetRacePermits());
		Assert.Contains("PP.Permits\t" + (permits + 5), File.ReadAllText(Path.Combine(folder, "playerprefs.txt")));
	}

	[Fact]
	public void ABuyMoreOfferListsItsProductsAndAPurchaseAnswersUnpaid()
	{
		ToMainMenu();
		int nuts = PlayerProgress.GetStigCoins();
		OpenStuntsWithOffer("BUY_MORE", "NUTS", 50);
		Assert.True(Shows("OFFER") && Shows("50% EXTRA FREE"));

		Tap("OK");
		Assert.True(Shows("1500 NUTS") && Shows("7500 NUTS") && Shows("18000 NUTS"));
		Tap("button 0");
		Assert.True(Shows("TRANSACTION FAILED"));
		Tap("OK");
		Assert.False(Shows("OFFER"));
		Assert.Equal(nuts, PlayerProgress.GetStigCoins());
	}

	// No offer, an error (the engage host unreachable), and a level pass, which only a stunt's popup shows.
	[Theory]
	[InlineData(null, true)]
	[InlineData("REWARD", false)]
	[InlineData("LEVEL_PASS", true)]
	public void RepliesWithoutAnOfferForThePageShowNothing(string kind, bool reachable)
	{
		ToMainMenu();
		if (!reachable)
		{
			Engine.HostMap[EngageHost] = Unreachable;
		}
		OpenStuntsWithOffer(kind, "PERMITS", 0);
		Assert.False(PopupBox.isActivePopupBox || Shows("OFFER"));
	}

	[Fact]
	public void J19_AfterAStuntTheNextHouseAdShowsUntilDismissed()
	{
		ToMainMenu();
		// What StuntUI's ContinueCoroutine does: AdMob has no ad, so a house ad.
		Assert.False(ModalAd.instance.Show());
		int ad = HardAds.GetANewAdToShow();
		ModalAd.instance.SetUpHardAd(ad);
		Assert.True(ModalAd.instance.ShowHardAd());
		System.Action dismiss = null;
		dismiss = () => { ModalAd.onDismiss -= dismiss; ModalAd.instance.HideHardAd(); };
		ModalAd.onDismiss += dismiss;
		Engine.Frame();
		Assert.Equal(0, ad);
		Assert.True(Shows("HardCodedAd_01.png") && Shows("Spin the wheel"));

		Tap("dismiss");
		Assert.False(ModalAd.isActiveModalAd);
		Assert.False(Shows("Spin the wheel"));
		Assert.Equal(1, PlayerProgress.GetWhichHardAdToShow());
	}

	[Fact]
	public void HouseAdsShowInTheirLanguageAndWhileTheirConditionHolds()
	{
		ToMainMenu();
		string own = Game.systemLanguage;
		HardAds.PreParseTGHardAds(Engine.CreateTextAsset("TG_HardAds",
			"#\t0\tLanguages\tKLINGON\tend\n#\t0\tCondition\tNOCOND\n" +
			"#\t1\tLanguages\tKLINGON\t" + own + "\tend\n#\t1\tCondition\tSTIGDOUBLERNOTOWNED\n" +
			"#\t2\tLanguages\t" + own + "\tend\n#\t2\tCondition\tINFINITEPREMITSNOTOWNED\n"));
		PlayerProgress.SetWhichHardAdToShow(0);
		Assert.Equal(new[] { 1, 2, 1 }, new[] { HardAds.GetANewAdToShow(), HardAds.GetANewAdToShow(), HardAds.GetANewAdToShow() });

		PlayerProgress.SetStigDoubleOwned();
		Assert.Equal(2, HardAds.GetANewAdToShow());
		PlayerProgress.SetRacePermits(1000000);
		Assert.Equal(-1, HardAds.GetANewAdToShow());
	}

	[Fact]
	public void J37_AdRewardsWaitingOnTheServerAreGrantedOnce()
	{
		string folder = TestGame.NewDataFolder();
		Host.Start.Setup(folder);
		string udid = SystemInfo.deviceUniqueIdentifier;
		AdRewardServer.AddPendingReward(udid, "fguid-1", 2);

		ToMainMenu(folder);
		Engine.Run(2);
		Assert.Equal(PlayerProgress.GetMaxRacePermits() + 2, PlayerProgress.GetRacePermits());
		Assert.True((bool)((Hashtable)AdRewardServer.Rewards(udid)[0])["awarded"]);

		ToMainMenu(folder);
		Engine.Run(2);
		Assert.Equal(PlayerProgress.GetMaxRacePermits() + 2, PlayerProgress.GetRacePermits());
	}
}
