// Stands in for the leaderboard and ad SDKs: GameCircle (Amazon), the GameCenter data classes,
// AdMob, LoopMe and FlurryAndroid. No leaderboard service and no AdMob ad: calls are recorded in
// StandIn.Recorded. Flurry has an ad for each space that was fetched: the plugin says so on a later
// frame, and a displayed ad shows among the host's native dialogs until its Close is pressed.
using System;
using System.Collections.Generic;
using StandIn;

#pragma warning disable 67 // AdMob's events never raised: no ad to show

public enum GameCirclePopupLocation
{
	BOTTOM_CENTER,
	TOP_CENTER
}

public static class GameCircle
{
	public static void init(bool hasNoLocalGameProgress) { Recorded.Add("gamecircle init"); }
	public static void submitScore(string leaderboardId, long score) { Recorded.Add("gamecircle score {0}: {1}", leaderboardId, score); }
	public static void requestLeaderboards() { }
	public static void showLeaderboardsOverlay() { Recorded.Add("gamecircle leaderboards overlay"); }
	public static void updateAchievementProgress(string achievementId, float progress) { Recorded.Add("gamecircle achievement {0}: {1}", achievementId, progress); }
	public static void showAchievementsOverlay() { Recorded.Add("gamecircle achievements overlay"); }
	public static void setPopUpLocation(GameCirclePopupLocation location) { }
	public static void loadIcon(string achievementId) { }
}

// Only named as the element types of GameCenter.cs's native callbacks, which nothing sends.
public class GameCenterPlayer { }
public class GameCenterLeaderboard { }
public class GameCenterScore { }
public class GameCenterAchievementMetadata { }
public class GameCenterAchievement { }

public class AdMob
{
	static readonly AdMob s_Instance = new AdMob();

	public static AdMob instance { get { return s_Instance; } }

	public static event Action onReceivedAd;
	public static event Action<string> onDidNotReceiveAd;

	public bool isEnabled { get { return false; } }
}

public class LoopMe : UnityEngine.MonoBehaviour
{
	public void Load()
	{
		Recorded.Add("loopme load: no offers");
	}
}

public enum FlurryAdPlacement
{
	AppSpot,
	BeforeGameStarts,
	Main
}

public static class FlurryAndroid
{
	static readonly HashSet<string> s_Received = new HashSet<string>();

	/// <summary>An ad was received for the space named (the native side's answer to a fetch).</summary>
	public static event Action<string> adReceivedForSpace;

	public static void onStartSession(string apiKey, bool initializeAds, bool enableTestAds) { Recorded.Add("flurry session start"); }
	public static void onEndSession() { Recorded.Add("flurry session end"); }

	public static void fetchAdsForSpace(string adSpace, FlurryAdPlacement adSize)
	{
		Recorded.Add("flurry fetch ads {0}", adSpace);
		Plugin.Later(() =>
		{
			s_Received.Add(adSpace);
			if (adReceivedForSpace != null) adReceivedForSpace(adSpace);
		});
	}

	public static bool checkIfAdIsAvailable(string adSpace, FlurryAdPlacement adSize, long timeout) { return s_Received.Contains(adSpace); }

	public static void displayAd(string adSpace, FlurryAdPlacement adSize, long timeout)
	{
		if (!s_Received.Contains(adSpace))
		{
			Recorded.Add("flurry display ad {0}: none to show", adSpace);
			return;
		}
		Recorded.Add("flurry display ad {0}", adSpace);
		NativeDialogs.Show("ad", "Flurry ad", "the advertiser's video for " + adSpace, new string[] { "Close" }, button => { });
	}

	public static void removeAd(string adSpace) { Recorded.Add("flurry remove ad {0}", adSpace); }
}
