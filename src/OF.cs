/// <summary>
/// Static calls for achievements, high-score submission, opening a dashboard page and in-game or
/// social notifications. Every method body is empty, so these calls have no effect, and
/// releaseVersionString returns no text.
/// </summary>
public static class OF
{
  public static string releaseVersionString
  {
    get
    {
      return string.Empty;
    }
  }

  public static void UnlockAchievement(string achievementId)
  {
  }

  public static void UnlockAchievement(long achievementId)
  {
  }

  public static void SubmitHighScore(long score, string displayText, long leaderboardId, bool silently)
  {
  }

  public static void LaunchDashboard(OpenFeint.eDashboardPage dashboardPage)
  {
  }

  public static void UpdateAchievement(long achievementId, int percentageComplete, bool showNotification)
  {
  }

  public static void InGameNotification(string message, string imageName)
  {
  }

  public static void SendSocialNotification(string text, string imageIdentifierName)
  {
  }
}
