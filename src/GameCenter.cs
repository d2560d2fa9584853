/*
 * Holds a scene-wide GameCenter component, reachable through a static instance, and relays report
 * results to static events that other code can subscribe to. Awake registers the instance and,
 * outside debug builds, disables the sibling GameCenterEventListener; OnDestroy clears the
 * instance again. The availability and player queries return false or an empty string. The Show
 * and Report methods are marked Conditional, so calls to them compile away unless the ENABLED
 * symbol is defined. Four of the private callback methods forward score and achievement report
 * outcomes to the matching events.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GameCenter : MonoBehaviour
{
	static GameCenter m_Instance;
	
	/// <summary>
	/// Each event starts with an empty delegate, so raising it with no subscribers does not throw a
	/// NullReferenceException.
	/// </summary>
	public static event Action<string> onReportScoreSucceeded = delegate(string a) { };
	public static event Action<string> onReportScoreFailed = delegate(string a) { };
	public static event Action<string> onReportAchievementSucceeded = delegate(string a) { };
	public static event Action<string> onReportAchievementFailed = delegate(string a) { };
	
	public static GameCenter instance{ get{return m_Instance;} }
	
	void Awake()
	{
		// The most recent Awake wins; instance stays null before the first Awake and after
		// OnDestroy.
		m_Instance = this;
		
		if(Debug.isDebugBuild == false)
		{
			// Expects a GameCenterEventListener on the same GameObject.
			var listener = GetComponent<GameCenterEventListener>();
			listener.enabled = false;
		}
	}
	
	void Start()
	{
		
	}
	
	void OnDestroy()
	{
		m_Instance = null;
	}

	public bool IsAvailable ()
	{
		return false;
	}

	public bool IsPlayerAuthenticated ()
	{
		return false;
	}

	public string GetPlayerIdentifier ()
	{
		return string.Empty;
	}

	public string GetPlayerAlias ()
	{
		return string.Empty;
	}

	/// <summary>
	/// Without ENABLED, the compiler drops each call to this method, including evaluation of its
	/// arguments.
	/// </summary>
	[System.Diagnostics.Conditional("ENABLED")]
	public void ShowAchievements ()
	{
		// Flags the coming pause as not ending the game, then logs the achievements access.
		Game.comp.analytics.NoGameEndOnApplicationPause();
		Game.comp.analytics.AccessAchievements();
	}

	[System.Diagnostics.Conditional("ENABLED")]
	public void ShowLeaderboards ()
	{
		Game.comp.analytics.NoGameEndOnApplicationPause();
		Game.comp.analytics.AccessLeaderboards();
	}

	[System.Diagnostics.Conditional("ENABLED")]
	public void ReportScore (string leaderboardId, int score)
	{
		
	}

	[System.Diagnostics.Conditional("ENABLED")]
	public void ReportAchievement (string achievementId, float percent)
	{
		
	}

	[System.Diagnostics.Conditional("ENABLED")]
	public void ResetAllAchievements (string achievementId, float percent)
	{
		
	}

	void playerAuthenticated () 
	{
		
	}

	void playerFailedToAuthenticate (string error) 
	{
		
	}

	void playerLoggedOut() 
	{
		
	}

	void playerDataLoaded (List<GameCenterPlayer> players)
	{
		
	}

	void loadPlayerDataFailed (string error)
	{
		
	}

	void profilePhotoLoaded (string path)
	{
		
	}

	void profilePhotoFailed (string error)
	{
		
	}

	void categoriesLoaded (List<GameCenterLeaderboard> leaderboards)
	{
		
	}

	void loadCategoryTitlesFailed (string error)
	{
		
	}

	void scoresLoaded (List<GameCenterScore> scores)
	{
		
	}

	void retrieveScoresFailed (string error)
	{
		
	}

	void retrieveScoresForPlayerIdFailed(string error)
	{

	}

	void scoresForPlayerIdLoaded (List<GameCenterScore> scores)
	{

	}

	void reportScoreFinished (string category)
	{
		// Subscribers run synchronously, in order, and receive the category string.
		onReportScoreSucceeded(category);
	}

	void reportScoreFailed (string error)
	{
		onReportScoreFailed(error);
	}

	void achievementMetadataLoaded (List<GameCenterAchievementMetadata> achievementMetadata)
	{
		
	}

	void retrieveAchievementMetadataFailed (string error)
	{
		
	}

	void resetAchievementsFinished ()
	{
		
	}

	void resetAchievementsFailed (string error)
	{

	}

	void achievementsLoaded (List<GameCenterAchievement> achievements)
	{
		
	}

	void loadAchievementsFailed (string error)
	{
		
	}

	void reportAchievementFinished (string identifier)
	{
		onReportAchievementSucceeded(identifier);
	}

	void reportAchievementFailed (string error)
	{
		// Subscribers receive the error text rather than an achievement identifier.
		onReportAchievementFailed(error);
	}
}
