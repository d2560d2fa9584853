/*
 * Exposes OpenFeint calls as static C# methods over Unity's Java bridge. Three Java class handles
 * are created when the type initializes. Most calls forward to the plugin's facade class, while a
 * few call the library's OpenFeint or Dashboard classes directly. Init builds the settings object
 * from the current activity before other calls are made. Overloads turn ids into the int or string
 * form the Java side takes, and Destroy releases the class handles.
 */
using UnityEngine;

public static class OpenFeint {
    /// <summary>
    /// Only taken by LaunchDashboard(eDashboardPage), which forwards to the parameterless overload.
    /// </summary>
    public enum eDashboardPage {
        Main,
        Leaderboards,
        Achievements,
        Challenges,
        FindFriends,
        WhosPlaying,
        GlobalChatRooms,
        GameChatRooms,
        SwitchUser
    }

    const string appName = "TG";
    const string key     = "YOUR_OPENFEINT_PRODUCT_KEY";
    const string secret  = "YOUR_OPENFEINT_PRODUCT_SECRET";
    const string id      = "YOUR_OPENFEINT_APP_ID";
    
    //Don't call OpenFeint methods til after calling Init.
    static bool calledInit = false;
    
    //cls_OpenFeintFacade is our static cache to the JAVA interface we have built...    
    static AndroidJavaClass cls_OpenFeintFacade =
        new AndroidJavaClass("com.unity3d.Plugin.OpenFeintFacade");
    
    /// <summary>
    /// Like the facade handle, these are created when the static fields initialize, before the
    /// first use of any member.
    /// </summary>
    static AndroidJavaClass cls_OpenFeint =
        new AndroidJavaClass("com.openfeint.api.OpenFeint");
        
    static AndroidJavaClass cls_Dashboard =
        new AndroidJavaClass("com.openfeint.api.ui.Dashboard");

    public static void InitAndroid()
    {
        // Passes the class constants and orientation 1.
        Init(appName,key,secret,id,1);
    }
    
    public static void Init(string name, string key, string secret, string id, int orientation)
    {
        // The using blocks release the C# handles to the player class, activity and settings
        // object once the facade call returns.
        using( var UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer") )
        {        
            using( var activity = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity") ) 
            {
                using( var settings = new AndroidJavaObject("com.openfeint.api.OpenFeintSettings", name, key, secret, id) )
                {
                    cls_OpenFeintFacade.CallStatic("Init",
                        activity,
                        settings,
                        orientation
                    );
                }
            }
        }
        
        // Set only after the facade call returns, so an exception thrown from the call leaves it
        // false.
        calledInit = true;
    }

    //Public Methods---------------------------
    public static bool isInitialized()
    {
        return calledInit;
    }
    
    public static bool isUserLoggedIn()
    {
        // A Java exception does not surface as a C# exception here; it is left pending in JNI and
        // checked right after.
        bool loginStatus = cls_OpenFeint.CallStatic<bool>("isUserLoggedIn");
        
        //Catch the exception the JNI interface put in and return false.
        if (AndroidJNI.ExceptionOccurred() != System.IntPtr.Zero ) 
        {
            // Clearing the pending exception keeps it from affecting the next JNI call, and the
            // method then reports not logged in.
            AndroidJNI.ExceptionClear();
            return false;
        }
        
        return loginStatus;
    }

    public static void OpenDashboard()
    {
        //No page specified, launch the main.
        cls_Dashboard.CallStatic("open");
    }
    
    public static void LaunchDashboard(eDashboardPage dashboardPage)
    {
        LaunchDashboard();
    }
    
    public static void LaunchDashboard()
    {
        cls_OpenFeintFacade.CallStatic("LaunchDashboard");
    }
    
    public static void LaunchLeaderboards()
    {
        cls_OpenFeintFacade.CallStatic("LaunchLeaderboards");
    }
    
    public static void LaunchAchievements()
    {
        cls_OpenFeintFacade.CallStatic("LaunchAchievements");
    }

    public static void SubmitHighScore(long score, string leaderboardId)
    {
        // Every SubmitHighScore overload ends in the string-id version. Here the display text is
        // the score's decimal form, so 1500 shows as "1500", and silent is false.
        SubmitHighScore(score, score.ToString(), leaderboardId, false);
    }
    
    public static void SubmitHighScore(long score, string displayText, long leaderboardId)
    {
        SubmitHighScore(score, displayText, leaderboardId.ToString(), false);
    }
    
    public static void SubmitHighScore(long score, string displayText, long leaderboardId, bool silently)
    {
        SubmitHighScore(score, displayText, leaderboardId.ToString(), silently);
    }

    public static void SubmitHighScore(long highscore, string displayText, string leaderBoardId, bool silent)
    {
        cls_OpenFeintFacade.CallStatic("SubmitHighScore", highscore, displayText, leaderBoardId, silent);
    }

    public static void LaunchDashboardWithLeaderboardID(string leaderboard)
    {
        // Calls the library's Dashboard class directly rather than going through the facade.
        cls_Dashboard.CallStatic("openLeaderboard",leaderboard);
    }

    public static void UnlockAchievement(string achievementId)
    {
        Dev.Log ("UnlockAchievement(string) - NOT implemented on ANDROID");
    }

    public static void UnlockAchievement(int achievementID)
    {
        cls_OpenFeintFacade.CallStatic("UnlockAchievement", achievementID);
    }
    
    public static void UnlockAchievement(long achievementID)
    {
        // The long id is cast to int; in C#'s default unchecked context, values above int.MaxValue
        // keep only their low 32 bits.
        cls_OpenFeintFacade.CallStatic("UnlockAchievement", (int)achievementID);
    }
    
    public static void UpdateAchievement(string achievementID, float percentage, bool showNotification)
    {
        Dev.Log ("UpdateAchievement(string,float,bool) - NOT implemented on ANDROID");
    }
    
    public static void UpdateAchievement(int achievementID, float percentage, bool showNotification)
    {
        cls_OpenFeintFacade.CallStatic("UpdateAchievement", achievementID, percentage, showNotification);
    }
    
    public static void UpdateAchievement(long achievementID, float percentage, bool showNotification)
    {
        cls_OpenFeintFacade.CallStatic("UpdateAchievement", (int)achievementID, percentage, showNotification);
    }

    public static void SendSocialNotification(string text, string imageName)
    {
        cls_OpenFeintFacade.CallStatic("SendSocialNotification",text,imageName);
    }
    
    public static void InGameNotification(string text, string imageName)
    {
        cls_OpenFeintFacade.CallStatic("InGameNotification",text,imageName);
    }

    public static void SubmitScore(string leaderboard, int score)
    {
        cls_OpenFeintFacade.CallStatic("SubmitScore", leaderboard, score);
    }
    
    public static void SubmitAchievement(int achievementID)
    {
        cls_OpenFeintFacade.CallStatic("SubmitAchievement", achievementID);
    }

    public static AndroidJavaObject GetHighScoresFromLeaderBoardId(string leaderboard)
    {
        // Returns the Java object as given by the facade; nothing is converted on the C# side.
        return cls_OpenFeintFacade.CallStatic<AndroidJavaObject>("GetHighScoresFromLeaderBoardId",leaderboard);
    }
    
    public static AndroidJavaObject GetAchievementById(string achievementId)
    {
        return cls_OpenFeintFacade.CallStatic<AndroidJavaObject>("GetAchievementById",achievementId);
    }
    
    public static bool IsAchievementUnlocked(string achievementId)
    {
        // A null result from the facade counts as locked.
        AndroidJavaObject achievementJO = GetAchievementById(achievementId);
        if (achievementJO != null)
            return achievementJO.Get<bool>("isUnlocked");
        return false;
    }
    
    public static AndroidJavaObject GetAchievements()
    {
        return cls_OpenFeintFacade.CallStatic<AndroidJavaObject>("GetAchievements");
    }

    public static void SwitchGameFeed()
    {
        Dev.Log("SwitchGameFeed - NOT implemented on ANDROID");
    }
    
    public static void RefreshGameFeed()
    {
        Dev.Log("RefreshGameFeed - NOT implemented on ANDROID");
    }

    public static void SwitchCustomizeGameFeed()
    {
        Dev.Log("SwitchCustomizeGameFeed - NOT implemented on ANDROID");
    }

    public static string releaseVersionString
    {
        // Always null on this platform.
        get { return null; }
    }

    public static void Destroy()
    {
        // The static fields keep pointing at the disposed handles, so this must be the last call
        // made on the class.
        cls_OpenFeintFacade.Dispose();
        cls_OpenFeint.Dispose();
        cls_Dashboard.Dispose();
    }
}
