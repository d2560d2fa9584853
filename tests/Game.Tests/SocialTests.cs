using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using Host;
using Servers;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>
/// Friend challenges, the older OnGUI challenge screens, posting a result, the share
/// of the collection; and the rules under them: a challenge's state after beat and fail, a failed
/// or empty server reply.
/// </summary>
public class SocialTests
{
	const ulong Me = 100000000000001, Alex = 100000000000002, Jo = 100000000000003;

	/// <summary>
	/// As a new process would have: the friend-challenge classes' statics and the social plugins'
	/// sign-in start over (the plugins' recorded lines are kept; tests count from where they are).
	/// </summary>
	static string Start()
	{
		foreach (Type t in new[] { typeof(data_structures), typeof(FriendChallengesMenuPage), typeof(database_access), typeof(Generic_Error),
			typeof(FacebookWrapper), typeof(TwitterWrapper), typeof(FacebookManager), typeof(Prime31.FacebookAndroid), typeof(TwitterAndroid) })
		{
			foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Where(f => !f.IsLiteral && !f.IsInitOnly))
			{
				f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
			}
			if (t.TypeInitializer != null)
			{
				// The static initializers again (TypeInitializer.Invoke does not rerun them).
				DynamicMethod init = new DynamicMethod("init", null, Type.EmptyTypes, t.Module, true);
				ILGenerator il = init.GetILGenerator();
				il.Emit(OpCodes.Call, t.TypeInitializer);
				il.Emit(OpCodes.Ret);
				init.Invoke(null, null);
			}
		}
		string folder = TestGame.ToMainMenu();
		// A session's first visit shows the tip of the day.
		if (Shows("Tip of the day"))
		{
			Tap("back");
		}
		return folder;
	}

	static void Tap(string what)
	{
		Assert.True(NuiScreen.Tap(what), what + " is not on the screen:\n" + string.Join("\n", NuiScreen.Describe()));
		Engine.Run(0.5f);
	}

	static void TapGui(string text)
	{
		Assert.True(Engine.GuiItems.Any(i => i.Text == text), text + " is not on the screen:\n" + string.Join("\n", Engine.GuiLines));
		Engine.TapGuiButton(text);
		Engine.Run(5f);
	}

	static bool Shows(string text)
	{
		return NuiScreen.Describe().Any(l => l.Contains("\"" + text + "\"") && !l.Contains("offscreen"));
	}

	static Hashtable Between(ulong a, ulong b)
	{
		return (Hashtable)ChallengeServer.Challenges.Cast<Hashtable>().Single(c => new[] { a + "", b + "" }.All(id => (string)c["player_id"] == id || (string)c["friend_id"] == id))["challenge_data"];
	}

	/// <summary>The posts the social plugins were asked to send since line from.</summary>
	static string[] Sent(int from)
	{
		return StandIn.Recorded.Lines.Skip(from).Where(l => l.StartsWith("facebook") || l.StartsWith("twitter")).ToArray();
	}

	static int Number(Hashtable data, string key)
	{
		return Convert.ToInt32(data[key]);
	}

	/// <summary>Signs in from the top page: the player is made on the server on the first visit.</summary>
	static void SignIn()
	{
		Tap("PLAY FRIENDS");
		Engine.Run(10f);
		Assert.True(ChallengeServer.Players.ContainsKey(Me + ""));
	}

	[Fact]
	public void FriendChallengesSignInChallengeConcedeBeatAndSetThroughTheStunt()
	{
		Start();
		ChallengeServer.AddChallenge(Jo, Me, new Hashtable { { "state", 4 }, { "CurrentStuntNum", 1 }, { "CurrentStuntStage", 1 },
			{ "CurrentThreshold", 60000 }, { "CurrentCoinsreward", 50 }, { "CurrentDollarsreward", 1 } });
		SignIn();
		Assert.True(Shows("Jo Banks") && Shows("CHALLENGES YOU TO"));

		// A random player (the first without a challenge) and Jo's challenge, from the server.
		Tap("Challenge a random player");
		Engine.Run(5f);
		Assert.Equal(0, Number(Between(Me, Alex), "state"));
		Assert.True(Shows("Alex Racer") && Shows("Jo Banks") && Shows("CHALLENGES YOU TO"));

		// Conceding the random one marks it pending delete by this player (player 1), which hides it.
		Tap("fbc1/bg/Xbutton");
		Tap("OK");
		Engine.Run(5f);
		Assert.Equal((int)FriendChallengesMenuPage.FCDataState.PendingDeleteP1, Number(Between(Me, Alex), "state"));
		Assert.False(Shows("Alex Racer"));

		// Jo's challenge through its track, beaten: its reward and the win; then, after the house
		// ad, the same challenge sent back (player 2's move, state 9, the tallies from player 1's
		// side) with the play's reward, and the challenges page again.
		int coins = PlayerProgress.GetStigCoins();
		int dollars = PlayerProgress.GetStigDollars();
		Tap("fbc0/bg/button");
		TestGame.Do("wait 3;tap PLAY;wait 4;trigger EndTrigger Car;wait 12");
		Assert.Equal("Track_TimeTrial", Engine.LoadedLevelName);
		Assert.True(Shows("Goal beaten!") && Shows("Return challenge"));
		Assert.Equal(new[] { coins + 50, dollars + 1 }, new[] { PlayerProgress.GetStigCoins(), PlayerProgress.GetStigDollars() });
		Tap("Return challenge");
		Tap("dismiss");
		Engine.Run(3f);
		Assert.True(Shows("CHALLENGED BY YOU TO") && Shows("Waiting for their move"));
		Assert.Equal(new[] { 9, 0, 1, PlayerProgress.GetLastPlayResult() }, new[] { "state", "wins", "losses", "LastAttempt" }.Select(k => Number(Between(Jo, Me), k)));
		Assert.Equal(coins + 50 + 25, PlayerProgress.GetStigCoins());

		// Jo's next challenge, failed and conceded (a loss; the player chooses the stunt to set
		// back), then a new challenge set from the garage and the track: its reward, and the
		// challenge sent (Jo's move again).
		ChallengeServer.AddChallenge(Jo, Me, new Hashtable { { "state", 4 }, { "CurrentStuntNum", 1 }, { "CurrentStuntStage", 1 }, { "CurrentThreshold", 200 } });
		Tap("Refresh");
		Engine.Run(5f);
		Tap("fbc0/bg/button");
		TestGame.Do("wait 3;tap PLAY;wait 4;collide Barrel Car;wait 6;tap Concede;tap OK;wait 3");
		Assert.Equal(new[] { 7, 1, 0 }, new[] { "state", "wins", "losses" }.Select(k => Number(Between(Jo, Me), k)));
		coins = PlayerProgress.GetStigCoins();
		TestGame.Do("tap Play;tap stage 1 button;wait 3");
		Assert.True(Shows("SET A TARGET FOR YOUR FRIEND"));
		TestGame.Do("tap PLAY;wait 3;tap PLAY;wait 4;place Car 0 0.5 45;trigger StartTrigger Car;place Car 0 3 95;trigger EndTrigger Car;wait 12");
		Assert.True(Shows("Challenge set! You earn 25 gold nuts"));
		TestGame.Do("tap SET CHALLENGE;wait 3");
		Assert.True(Shows("Just jump 45.00 metres in"));
		Assert.Equal(new[] { 9, 0, 4500 }, new[] { "state", "CurrentStuntNum", "CurrentThreshold" }.Select(k => Number(Between(Jo, Me), k)));
		Assert.Equal(coins + 25, PlayerProgress.GetStigCoins());
	}

	[Fact]
	public void OldChallengeScreensTakeAFriendsChallengeThroughToChallengingBack()
	{
		Engine.DebugBuild = true;
		try
		{
			Start();
			ChallengeServer.AddChallenge(Jo, Me, new Hashtable { { "state", 1 }, { "wins", 0 }, { "losses", 0 } });
			TapGui("Start");
			TapGui("Challenge Random");
			Assert.Contains("label your turn", Engine.GuiLines);

			TapGui("Challenge");
			Assert.Contains("button Beat Challenge", Engine.GuiLines);
			TapGui("Beat Challenge");
			Assert.Equal(new[] { 2, 1 }, new[] { Number(Between(Jo, Me), "state"), Number(Between(Jo, Me), "losses") });

			TapGui("Challenge Back");
			Assert.Contains("button Challenge Back", Engine.GuiLines);
			TapGui("Challenge Back");
			Assert.Equal((int)data_structures.states.NEED_NEW_CHALLENGE, Number(Between(Jo, Me), "state"));
			Assert.Contains("label waiting for Jo Banks", Engine.GuiLines);
		}
		finally
		{
			Engine.DebugBuild = false;
		}
	}

	/// <summary>
	/// A new player's first visit creates the player, then lists the friends who play as players.
	/// </summary>
	[Fact]
	public void ANewPlayersFirstVisitListsTheFriendsWhoPlay()
	{
		Start();
		SignIn();
		Tap("fb friends button");
		Assert.True(Shows("Alex Racer") && Shows("Set a challenge") && !Shows("Start playing"));
	}

	/// <summary>
	/// The older screens' rows are the friends who play; Challenge on one challenges that friend,
	/// not the one at the row's place in the name-sorted friend list (Alex, who does not play).
	/// </summary>
	[Fact]
	public void OldChallengeScreensChallengeTheFriendOnTheRow()
	{
		Engine.DebugBuild = true;
		try
		{
			string folder = Start();
			File.WriteAllText(Path.Combine(folder, "challenge-server.json"), "{ \"players\": { \"" + Jo + "\": { \"friend_ids\": [ \"" + Me + "\" ] } } }");
			TapGui("Start");
			TapGui("Challenge Facebook Friend");
			TapGui("Challenge");
			Assert.Equal(new[] { Jo + "" }, ChallengeServer.Challenges.Cast<Hashtable>().Select(c => (string)c["friend_id"]));
		}
		finally
		{
			Engine.DebugBuild = false;
		}
	}

	/// <summary>
	/// The stunt's end took the snapshot: Facebook gets it with the text.
	/// </summary>
	[Fact]
	public void TheEndOfAStuntPostsTheResultAndPaysTheReward()
	{
		Start();
		TestGame.Do("tap STUNTS;tap Play;tap stage 1 button;wait 12;tap PLAY;wait 4;place Car 0 0.5 45;trigger StartTrigger Car;place Car 0 3 75;trigger EndTrigger Car;wait 12");
		Assert.True(Shows("Bronze medal!"));
		int coins = PlayerProgress.GetStigCoins();
		int sent = StandIn.Recorded.Lines.Count;

		Tap("facebook");
		Assert.True(Shows("POST TO FACEBOOK") && Shows("+5"));
		Tap("OK");
		Tap("twitter");
		Tap("OK");
		Engine.Run(5f);
		Assert.Equal(coins + 5 + 5, PlayerProgress.GetStigCoins());
		Assert.Equal(new[] { "facebook image: " + SocialHelper.GetTextToPostOnFacebook(), "twitter post by Sam Driver: " + SocialHelper.GetTextToPostOnTwitter() },
			Sent(sent).Select(l => l.Split(" [")[0]));
		Assert.False(Shows("facebook") || Shows("twitter"));
	}

	[Fact]
	public void SharingTheCollectionPostsItsPicture()
	{
		Start();
		Tap("MORE");
		Tap("collection button");
		Engine.Run(2f);
		Assert.True(File.Exists(Path.Combine(Application.temporaryCachePath, "ShareCollection.png")));
		int sent = StandIn.Recorded.Lines.Count;
		Tap("facebook");
		Tap("twitter");
		Engine.Run(5f);
		Assert.Equal(new[] { "facebook image: Look at my car collection in Car Stunts! [", "twitter post by Sam Driver: My Car Stunts car collection #CarStunts [" },
			Sent(sent).Select(l => l.Substring(0, l.IndexOf('[') + 1)));
	}

	/// <summary>
	/// Beat and fail move the challenge on a state and score for the side that won: the creator's
	/// tally is wins, the friend's losses.
	/// </summary>
	[Fact]
	public void BeatAndFailMoveTheChallengeOnAndScoreForTheWinner()
	{
		foreach (bool mine in new[] { true, false })
		{
			foreach (bool beat in new[] { true, false })
			{
				Hashtable data = new Hashtable { { "state", 1 }, { "wins", 3 }, { "losses", 5 } };
				data_structures.allChallenges = new ArrayList { new Hashtable { { "player_id", Me }, { "friend_id", Jo }, { "challenge_data", data } } };
				data_structures.challenge_selected = 0;
				data_structures.my_challenge[0] = mine;
				if (beat)
				{
					data_structures.beatCurrentChallenge();
				}
				else
				{
					data_structures.failCurrentChallenge();
				}
				bool creatorScores = mine == beat;
				Assert.Equal(new[] { 2, creatorScores ? 4 : 3, creatorScores ? 5 : 6 }, new[] { Number(data, "state"), Number(data, "wins"), Number(data, "losses") });
				Assert.StartsWith("{ \"player_id\" : " + Me + ", \"friend_id\" : " + Jo + ", \"challenge_data\" : {", data_structures.challenge_dataJSON);
			}
		}
	}

	/// <summary>
	/// A nudge from the friends page describes that friend's challenge, also when an earlier
	/// challenge (one this player resigned) is left out of the challenges page.
	/// </summary>
	[Fact]
	public void ANudgeDescribesTheFriendsChallengeBesideAResignedOne()
	{
		Start();
		ChallengeServer.AddChallenge(Me, Alex, new Hashtable { { "state", (int)FriendChallengesMenuPage.FCDataState.PendingDeleteP1 } });
		ChallengeServer.AddChallenge(Me, Jo, new Hashtable { { "state", 4 }, { "CurrentStuntNum", 0 }, { "CurrentStuntStage", 1 }, { "CurrentThreshold", 4500 } });
		SignIn();
		Tap("fb friends button");
		Tap("Nudge");
		Assert.True(Shows("Car Stunts - SamDriver challenges you to Just jump 45.00 metres in Long jump. Play now!"));
	}

	/// <summary>
	/// A challenge list the server refused, or no reply at all, shows the page's connection error.
	/// </summary>
	[Fact]
	public void ARefusedOrMissingChallengeListShowsTheConnectionError()
	{
		Start();
		SignIn();
		Tap("back");
		Tap("back");
		Engine.HostMap["www.challenge-server.example"] = "127.0.0.1:1";
		Tap("PLAY FRIENDS");
		Engine.Run(5f);
		Assert.Null(Generic_Error.error_text);
		Assert.True(Shows("Error") && Shows("Could not connect. Please try again later."));

		database_access.comp.FormatRefreshChallenges("{\"success\":false}");
		Engine.Run(2f);
		Assert.Equal("{\"success\":false}", Generic_Error.error_text);
		Assert.True(Shows("Error"));
	}
}
