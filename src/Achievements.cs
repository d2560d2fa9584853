/// <summary>
/// The achievements the player has earned, kept up to date on the leaderboard service before
/// its dashboard opens: the first bronze, silver and gold medals and the first goal beaten.
/// </summary>
public static class Achievements
{
	static readonly string[] m_Ids = { "firstbronze", "firstsilver", "firstgold", "firstgoal" };

	public static void MakeSureAchievementsUptoDate()
	{
		int[] counts =
		{
			PlayerProgress.GetTotalBronzeWon(),
			PlayerProgress.GetTotalSilverWon(),
			PlayerProgress.GetTotalGoldWon(),
			PlayerProgress.GetNumberOfGoalsBeaten(),
		};
		for (int i = 0; i < m_Ids.Length; i++)
		{
			int percent = counts[i] > 0 ? 100 : 0;
			if (AndroidUtils.isAmazonBuild)
			{
				GameCircleWrapper.updateAchievementProgress(m_Ids[i], percent);
			}
			else
			{
				OF.UpdateAchievement(i + 1, percent, false);
			}
		}
	}
}
