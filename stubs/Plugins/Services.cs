// Stands in for the leaderboard and ad SDKs: GameCircle (Amazon), the GameCenter data classes,
// AdMob, LoopMe and FlurryAndroid. No ads to show and no leaderboard service: calls are recorded
// in StandIn.Recorded, and no ad event is ever raised.
using System;
using StandIn;

#pragma warning disable 67 // events never raised: no ad to show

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
	public static void onStartSession(string apiKey, bool initializeAds, bool enableTestAds) { Recorded.Add("flurry session start"); }
	public static void onEndSession() { Recorded.Add("flurry session end"); }
	public static void fetchAdsForSpace(string adSpace, FlurryAdPlacement adSize) { Recorded.Add("flurry fetch ads {0}", adSpace); }
	public static bool checkIfAdIsAvailable(string adSpace, FlurryAdPlacement adSize, long timeout) { return false; }
	public static void displayAd(string adSpace, FlurryAdPlacement adSize, long timeout) { Recorded.Add("flurry display ad {0}: none to show", adSpace); }
	public static void removeAd(string adSpace) { Recorded.Add("flurry remove ad {0}", adSpace); }
}
