/*
 * Drives the end-of-stunt results board. It caches the selected group, stunt, challenge and goal
 * state when the scene starts, listens for stunt broadcasts, and on a completed play runs
 * ShowCoroutine to fill in the board and reveal it piece by piece. Start and Restart broadcasts
 * snapshot the trophies held before the attempt, so TrophiesCoroutine can blink only the tiers
 * newly earned. A Restart hides the board and overlay and stops any reveal still running. The
 * reveal is bracketed by StartedSequence and FinishedSequence broadcasts and ends by reporting
 * success or failure to analytics.
 */
using System.Collections;
using Dravevia;
using UnityEngine;
using System;


/// <summary>
/// Controls the state of the stunt scoreboard.
/// </summary>
public class ScoreboardController : CustomMonoBehaviour, IBroadcastListener
{
    /// <summary>
    /// Group index cached from the selection in Start; FC play and goal play can override it there.
    /// </summary>
    private uint m_Group = 0;

    private uint m_Stunt = 0;

    private uint m_Challenge = 0;

    /// <summary>
    /// True when a goal is being played. Goal plays show the board only on a beaten standard goal,
    /// and they hide the best line and trophies.
    /// </summary>
    private bool m_IsGoal = false;

    /// <summary>
    /// Trophy flags held before the current attempt, refreshed on Start and Restart broadcasts.
    /// TrophiesCoroutine compares them with the post-play state to choose which tiers to blink.
    /// </summary>
    private bool m_Bronze = false;

    private bool m_Silver = false;

    private bool m_Gold = false;

    private Stunt.Measure m_Measure = Stunt.Measure.null_measure;

    private Stunt.StuntType m_Stunttype = Stunt.StuntType.Null;

    bool IBroadcastListener.Listen(IBroadcast broadcast)
    {
        // Only StuntBroadcast is acted on; other broadcast names fall straight through to the
        // return.
        if (broadcast.name == "StuntBroadcast")
        {
            StuntBroadcast.Content content = (StuntBroadcast.Content) broadcast.content;

            Dev.Log("ScoreboardController listens to StuntBroadcast: {0}", content);

            if (content == StuntBroadcast.Content.Intro)
            {
            }
            else if (content == StuntBroadcast.Content.Restart)
            {
                // Restart removes whatever a previous reveal put on screen. StopAllCoroutines then
                // halts a reveal still in progress, so it cannot show the board again afterwards.
                StuntCommon.comp.inStuntScoreboard.hidden = true;
 
                Game.comp.screenOverlay.hidden = true;

                StopAllCoroutines();
            }
            else if (content == StuntBroadcast.Content.Completed)
            {
                // For goals the board appears only when the last reward is a beaten standard goal,
                // and any other goal outcome shows nothing. Non-goal plays always show it.
                if (m_IsGoal)
                {
                    if (RewardHandler.GetLastReward() == RewardHandler.rewardFlags.R_BEATENSTANDARDGOAL)
                    {
                        StartCoroutine(ShowCoroutine());
                    }
                }
                else
                {
                    StartCoroutine(ShowCoroutine());
                }
            }
            else if (content == StuntBroadcast.Content.Failed)
            {
            }

            // Runs after the if/else chain above, so a Restart both clears the board there and
            // refreshes title, best and trophy snapshot here.
            if (content == StuntBroadcast.Content.Start || content == StuntBroadcast.Content.Restart)
            {
                UpdateTitle();

                UpdateBest();

                // Snapshot of trophies held before this attempt. It is taken at start so the
                // comparison after the play can tell new trophies from old ones.
                StuntDataManager.QuickCheckForTrophies(m_Stunt, m_Challenge, out m_Bronze, out m_Silver, out m_Gold);
            }
        }

        return false;
    }
    
    protected virtual void Start()
    {
        broadcasts = new[] { "PopupBoxBroadcast", "StuntBroadcast" };

        listenToBroadcasts = true;

        // In FC play the group is not taken from the selection. It is looked up from the selected
        // stunt and written back to Game.comp.selectedGroup before being cached.
        if (Game.comp.IsPlayingFC())
        {
            Game.comp.selectedGroup = (uint)StuntDataManager.GetGroupNumForStunt((int) Game.comp.selectedStunt);
        }

        m_Group = Game.comp.selectedGroup;

        m_Stunt = Game.comp.selectedStunt;

        m_Challenge = Game.comp.selectedChallenge;

        m_IsGoal = Game.comp.IsPlayingGoal();

        // A goal overrides the group with the goal's own group number, so the location text
        // follows the goal.
        if (m_IsGoal)
        {
            m_Group = (uint) Goals.GetGroupNumber(Game.comp.selectedGoal);
        }

        m_Measure = StuntDataManager.GetStuntMeasure((int)Game.comp.selectedStunt);

        m_Stunttype = StuntDataManager.GetStuntType((int)Game.comp.selectedStunt);
    }
    
    protected virtual void Update() {}

    protected virtual void OnDestroy()
    {
        listenToBroadcasts = false;
    }

    private void UpdateTitle()
    {
        string strTitle = StuntDataManager.GetTargetString();

        StuntCommon.comp.inStuntScoreboard.titleText = strTitle.ToUpper();
    }

    private void UpdateBest()
    {
        if (m_IsGoal == false)
        {
            string strBest = StuntDataManager.GetCurrentPersonalBestString(m_Stunt, m_Challenge).ToUpper();

            StuntCommon.comp.inStuntScoreboard.bestText = strBest;
        }
    }

    /// <summary>
    /// Sets each trophy slot from the before and after flags. A tier held before is shown at once,
    /// a tier newly earned blinks, and a tier still unearned is left untouched. For one new tier,
    /// nine passes set true, false, true and so on, ending on true because nine is odd. The passes
    /// are 0.1 s apart, so each new tier takes 0.9 s, and tiers blink one after another from bronze
    /// to gold.
    /// </summary>
    private IEnumerator TrophiesCoroutine(bool isGoal)
    {
        bool nBronze, nSilver, nGold;

        // Trophy state after the play.
        StuntDataManager.QuickCheckForTrophies(m_Stunt, m_Challenge, out nBronze, out nSilver, out nGold);

        // Have to do this here to preserve the trophy animation
        StuntCommon.comp.inStuntScoreboard.trophies = (isGoal == false);

        // For goals the trophy block stays hidden, and no slot is set or animated.
        if (isGoal == false)
        {
            for (int i = 0; i < 3; i++)
            {
                // Picks the pre-play flag for tier i: 0 is bronze, 1 is silver, 2 is gold.
                bool bTrophyToDisplay = (i == 0) ? m_Bronze : ((i == 1) ? m_Silver : m_Gold);

                bool bTrophyToAnimate = !bTrophyToDisplay;

                if (bTrophyToAnimate)
                {
                    bTrophyToDisplay = (i == 0) ? nBronze : (i == 1) ? nSilver : nGold;

                    if (bTrophyToDisplay)
                    {
                        int iCountRemaining = 9;

                        float fWaitDuration = 0.1f;

                        while (iCountRemaining > 0)
                        {
                            if (i == 0)
                            {
                                StuntCommon.comp.inStuntScoreboard.bronze = bTrophyToDisplay;
                            }
                            else if (i == 1)
                            {
                                StuntCommon.comp.inStuntScoreboard.silver = bTrophyToDisplay;
                            }
                            else
                            {
                                StuntCommon.comp.inStuntScoreboard.gold = bTrophyToDisplay;
                            }

                            bTrophyToDisplay = !bTrophyToDisplay;

                            --iCountRemaining;

                            yield return new WaitForSeconds(fWaitDuration);
                        }
                    }
                }
                else
                {
                    if (i == 0)
                    {
                        StuntCommon.comp.inStuntScoreboard.bronze = true;
                    }
                    else if (i == 1)
                    {
                        StuntCommon.comp.inStuntScoreboard.silver = true;
                    }
                    else
                    {
                        StuntCommon.comp.inStuntScoreboard.gold = true;
                    }
                }
            }
        }

        yield return null;
    }


    /// <summary>
    /// Waits for the HUD to hide and any popup box to close, then fills every scoreboard field and
    /// shows the overlay and the board. It then reveals the score bar, trophies, big box, rewards
    /// and FC wins/losses in turn. Each step is gated by a wait plus a popup check, so a popup
    /// arriving mid-sequence pauses the reveal.
    /// </summary>
    private IEnumerator ShowCoroutine()
    {
        Dev.Log("ScoreboardController.ShowCoroutine");

        // Polls once per frame; if the HUD never hides, the sequence never starts.
        while (StuntCommon.comp.inStuntHud.hidden == false)
        {
            yield return null;
        }

        yield return StartCoroutine(PopupBox.WaitUntilNoActivePopupBox());

        // Broadcast that the scoreboards are appearing
        
        BroadcastManager.comp.QueueBroadcast(new ScoreboardBroadcast(ScoreboardBroadcast.Content.StartedSequence));

        // Main box title
        Challenge currentChallenge = ChallengeManager.comp.currentChallenge;

        // Delay in seconds between reveal steps.
        var wait = 0.3f;

        bool nBronze = false;
        bool nSilver = false;
        bool nGold = false;

        StuntDataManager.QuickCheckForTrophies(m_Stunt, m_Challenge, out nBronze, out nSilver, out nGold);

        uint grp = m_Group;

        // The group index counts from 0 while the text keys count from 1, so group 2 reads the key
        // stuntgroup3Mess.
        string text = TextHandler.GetString("stuntgroup" + (grp + 1u) + "Mess").ToUpper();

        StuntCommon.comp.inStuntScoreboard.locationText = text;

        uint stunt = m_Stunt;
        
        // Goals use the goal title; stunts use the stunt name.
        if (Game.comp.IsPlayingGoal())
        {
            StuntCommon.comp.inStuntScoreboard.stuntText = Goals.GetGoalTitleString(Game.comp.selectedGoal).ToUpper();
        }
        else
        {
            StuntCommon.comp.inStuntScoreboard.stuntText = StuntDataManager.GetStuntName((int)stunt).ToUpper();
        }

        uint challenge = m_Challenge;

        bool isGoal = m_IsGoal;

        // All texts are fetched here, before the board is shown, so the later steps only toggle
        // visibility.
        StuntCommon.comp.inStuntScoreboard.scoreText = StuntDataManager.GetLastPlayResultString(m_Stunt).ToUpper();

        // scoreboard bigbox
        StuntCommon.comp.inStuntScoreboard.bigBoxText = RewardHandler.Getresultsmainstring();

        StuntCommon.comp.inStuntScoreboard.bigboxstring = RewardHandler.Getresultsmainstring();

        StuntCommon.comp.inStuntScoreboard.bigboxstring2 = RewardHandler.Getresultsmainstring2();

        StuntCommon.comp.inStuntScoreboard.bigboxstring3 = RewardHandler.Getresultsmainstring3();

        StuntCommon.comp.inStuntScoreboard.bigboxstring4 = RewardHandler.Getresultsmainstring4();

        StuntCommon.comp.inStuntScoreboard.localtime = 0;

        // Current thresholds
        StuntCommon.comp.inStuntScoreboard.bronzeText = StuntDataManager.GetBronzeThresholdString(stunt, challenge).ToUpper();

        StuntCommon.comp.inStuntScoreboard.silverText = StuntDataManager.GetSilverThresholdString(stunt, challenge).ToUpper();

        StuntCommon.comp.inStuntScoreboard.goldText = StuntDataManager.GetGoldThresholdString(stunt, challenge).ToUpper();

        // Rewards
        StuntCommon.comp.inStuntScoreboard.permits = PlayerProgress.GetLastPermitsReward();

        StuntCommon.comp.inStuntScoreboard.nuts = PlayerProgress.GetLastGoldNutsReward();

        StuntCommon.comp.inStuntScoreboard.dollars = PlayerProgress.GetLastStigDollarsReward();

        StuntCommon.comp.inStuntScoreboard.viewers = PlayerProgress.GetLastPlayViewerAppealResult(); ;
        Dev.Log("StuntCommon.comp.inStuntScoreboard.viewers=" + StuntCommon.comp.inStuntScoreboard.viewers);
        StuntCommon.comp.inStuntScoreboard.xp = PlayerProgress.GetLastXPPointsReward();

        // Extra
        StuntCommon.comp.inStuntScoreboard.extraText1L = TextHandler.GetString("timeMess");

        // Entries 2 and 3 of the current challenge's measurement list feed the two extra rows, so
        // the list needs at least four entries.
        StuntCommon.comp.inStuntScoreboard.extraText1R = currentChallenge.stuntMechanism.measurement[2];

        StuntCommon.comp.inStuntScoreboard.extraText2L = TextHandler.GetString("cogsMess");

        // Stunt ids 25 and 26 replace the second extra label with their own pickup labels; every
        // other stunt keeps cogsMess.
        if (Game.comp.selectedStunt == 25)
        {
            StuntCommon.comp.inStuntScoreboard.extraText2L = TextHandler.GetString("pumpkinpickupsMess");
        }

        if (Game.comp.selectedStunt == 26)
        {
            StuntCommon.comp.inStuntScoreboard.extraText2L = TextHandler.GetString("presentpickupsMess");
        }

        StuntCommon.comp.inStuntScoreboard.extraText2R = currentChallenge.stuntMechanism.measurement[3];

        // Wait a bit...
        yield return new WaitForSeconds(wait);

        yield return StartCoroutine(PopupBox.WaitUntilNoActivePopupBox());

        // Make the overlay appear
        
        Game.comp.screenOverlay.depth = Dravevia.UIDEPTH.Y;

        // Depth, camera depth and colour are set before unhiding, so the overlay's next refresh
        // applies them together with the visibility change.
        Game.comp.screenOverlay.cameraDepth = 30;

        Game.comp.screenOverlay.colour = ScreenOverlay.DefaultColour;

        Game.comp.screenOverlay.hidden = false;

        // show the scoreboard

        if (Game.comp.IsPlayingFC())
        {
            // From here on FC play is treated like a goal, which hides the best bar and trophies;
            // m_IsGoal itself is left unchanged.
            isGoal = true;
        }

        StuntCommon.comp.inStuntScoreboard.hidden = false;

        // Test for the best bar, hide it if a goal stunt
       
        StuntCommon.comp.inStuntScoreboard.bestBar = (isGoal == false);

        // Every sub-part starts hidden so the steps below can reveal them one at a time.
        StuntCommon.comp.inStuntScoreboard.extraBar1 = false;

        StuntCommon.comp.inStuntScoreboard.extraBar2 = false;

        StuntCommon.comp.inStuntScoreboard.scoreBar = false;

        StuntCommon.comp.inStuntScoreboard.trophies = false;

        StuntCommon.comp.inStuntScoreboard.bigBox = false;

        StuntCommon.comp.inStuntScoreboard.rewards = false;

        StuntCommon.comp.inStuntScoreboard.FCWinsLosses = false;

        yield return new WaitForSeconds(wait);

        yield return StartCoroutine(PopupBox.WaitUntilNoActivePopupBox());

        //Show score bar

        if (m_Measure == Stunt.Measure.points && m_Stunttype == Stunt.StuntType.Collectemup)
        {
        }

        StuntCommon.comp.inStuntScoreboard.scoreBar = true;

        yield return new WaitForSeconds(wait);

        yield return StartCoroutine(PopupBox.WaitUntilNoActivePopupBox());

        // Show trophies

        yield return StartCoroutine(TrophiesCoroutine(isGoal));

        // Show rewards bigbox
        yield return new WaitForSeconds(wait);

        yield return StartCoroutine(PopupBox.WaitUntilNoActivePopupBox());

        StuntCommon.comp.inStuntScoreboard.bigBox = true;

        // Show rewards icons

        yield return new WaitForSeconds(wait);

        yield return StartCoroutine(PopupBox.WaitUntilNoActivePopupBox());

        StuntCommon.comp.inStuntScoreboard.rewards = true;

        //Show friend challenge wins/losses

        if (Game.comp.IsPlayingFC() && RewardHandler.GetLastReward() == RewardHandler.rewardFlags.R_BEATENFC)
        {
            // Wins/losses appear, and a win is recorded, only when the last reward is a beaten FC.
            StuntCommon.comp.inStuntScoreboard.FCWinsLosses = true;

            FriendChallengesMenuPage.AddtoFCWins();
        }

        // Broadcast that the scoreboards are complete, and we can let the player select the next action
        BroadcastManager.comp.QueueBroadcast(new ScoreboardBroadcast(ScoreboardBroadcast.Content.FinishedSequence));

        // Analytics are sent only after FinishedSequence, a further one-second wait and another
        // popup check.
        yield return new WaitForSeconds(1);

        yield return StartCoroutine(PopupBox.WaitUntilNoActivePopupBox());
        
        //send to analytics the scoredata
        
        RewardHandler.rewardFlags rf = RewardHandler.GetLastReward();
        // Only the two failure flags count as failure; every other reward flag is reported as
        // success.
        bool fail = false;

        if (rf == RewardHandler.rewardFlags.R_FAILEDFC)
        {
            fail = true;
        }
        if (rf == RewardHandler.rewardFlags.R_ANYCHALLENGEFAILED)
        {
            fail = true;
        }
        
        if (fail)
        {
            if (Game.comp.IsPlayingGoal())
            {
                // The fail count is updated before it is sent, so the reported value already
                // reflects this attempt.
                PlayerProgress.UpdateLastGoalFailedCount(Game.comp.selectedGoal);
                Game.comp.analytics.EngageGoalFail(Game.comp.selectedGoal, PlayerProgress.m_lastgoalfailcount);
            }
            else
            {
                PlayerProgress.UpdateLastStuntFailedCount((int)Game.comp.selectedStunt,
                    (int)Game.comp.selectedChallenge);
                Game.comp.analytics.EngageStuntFail((int)Game.comp.selectedStunt, (int)Game.comp.selectedChallenge, PlayerProgress.m_laststuntfailcount);
            }
        }
        else
        {
            #region analytics
            if (Game.comp.IsPlayingGoal())
            {
                // On success the accumulated fail count is sent first and only then zeroed;
                // reversing the two lines would always report zero.
                Game.comp.analytics.EngageGoalSuccess(Game.comp.selectedGoal, PlayerProgress.m_lastgoalfailcount);
                PlayerProgress.ZeroLastGoalFailedCount();
            }
            else
            {
                Game.comp.analytics.EngageStuntSuccess((int)Game.comp.selectedStunt,
                    (int)Game.comp.selectedChallenge, PlayerProgress.m_laststuntfailcount);
                PlayerProgress.ZeroLastStuntFailedCount();
            }
            #endregion
        }

    }

}
