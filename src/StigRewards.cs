/*
 * Decides whether a rewards popup is shown and fills in its contents. The reward number and type
 * come from ConfigHandler once it is ready. CanShowPopupBox first requires a bronze result and
 * unlocked stunts. It then keeps a per-reward showing counter and a dismissed flag in
 * PlayerProgress, and both reset whenever the configured reward number changes. GoThereNow queues
 * a change to the stunt select page, and DontShowAgain sets the dismissed flag. Awake publishes
 * the last created component as instance.
 */
#define LOG

using System.Collections;
using UnityEngine;
using Dravevia;

public class StigRewards : MonoBehaviour
{
    #region Variables        
    static private StigRewards m_Instance   = null;

    /// <summary>
    /// Stays 0 until Start has read the config; until then CanShowPopupBox stores 0 and shows
    /// nothing, since showing needs a number above 0.
    /// </summary>
    private int m_RewardNumber  = 0;
    private RewardType m_RewardType = RewardType.Unknown;
    #endregion

    #region Properties
    static public StigRewards instance
    {
        get { return m_Instance; }
    }
    #endregion

    #region Messages
    void Awake()
    {
        m_Instance = this;
    }
    
	IEnumerator Start()
	{
        yield return StartCoroutine( Dravevia.ConfigHandler.WaitUntilReady() );

        m_RewardNumber = Dravevia.ConfigHandler.GetInt( "StigRewardsNumber" );
        Dev.Assert( m_RewardNumber > -1 );

        // A missing config value gives 0, which is RewardType.Unknown and fails the assert below.
        m_RewardType = (RewardType)(ConfigHandler.GetInt( "StigRewardsType", 0 ));
        Dev.Assert( m_RewardType != RewardType.Unknown );

        Dev.Log( "StigRewards: Number={0}, type={1}", m_RewardNumber, m_RewardType );
    }
    #endregion

    #region Methods
    public bool CanShowPopupBox( StigRewardsPopup popup )
    {
        // Must satisfy unlock conditions to show.

        bool highIsGood;
        if( StuntDataManager.GetHighIsGood( 0 /* stunt ID */ ) == 1 )
        {
            highIsGood = true;
        }
        else
        {
            highIsGood = false;
        }
        // Unlocking is checked against the bronze threshold on stunt 0.
        int currentPersonalBest = PlayerProgress.GetCurrentPersonalBest( 0u /* stunt ID */, 3u /* medal index */ );
        // Unlockers is based on bronze, NOT on gold
        bool beatenBronze = StuntDataManager.HasBeatenBronze( 0u, 3u, currentPersonalBest, highIsGood );
        if( !beatenBronze )
        {
            return false;
        }
        
        // Don't show if stunts are locked
        bool outStuntsLocked;
        bool outChallengesLocked;
        PlayerProgress.SetStuntandChallengeLocked( out outStuntsLocked, out outChallengesLocked );
        if( outStuntsLocked )
        {
            return false;
        }
        
        // Must be within limit for popping up.
 
        int savedRewardNumber = PlayerProgress.GetStigRewardsNumber();
        Dev.Log("currentrewardnum="+savedRewardNumber+" m_RewardNumber="+m_RewardNumber);
 
        if (savedRewardNumber != m_RewardNumber) 
        {
            Dev.Log("initialised stig nag to a new reward");
 
            PlayerProgress.SetStigRewardsNumber( m_RewardNumber );
            PlayerProgress.SetStigRewardsScreenOn(0);
            PlayerProgress.SetStigRewardsDismissed(0);
        }
        else
        {
            PlayerProgress.SetStigRewardsScreenOn( PlayerProgress.GetStigRewardsScreenOn() + 1 );
        }
        
        bool show = true;
        // The popup is shown only for a reward number above 0 that the player has not dismissed.
        if( PlayerProgress.GetStigRewardsNumber() > 0 )
        {
            if (PlayerProgress.GetStigRewardsDismissed() == 1)
            {
                show = false;
            }
        }
        else
        {
            show = false;
        }
 
        if (show)
        {
            popup.goThereNowButton  = CanShowGoThereNow();
 
            int numOfTimesShown = PlayerProgress.GetStigRewardsScreenOn();
            // The Don't Show Again button uses the raw count, so it appears from the third showing
            // on.
            if (numOfTimesShown<0) numOfTimesShown=0;
            if (numOfTimesShown>=2)
                popup.dontShowAgainButton = true;
            else
                popup.dontShowAgainButton = false;
 
            // Messages cycle over three texts: counts 0, 1, 2 and 3 give nag1, nag2, nag3 and
            // nag1. The fourth showing therefore repeats the first message but keeps the button.
            numOfTimesShown %= 3;
 
            switch (numOfTimesShown)
            {
            case 1:
                popup.message = TextHandler.GetString( "rewardsnag2Mess" );
                break;
            case 2:
                popup.message = TextHandler.GetString( "rewardsnag3Mess" );
                break;
            default:
                popup.message = TextHandler.GetString( "rewardsnag1Mess" );
                break;
            }
        }
 
        return show;
    }
    
    public void Promoted()
    {
        Dev.Log( "StigRewards.Promoted" );
    }
    
    public void GoThereNow()
    {
        Dev.Log( "StigRewards.GoThereNow" );

        // Only showing pop-up of new stunt
        if( m_RewardType == RewardType.NewStunt )
        {
            int stunt = ConfigHandler.GetInt( "StigRewardsType", 1 );
            Dev.Assert( stunt > 0 );
            Dev.Log( "StigRewards: stunt={0}", stunt );
            
            // Only NewStunt rewards navigate, and the stunt's group is set on StuntGroupsBar
            // before the page change is queued.
            int stuntGroup = StuntDataManager.GetGroupNumForStunt( stunt );
            Dev.Log( "StigRewards: stuntGroup={0}", stuntGroup );

            StuntGroupsBar.SetGroupToShow( stuntGroup );
            OpenStuntSelect();
        }
    }
    
    public void DontShowAgain()
    {
        Dev.Log( "StigRewards.DontShowAgain" );

        // The flag persists until CanShowPopupBox sees a different reward number and clears it.
        PlayerProgress.SetStigRewardsDismissed(1);
    }
    
    private bool CanShowGoThereNow()
    {
        // The Go There Now button is offered only for NewStunt, the one type GoThereNow acts on.
        return m_RewardType == RewardType.NewStunt;
    }
    
    private void OpenStuntSelect()
    {
        NewMenuPage currentPage     = MainMenu.comp.m_TopPage;
        NewMenuPage destinationPage = MainMenu.comp.m_StuntSelectPage;
        // The page change is queued as a broadcast from the current top page rather than switched
        // directly.
        ChangeMenuPageBroadcast.Content broadcastContent = new ChangeMenuPageBroadcast.Content( currentPage, destinationPage );
        BroadcastManager.comp.QueueBroadcast( new ChangeMenuPageBroadcast( broadcastContent ) );
    }
    #endregion

    #region Private Types
    /// <summary>
    /// Values come from casting the StigRewardsType config int; 0 is both Unknown and the config
    /// default.
    /// </summary>
    enum RewardType
    {
        Unknown = 0,
        NewStunt = 1,
        NewChallenge = 2,
        NewCar = 3,
        VirtualCurrencySpecialOffer = 4,
        CarPartDiscount = 5
    }
    #endregion
}
