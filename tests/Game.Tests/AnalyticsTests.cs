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
/// A stunt's analytics, engage offers, the house ad after a stunt, ad rewards; and
/// the rules under them: the upload queue, the engage replies, the house ads' language and conditions.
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
	public void APlayedStuntsEventsAreQueuedThenUploaded()
	{
		string folder = ToMainMenu();
		// A start left for the main menu from the pause menu (an abort); a start, a restart from the
		// pause menu (an abort, then the start again: from the restart and from the play it sets), a
		// fail, the garage; a start and a gold.
		TestGame.Do("tap STUNTS;tap Play;tap stage 1 button;wait 12;tap PLAY;wait 4;tap pause;tap MAIN MENU;tap OK;wait 2;" +
			"tap STUNTS;tap Play;tap stage 1 button;wait 3;tap PLAY;wait 4;tap pause;tap RESTART;wait 4;trigger OutOfBounds Car;wait 6;" +
			"tap Continue;tap GARAGE;wait 3;tap PLAY;wait 3;tap PLAY;wait 4;place Car 0 0.5 45;trigger StartTrigger Car;place Car 0 3 95;trigger EndTrigger Car;wait 2");
		Assert.True(Queued(folder) > 0);

		Engine.Run(40);
		string start = "MISSION 0 1 Long jump Stunt", abort = "MISSION 0 4 Long jump Stunt";
		Assert.Equal(new[] { start, abort, "CUSTOM Access Options Main Menu", start, abort, start, start, "MISSION 0 3 Long jump Stunt", "CUSTOM Access Options Garage", start, "MISSION 0 2 Long jump Stunt Gold" },
			Received().Where(e => e.StartsWith("MISSION") || e.StartsWith("CUSTOM Access")));
		Assert.Equal(0, Queued(folder));
	}

	[Fact]
	public void APlayFromTheGarageReportsEachFittedPartWithTheStuntAndStage()
	{
		ToMainMenu();
		PlayerProgress.SetCurrentPersonalBest(0, 0, 2500, true);
		PlayerProgress.SetCurrentPersonalBest(0, 1, 3500, true);
		TestGame.Do("tap STUNTS;tap Play;tap stage 2 button;wait 1;tap PLAY;wait 40");
		Assert.Equal(8, Received().Count(e => e.StartsWith("CUSTOM Customise Snapshot 0 1 ")));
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

	/// <summary>
	/// A start whose user id the collect server could not give gets one once the server answers,
	/// and the queue goes up then.
	/// </summary>
	[Fact]
	public void AnUploadWithoutAUserIdAsksForOneAgainLater()
	{
		TestGame.Boot();
		string collect = Engine.HostMap[CollectHost];
		Engine.HostMap[CollectHost] = Unreachable;
		Engine.Run(170);
		Assert.True(string.IsNullOrEmpty(RenbeZo.GA.Instance.GetUserId()));

		Engine.HostMap[CollectHost] = collect;
		Engine.Run(100);
		Assert.False(string.IsNullOrEmpty(RenbeZo.GA.Instance.GetUserId()));
		Assert.Equal(new[] { "GAME_START_END 1 0" }, Received());
	}

	/// <summary>
	/// The stunt select page's offer (ssl), then the stunt's level-pass offers while the stage has
	/// no gold: at the start (lst), after a try short of bronze (mif) and after a medal (mis). OK
	/// takes the pass's price and wins the gold.
	/// </summary>
	[Fact]
	public void OffersAtTheStuntSelectAndInTheStuntAreShownAndGranted()
	{
		string folder = ToMainMenu();
		foreach (string scenario in new[] { "lst", "mif", "mis" })
		{
			EngageServer.SetOffer(scenario, new Hashtable { { "kind", "LEVEL_PASS" }, { "currency", "PERMITS" }, { "amount", 1 }, { "title", "Pass " + scenario },
				{ "message", "Take the gold" }, { "engagement_id", 8 }, { "message_id", 4 } });
		}
		int permits = PlayerProgress.GetRacePermits();
		OpenStuntsWithOffer("REWARD", "PERMITS", 0);
		Assert.True(Shows("OFFER") && Shows("JUST FOR YOU") && Shows("x5"));
		Tap("OK");
		Assert.False(Shows("OFFER"));
		Assert.Equal(permits + 5, PlayerProgress.GetRacePermits());

		TestGame.Do("tap Play;tap stage 1 button;wait 1");
		Assert.True(Shows("PASS LST") && Shows("TAKE THE GOLD"));
		TestGame.Do("tap back;wait 12;tap PLAY;wait 4;place Car 0 0.5 45;trigger StartTrigger Car;place Car 0 3 65;trigger EndTrigger Car;wait 12");
		Assert.True(Shows("PASS MIF"));
		TestGame.Do("tap back;wait 1;tap play again;wait 4;place Car 0 0.5 45;trigger StartTrigger Car;place Car 0 3 75;trigger EndTrigger Car;wait 12");
		Assert.True(Shows("PASS MIS"));
		permits = PlayerProgress.GetRacePermits();
		Tap("OK");
		Assert.True(Shows("Level pass used"));
		Assert.Equal(4000, PlayerProgress.GetCurrentPersonalBest(0, 0));
		string prefs = File.ReadAllText(Path.Combine(folder, "playerprefs.txt"));
		Assert.Contains("PP.Permits\t" + (permits - 1) + "\n", prefs);
		Assert.Contains("PP.Best\t4000%2C", prefs);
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
	public void ContinuingAfterAStuntShowsTheNextHouseAdForWhichTheConditionHolds()
	{
		ToMainMenu();
		// Slot 1 is for players without the doubler: this one has it.
		PlayerProgress.SetStigDoubleOwned();
		PlayerProgress.SetWhichHardAdToShow(1);
		int fetched = StandIn.Recorded.Lines.Count(l => l == "flurry fetch ads results_banner");
		TestGame.Do("tap STUNTS;tap Play;tap stage 1 button;wait 12;tap PLAY;wait 4;place Car 0 0.5 45;trigger StartTrigger Car;place Car 0 3 65;trigger EndTrigger Car;wait 12");
		// The play asked Flurry for the results banner (there is none to show).
		Assert.Equal(fetched + 1, StandIn.Recorded.Lines.Count(l => l == "flurry fetch ads results_banner"));

		// AdMob has no ad, so the house ad.
		Tap("Continue");
		Assert.True(Shows("HardCodedAd_03.png") && Shows("Never wait again"));
		Tap("dismiss");
		Assert.False(ModalAd.isActiveModalAd || Shows("Never wait again"));
		Assert.True(Shows("CHOOSE STAGE"));
		Assert.Equal(3, PlayerProgress.GetWhichHardAdToShow());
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
	public void AdRewardsWaitingOnTheServerAreGrantedOnce()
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

		// A reward whose award the server refuses grants nothing.
		FlurryRewardsData.rewardsToBeProcessed.Add(new Hashtable { { "fguid", "fguid-2" }, { "reward_quantity", 2 } });
		FlurryRewardsData.processRewards();
		Engine.Run(2);
		Assert.Equal(PlayerProgress.GetMaxRacePermits() + 2, PlayerProgress.GetRacePermits());
	}

	// The reward ad: offered on the permits' GET MORE once Flurry has one, with fewer than 3 permits and ads on.
	[Theory]
	[InlineData(2, 1, true)]
	[InlineData(3, 1, false)]
	[InlineData(2, 0, false)]
	public void TheRewardAdIsOfferedWithFewPermitsAndAdsOn(int permits, int ads, bool offered)
	{
		string folder = TestGame.NewDataFolder();
		Directory.CreateDirectory(Path.Combine(folder, "Resources"));
		string config = File.ReadAllText(Path.Combine(System.AppContext.BaseDirectory, "Resources", "config.txt"));
		File.WriteAllText(Path.Combine(folder, "Resources", "config.txt"), config.Replace("FlurryAds\t1", "FlurryAds\t" + ads));
		ToMainMenu(folder);
		PlayerProgress.SetRacePermits(permits);
		TestGame.Do("tap GET MORE;tap OK;wait 1");
		Assert.Equal(offered, Shows("FREE PERMITS"));
		if (offered)
		{
			TestGame.Do("tap okbutton;tap OK");
			Assert.Contains("[ad] Flurry ad: the advertiser's video for reward_2_free_permits [Close]", StandIn.NativeDialogs.Open);
		}
	}
}
