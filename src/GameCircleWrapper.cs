/*
 * Forwards each call to GameCircle only when AndroidUtils.isAmazonBuild is true and otherwise does
 * nothing, so callers can invoke it on any build without their own platform checks.
 * showAchievementsOverlay also records an analytics access after opening the overlay.
 */
using UnityEngine;

public static class GameCircleWrapper
{
	public static void init(bool hasNoLocalGameProgress)
	{
		// Only the next single statement is guarded by this check.
		if(AndroidUtils.isAmazonBuild)
		GameCircle.init(hasNoLocalGameProgress);
	}

	public static void submitScore(string leaderboardId, long score)
	{
		if(AndroidUtils.isAmazonBuild)
		GameCircle.submitScore(leaderboardId,score);
	}

	public static void requestLeaderboards()
	{
		if(AndroidUtils.isAmazonBuild)
		GameCircle.requestLeaderboards();
	}

	public static void showLeaderboardsOverlay()
	{
		if(AndroidUtils.isAmazonBuild)
		GameCircle.showLeaderboardsOverlay();
	}
	
	public static void updateAchievementProgress(string achievementId, float progress)
	{
		if(AndroidUtils.isAmazonBuild)
		GameCircle.updateAchievementProgress(achievementId,progress);
	}
	
	public static void showAchievementsOverlay()
	{
		if(AndroidUtils.isAmazonBuild)
		{
			GameCircle.showAchievementsOverlay();
			// Logged only on Amazon builds, after the overlay call returns.
			Game.comp.analytics.AccessGameCircle();
		}
	}
	
	public static void setPopUpLocation (GameCirclePopupLocation location)
	{
		if(AndroidUtils.isAmazonBuild)
		GameCircle.setPopUpLocation(location);
	}
	
	public static void loadIcon(string achievementId)
	{
		if(AndroidUtils.isAmazonBuild)
		GameCircle.loadIcon(achievementId);
	}
}
