/*
 * Runs the in-stunt and results screen. It listens for three broadcast names, and on stunt
 * lifecycle messages it starts coroutines that hide every in-stunt button, wait on the scoreboard,
 * popups or adverts, and then choose which buttons to reveal. Start publishes the static instance
 * and attaches handlers to the in-stunt UI and several popup boxes. Those handlers mostly close a
 * popup and queue a StuntUIBroadcast naming the next screen; friend-challenge branches also fill
 * data_structures and queue UIBroadcast sends. Listen sets m_ScoreboardFinishedSequence and
 * SuccessCoroutine polls it. SuccessShallWeOnlyShowContinue sets AreAdvertsOnContinue, and
 * ContinueCoroutine reads it and then restores it.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Start stores this component in statics and OnDestroy clears them, so comp and go refer to the
/// most recently started instance until it is destroyed.
/// </summary>
public class StuntUI : CustomMonoBehaviour, IBroadcastListener
{
	#region Member variables
	// static
	private static StuntUI m_Component;
	
	/// <summary>
	/// Exposed through go. It is null before Start and after OnDestroy.
	/// </summary>
	private static GameObject	m_GameObject = null;

	/// <summary>
	/// Listen sets this on the scoreboard's FinishedSequence. SuccessCoroutine resets it to false
	/// and then polls it each frame, so a FinishedSequence that arrives before that reset is
	/// discarded.
	/// </summary>
	private bool m_ScoreboardFinishedSequence;

	/// <summary>
	/// Static and never reset in this class, so it survives between instances. Once IntroCoroutine
	/// sets it, no later intro gets the long first delay.
	/// </summary>
	private static bool havedelayedshowingplaybutton = false;
	#endregion
	
	/// <summary>
	/// When false, the next ContinueCoroutine skips both kinds of advert. ContinueCoroutine then
	/// sets it back to true, so a false value covers only one continue.
	/// </summary>
	private bool AreAdvertsOnContinue = true;

	#region Implementation of IBroadcastListener
	/// <summary>
	/// Dispatches on broadcast.name and ignores names it does not handle. It returns false in every
	/// case.
	/// </summary>
	bool IBroadcastListener.Listen(IBroadcast broadcast)
	{
		if (broadcast.name == "ScoreboardBroadcast")
		{
			// The content arrives as an object holding an int. It is unboxed to int before being
			// converted to the enum.
			ScoreboardBroadcast.Content content = (ScoreboardBroadcast.Content)(int)broadcast.content;
			if (content == ScoreboardBroadcast.Content.StartedSequence)
			{
				// do nothing at the moment
			}
			else if (content == ScoreboardBroadcast.Content.FinishedSequence)
			{
				// Releases SuccessCoroutine from its wait loop.
				m_ScoreboardFinishedSequence = true;
			}
		}
		else if (broadcast.name == "PopupBoxBroadcast")
		{
			PopupBoxBroadcast.Content content = (PopupBoxBroadcast.Content)broadcast.content;
			if (content.action == PopupBoxBroadcast.Action.Opened)
			{
				// The in-stunt UI stays disabled while a popup is open and is enabled again when
				// that popup closes.
				StuntCommon.comp.inStuntUI.disabled = true;
			}
			else if (content.action == PopupBoxBroadcast.Action.Closed)
			{
				StuntCommon.comp.inStuntUI.disabled = false;
			}
		}
		else if (broadcast.name == "StuntBroadcast")
		{
			StuntBroadcast.Content content = (StuntBroadcast.Content)(int)broadcast.content;
			Dev.Log("StuntUI listens to StuntBroadcast: {0}", content);
			if (content == StuntBroadcast.Content.Start)
			{
				// do nothing
			}
			else if (content == StuntBroadcast.Content.Intro)
			{
				// Coroutines started here run on this MonoBehaviour, so a Restart broadcast
				// cancels them.
				StartCoroutine(IntroCoroutine());
			}
			else if (content == StuntBroadcast.Content.Play)
			{
				StuntCommon.comp.inStuntUI.Hide();
			}
			else if (content == StuntBroadcast.Content.Restart)
			{
				// Cancels every running coroutine of this component, such as a SuccessCoroutine
				// still waiting on the scoreboard or a ContinueCoroutine waiting on an advert.
				StopAllCoroutines();
			}
			else if (content == StuntBroadcast.Content.Completed)
			{
				// A goal run counts as failed unless the last reward is R_BEATENSTANDARDGOAL. A
				// friend challenge counts as failed unless the last reward is R_BEATENFC or
				// R_SETFC. For example, with R_SETFC in a friend challenge, the second check sets
				// the flag and the third clears it, so SuccessCoroutine runs. A run that is
				// neither a goal nor a friend challenge always succeeds.
				bool completedbutlimitationnotmet = false;
				if (Game.comp.IsPlayingGoal()) {
					if ((RewardHandler.GetLastReward() != RewardHandler.rewardFlags.R_BEATENSTANDARDGOAL))
						completedbutlimitationnotmet = true;
				}
				if (Game.comp.IsPlayingFC()) {
					if ((RewardHandler.GetLastReward() != RewardHandler.rewardFlags.R_BEATENFC))
						completedbutlimitationnotmet = true;
				}
				// This check comes after the R_BEATENFC check, so it overrides that check's
				// result.
				if (Game.comp.IsPlayingFC()) {
					if ((RewardHandler.GetLastReward() == RewardHandler.rewardFlags.R_SETFC))
						completedbutlimitationnotmet = false;
				}
				if (completedbutlimitationnotmet) {
					StartCoroutine(FailCoroutine());
				}
				else {
					StartCoroutine(SuccessCoroutine());				
				}
			}
			else if (content == StuntBroadcast.Content.Failed)
			{
				StartCoroutine(FailCoroutine());
			}
		}
		return false;
	}
	#endregion
	
	#region Properties
	public static GameObject go
	{
		get { return m_GameObject; }
	}

	public static StuntUI comp
	{
		get { return m_Component; }
	}
	#endregion

	#region MonoBehaviour members
	/// <summary>
	/// Registers as a broadcast listener and attaches every UI handler. The handlers are added with
	/// +=, so each started instance adds its own set.
	/// </summary>
	protected virtual void Start()
	{
		m_GameObject = gameObject;
		m_Component = this;

		// These names must match the strings Listen compares against.
		broadcasts = new string[] {
			"StuntBroadcast",
			"PopupBoxBroadcast",
			"ScoreboardBroadcast" };
		listenToBroadcasts = true;

		// After a level pass is used, the player either goes straight to the main menu or gets the
		// end-of-stunt popup, with the back button hidden and stage selection offered.
		StuntCommon.comp.levelPassUsedPopup.onOk += delegate
		{
			StuntCommon.comp.levelPassUsedPopup.Close();
			if (ShouldKickStraightBackToMainMenu())
			{
				BroadcastManager.comp.QueueBroadcast(new StuntUIBroadcast(StuntUIBroadcast.Content.MainMenu));
			}
			else
			{
				StuntCommon.comp.endOfStuntPopupBox.backButtonHidden = true;
				StuntCommon.comp.endOfStuntPopupBox.selectStageButtonHidden = false;
				StuntCommon.comp.endOfStuntPopupBox.Open();
			}	
		};		
		StuntCommon.comp.endOfStuntPopupBox.onPlayAgain += delegate
		{
			StuntCommon.comp.endOfStuntPopupBox.Close();
			BroadcastManager.comp.QueueBroadcast(new StuntUIBroadcast(StuntUIBroadcast.Content.PlayAgain));
		};
		StuntCommon.comp.endOfStuntPopupBox.onSelectStage += delegate
		{
			StuntCommon.comp.endOfStuntPopupBox.Close();
			BroadcastManager.comp.QueueBroadcast(new StuntUIBroadcast(StuntUIBroadcast.Content.NextChallenge));
		};
		StuntCommon.comp.endOfStuntPopupBox.onGarage += delegate
		{
			StuntCommon.comp.endOfStuntPopupBox.Close();
			BroadcastManager.comp.QueueBroadcast(new StuntUIBroadcast(StuntUIBroadcast.Content.Garage));
		};
		StuntCommon.comp.endOfStuntPopupBox.onMainMenu += delegate
		{
			StuntCommon.comp.endOfStuntPopupBox.Close();
			BroadcastManager.comp.QueueBroadcast(new StuntUIBroadcast(StuntUIBroadcast.Content.MainMenu));
		};
		
		// While the second permits lesson is pending, this only flags the popup for a refresh and
		// leaves it open. Otherwise it closes the popup and returns to the in-stunt UI.
		StuntCommon.comp.endOfStuntPopupBox.onOK += delegate
		{
			
			if (PlayerProgress.ShouldWeShowSecondPermitsLesson())
			{
				StuntCommon.comp.endOfStuntPopupBox.m_RefreshRequired = true;
			}
			else
			{				
				StuntCommon.comp.endOfStuntPopupBox.Close();
				if (StuntRewards.GetDirectToNewlyOpenedStunt() != 0)
				{
					// When a newly opened stunt is pending and the first active goal number is 1,
					// 2 or 3, the play-again and special buttons are hidden. Any other goal
					// number, or no pending stunt, leaves both flags unchanged.
					bool isfirststuntingroupone=(Goals.GetFirstActiveGoalNumber()==1);
					if (Goals.GetFirstActiveGoalNumber()==2)
					{
						isfirststuntingroupone=true;	
					}
					if (Goals.GetFirstActiveGoalNumber()==3)
					{
						isfirststuntingroupone=true;	
					}
					StuntCommon.comp.inStuntUI.playAgainButtonHidden = isfirststuntingroupone;
					StuntCommon.comp.inStuntUI.specialButtonHidden = isfirststuntingroupone;
				}
				StuntCommon.comp.inStuntUI.Show();
				// The fourth and sixth lesson checks are separate ifs, so both can fire on one
				// press. Each one records its own status value before opening the permits popup.
				if (PlayerProgress.ShouldWeShowFourthPermitsLesson())
				{
					PlayerProgress.SetPermitLessonStatus(4);
					Store.comp.OpenPermitsPopup(false);
				}
				if (PlayerProgress.ShouldWeShowSixthPermitsLesson())
				{
					PlayerProgress.SetPermitLessonStatus(7);					
					Store.comp.OpenPermitsPopup(false);
				}	
				// In a friend challenge, pressing OK here concedes. It counts a loss, resets the
				// challenge state to the chosen stunt, and shows that stunt's group. It then sends
				// the concede with the current state and the raw win and loss counts.
				if (Game.comp.IsPlayingFC())
				{
					FriendChallengesMenuPage.AddtoFCLosses();
					FriendChallengesMenuPage.SetCurrentFCStateToChosenStunt();
					FriendChallengesMenuPage.SetFCLastChallenge();
					// The last attempt is cleared to -1 unless the last reward was R_FAILEDFC.
					if (RewardHandler.GetLastReward() != RewardHandler.rewardFlags.R_FAILEDFC) {
						FriendChallengesMenuPage.SetFCLastAttempt(-1);
					}
					int groupnum=0;
					groupnum = StuntDataManager.GetGroupNumForStunt((int)Game.comp.selectedStunt);
					StuntGroupsBar.SetGroupToShow(groupnum);
					BroadcastManager.comp.QueueBroadcast(new StuntUIBroadcast(StuntUIBroadcast.Content.NewStunt));
					int state = FriendChallengesMenuPage.getFCState();
					int wins=FriendChallengesMenuPage.GetRawFCWins();
					int losses=FriendChallengesMenuPage.GetRawFCLosses();
					data_structures.setConcedeChallenge(state,wins,losses);
					BroadcastManager.comp.QueueBroadcast(new UIBroadcast(UIBroadcast.Content.SendConcedeChallenge));
				}
			}
		};		
		
		// Jumps to the stunt returned by GetDirectToNewlyOpenedStunt by first selecting that
		// stunt's group in the groups bar, then queuing NewStunt.
		StuntCommon.comp.endOfStuntPopupBox.onNewStunt += delegate
		{
			StuntCommon.comp.endOfStuntPopupBox.Close();
			int groupnum = 0;
			int directtostuntnum = StuntRewards.GetDirectToNewlyOpenedStunt();
			groupnum = StuntDataManager.GetGroupNumForStunt(directtostuntnum);
			StuntGroupsBar.SetGroupToShow(groupnum);
			BroadcastManager.comp.QueueBroadcast(new StuntUIBroadcast(StuntUIBroadcast.Content.NewStunt));
		};
		
		StuntCommon.comp.endOfStuntPopupBox.onBack += delegate
		{
			StuntCommon.comp.endOfStuntPopupBox.Close();
			StuntCommon.comp.inStuntUI.Show();
		};

		StuntCommon.comp.inStuntUI.onPlay += delegate
		{
			BroadcastManager.comp.QueueBroadcast(new StuntUIBroadcast(StuntUIBroadcast.Content.Play));
		};
		
		// Starts a new friend challenge on the currently selected stunt, showing its group before
		// NewStunt is queued.
		StuntCommon.comp.inStuntUI.onSetNewChallenge += delegate
		{
			FriendChallengesMenuPage.SetCurrentFCStateToChosenStunt();
			FriendChallengesMenuPage.SetFCLastChallenge();
			int groupnum=0;
			groupnum = StuntDataManager.GetGroupNumForStunt((int)Game.comp.selectedStunt);
			StuntGroupsBar.SetGroupToShow(groupnum);
			BroadcastManager.comp.QueueBroadcast(new StuntUIBroadcast(StuntUIBroadcast.Content.NewStunt));
			Flurry.removeAdd("results_banner");
		};
		
		// The UI is hidden before the continue sequence starts, because that sequence may show
		// adverts first.
		StuntCommon.comp.inStuntUI.onNext += delegate
		{
			StuntCommon.comp.inStuntUI.Hide();
			StartCoroutine(ContinueCoroutine());
			Flurry.removeAdd("results_banner");
		};
		
		StuntCommon.comp.inStuntUI.onPlayAgain += delegate
		{
			BroadcastManager.comp.QueueBroadcast(new StuntUIBroadcast(StuntUIBroadcast.Content.PlayAgain));
			Flurry.removeAdd("results_banner");
		};

		// Routing depends on the mode. In a goal, the player goes to the main menu unless a
		// permits lesson is waiting. In a friend challenge, the challenge is sent on unless the
		// garage is locked. Otherwise the end-of-stunt popup opens.
		StuntCommon.comp.inStuntUI.onOptions += delegate
		{
			StuntCommon.comp.inStuntUI.Hide();
			if (Game.comp.IsPlayingGoal())
			{
				// A waiting lesson only matters when the player has zero race permits. In that
				// case the end-of-stunt popup opens instead of leaving for the menu.
				bool shoulwewaitforpermitslessontoberead = false;
				if (PlayerProgress.GetRacePermits() == 0) {
					if (PlayerProgress.ShouldWeShowFirstPermitsLesson())
						shoulwewaitforpermitslessontoberead  = true;
					if (PlayerProgress.ShouldWeShowThirdPermitsLesson())
						shoulwewaitforpermitslessontoberead  = true;	
					if (PlayerProgress.ShouldWeShowFifthPermitsLesson())
						shoulwewaitforpermitslessontoberead  = true;			
				}
				if (shoulwewaitforpermitslessontoberead)
				{
					StuntCommon.comp.endOfStuntPopupBox.backButtonHidden = true;
					StuntCommon.comp.endOfStuntPopupBox.selectStageButtonHidden = Game.comp.IsPlayingGoal();
					StuntCommon.comp.endOfStuntPopupBox.Open();	
				}
				else {
					BroadcastManager.comp.QueueBroadcast(new StuntUIBroadcast(StuntUIBroadcast.Content.MainMenu));
				}
			}		
			else if (Game.comp.IsPlayingFC())
			{
				// The result is sent to the friend only when the garage is not locked. It includes
				// the current stunt, stage and car class, and the last play result as the new
				// threshold.
				if (!Game.comp.LockGarageInFC()) {
					RewardHandler.GiveFCReward();
					FriendChallengesMenuPage.SetFCCurrentStuntNum((int)Game.comp.selectedStunt);
					FriendChallengesMenuPage.SetFCCurrentStuntStage((int)Game.comp.selectedChallenge);
					FriendChallengesMenuPage.SetFCCurrentCarClass((int)Game.comp.selectedCar);
					int state;
					int newthreshold=PlayerProgress.GetLastPlayResult();
					int wins=FriendChallengesMenuPage.GetRawFCWins();
					int losses=FriendChallengesMenuPage.GetRawFCLosses();
					// When getFCState() is 1, a fresh challenge is created with wins and losses
					// zeroed and state 4. Otherwise the existing challenge is sent back with state
					// 4 for player 1 or 9 for the other player.
					if (FriendChallengesMenuPage.getFCState() == 1) {
						wins=0;
						losses=0;
						state = 4;
						data_structures.setnewChallenge(state,newthreshold,wins,losses);
						BroadcastManager.comp.QueueBroadcast(new UIBroadcast(UIBroadcast.Content.SendNewChallenge));
					}
					else {
						if (FriendChallengesMenuPage.GetFCAmIPlayer1()) {
							state = 4;
						}else
						{
							state = 9;
						}
						data_structures.setnewChallengeFromCurrentFC(state,newthreshold,wins,losses);
						BroadcastManager.comp.QueueBroadcast(new UIBroadcast(UIBroadcast.Content.SendNewChallengeBack));
					}
					BroadcastManager.comp.QueueBroadcast(new StuntUIBroadcast(StuntUIBroadcast.Content.FCMenu));				
				} 
				else
				{
					StuntCommon.comp.endOfStuntPopupBox.backButtonHidden = false;
					StuntCommon.comp.endOfStuntPopupBox.selectStageButtonHidden = true;
					StuntCommon.comp.endOfStuntPopupBox.Open();
				}
			}
			else
			{
				StuntCommon.comp.endOfStuntPopupBox.backButtonHidden = true;
				StuntCommon.comp.endOfStuntPopupBox.selectStageButtonHidden = Game.comp.IsPlayingGoal();
				StuntCommon.comp.endOfStuntPopupBox.Open();	
			}
			Flurry.removeAdd("results_banner");
		};

		StuntCommon.comp.inStuntUI.onChallengeFriends += delegate
		{
			StuntCommon.comp.comingSoonPopupBox.Open();
			Flurry.removeAdd("results_banner");
		};
		
		// The result type is compared against three distinct enum members, so at most one action
		// fires. Any other value queues nothing but still removes the banner.
		StuntCommon.comp.inStuntUI.onSpecialButton += delegate
		{		
			StuntRewards.SpecialButtonType specialbuttontodo=StuntRewards.WhatToDoWithSpecialButtonOnResultsScreen();
			if (specialbuttontodo==StuntRewards.SpecialButtonType.GARAGEBUTTON) {
				BroadcastManager.comp.QueueBroadcast(new StuntUIBroadcast(StuntUIBroadcast.Content.Garage));
			}	
			if (specialbuttontodo==StuntRewards.SpecialButtonType.NEXTSTAGEBUTTON) {
				BroadcastManager.comp.QueueBroadcast(new StuntUIBroadcast(StuntUIBroadcast.Content.NextChallenge));
			}					
			if (specialbuttontodo==StuntRewards.SpecialButtonType.NEWSTUNTBUTTON) {
				int groupnum = 0;
				int directtostuntnum = StuntRewards.GetDirectToNewlyOpenedStunt();
				groupnum = StuntDataManager.GetGroupNumForStunt(directtostuntnum);
				StuntGroupsBar.SetGroupToShow(groupnum);
				BroadcastManager.comp.QueueBroadcast(new StuntUIBroadcast(StuntUIBroadcast.Content.NewStunt));
			}
			Flurry.removeAdd("results_banner");
		};

		StuntCommon.comp.inStuntUI.onFacebook += delegate
		{
			string postFacebook = SocialHelper.GetTextToPostOnFacebook();
			StuntCommon.comp.socialPostConfirmPopupBox.OpenForFacebook(postFacebook);
		};

		StuntCommon.comp.inStuntUI.onTwitter += delegate
		{
			string postTwitter = SocialHelper.GetTextToPostOnTwitter();
			StuntCommon.comp.socialPostConfirmPopupBox.OpenForTwitter(postTwitter);
		};
		
		StuntCommon.comp.comingSoonPopupBox.onOk += delegate
		{
			StuntCommon.comp.comingSoonPopupBox.Close();
		};
		
		StuntCommon.comp.WonAMedalPopupBox.onBack += delegate
		{
			StuntCommon.comp.WonAMedalPopupBox.Close();
		};

		// Posts the confirmed text with the snapshot image to the chosen site. It then hides that
		// site's button so the same results screen cannot post twice to it.
		StuntCommon.comp.socialPostConfirmPopupBox.onOk += delegate(SocialPostConfirmPopupBox.Site site, string post)
		{
			if (site == SocialPostConfirmPopupBox.Site.Facebook)
			{
				FacebookWrapper.instance.textToPost = post;
				FacebookWrapper.instance.imageToPost = SocialSnapshotCamera.instance.imageBytes;
				FacebookWrapper.instance.Post();
				StuntCommon.comp.inStuntUI.facebookButtonHidden = true;
				// Coins are awarded only when the last reward is neither R_ANYCHALLENGEFAILED nor
				// R_NULL. The amount is read from the config key on every post.
				if ((RewardHandler.GetLastReward() != RewardHandler.rewardFlags.R_ANYCHALLENGEFAILED) && (RewardHandler.GetLastReward() != RewardHandler.rewardFlags.R_NULL))
				{
					int standardSocialPostReward = Dravevia.ConfigHandler.GetInt("StandardSocialPostReward");
					PlayerProgress.SetStigCoins(PlayerProgress.GetStigCoins() + standardSocialPostReward);
				}
			}
			else if (site == SocialPostConfirmPopupBox.Site.Twitter)
			{
				TwitterWrapper.instance.textToPost = post;
				TwitterWrapper.instance.imageToPost = SocialSnapshotCamera.instance.imageBytes;
				TwitterWrapper.instance.Post();
				StuntCommon.comp.inStuntUI.twitterButtonHidden = true;
				if ((RewardHandler.GetLastReward() != RewardHandler.rewardFlags.R_ANYCHALLENGEFAILED) && (RewardHandler.GetLastReward() != RewardHandler.rewardFlags.R_NULL))
				{
					int standardSocialPostReward = Dravevia.ConfigHandler.GetInt("StandardSocialPostReward");
					PlayerProgress.SetStigCoins(PlayerProgress.GetStigCoins() + standardSocialPostReward);
				}
			}
			StuntCommon.comp.socialPostConfirmPopupBox.Close();
		};
		
		StuntCommon.comp.socialPostConfirmPopupBox.onBack += delegate
		{	
			StuntCommon.comp.socialPostConfirmPopupBox.Close();
		};
		
		// Adjusts buttons only for a non-goal play that did not fail, while the player holds race
		// permits, and only when the run just beat its first medal with none beaten before.
		StuntCommon.comp.inStuntUI.onRefresh += delegate
		{
			if (!Game.comp.IsPlayingGoal())
			{
				if (!(StuntRewards.waslastplayafail))
				{
					if (PlayerProgress.GetRacePermits() != 0)
					{
						if ((StuntRewards.haveyoujustBeatenBronze)||(StuntRewards.haveyoujustBeatenSilver)||(StuntRewards.haveyoujustBeatenGold))
						{
							if (!(StuntRewards.hadPreviouslyBeatenBronze)&&!(StuntRewards.hadPreviouslyBeatenSilver)&&!(StuntRewards.hadPreviouslyBeatenGold))
							{
								StuntRewards.SpecialButtonType buttontype=StuntRewards.WhatToDoWithSpecialButtonOnResultsScreen();
								// NEXTSTAGEBUTTON on a stage other than 3 hides both play-again
								// and next, leaving the special button as the way forward.
								if ((buttontype==StuntRewards.SpecialButtonType.NEXTSTAGEBUTTON)&&(Game.comp.selectedChallenge!=3))
								{
									// there isn't 'next stage' in this case, just 'play again' button to get to the next medal	
									StuntCommon.comp.inStuntUI.playAgainButtonHidden = true;
									StuntCommon.comp.inStuntUI.nextButtonHidden = true;
								}
								if (buttontype==StuntRewards.SpecialButtonType.NEWSTUNTBUTTON)
								{
									// there isn't 'play again' in this case, just the 'new stunt' button
									StuntCommon.comp.inStuntUI.playAgainButtonHidden = true;
								}									
							}
						}
					}		
				}
			}
		};
	}

	/// <summary>
	/// Stops listening and clears the statics. Handlers attached in Start to the popup boxes are
	/// not detached here.
	/// </summary>
	protected virtual void OnDestroy()
	{
     	listenToBroadcasts = false;

		m_GameObject = null;
		m_Component = null;
	}
	#endregion
					  
	/// <summary>
	/// Unsubscribes itself before hiding, so a later dismissal does not call it again.
	/// </summary>
	private void ModalAdOnDismiss()
	{
		ModalAd.onDismiss -= ModalAdOnDismiss;
		ModalAd.instance.Hide();
	}

	/// <summary>
	/// The same one-shot pattern as ModalAdOnDismiss, but for the hard advert.
	/// </summary>
	private void ModalHardAdOnDismiss()
	{
		ModalAd.onDismiss -= ModalHardAdOnDismiss;
		ModalAd.instance.HideHardAd();
	}
	#region Coroutines
	/// <summary>
	/// Runs one of three advert paths, then continues. A network advert is shown only when the
	/// device is online, adverts are enabled and ModalAd.instance.Show() returns true; the
	/// &amp;&amp; short-circuits, so Show is not called otherwise. If adverts are enabled but that
	/// fails, a hard advert index is requested and shown unless it is -1. After that, a friend
	/// challenge is sent back, or the player goes to the menu or the end-of-stunt popup.
	/// </summary>
	private System.Collections.IEnumerator ContinueCoroutine()
	{
		NetworkReachability reachability = Application.internetReachability;
		if (reachability != NetworkReachability.NotReachable && AreAdvertsOnContinue && ModalAd.instance.Show())
		{
			yield return StartCoroutine(ModalAd.WaitUntilShowResultKnown());
			// If the advert was shown, this waits for the dismissal. If not, it hides the advert,
			// then pauses one second in either case.
			if (ModalAd.showResult.Value)
			{
				ModalAd.onDismiss += ModalAdOnDismiss;
				yield return StartCoroutine(ModalAd.WaitUntilModalAdDismissed());
			}
			else
			{
				ModalAd.instance.Hide();
			}
			yield return new WaitForSeconds(1.0f);
		} else if (AreAdvertsOnContinue)
		{
			int adtoshow = HardAds.GetANewAdToShow();
			if (adtoshow != -1) 
			{
				ModalAd.instance.SetUpHardAd(adtoshow);
				ModalAd.instance.ShowHardAd();
				ModalAd.onDismiss += ModalHardAdOnDismiss;
				yield return StartCoroutine(ModalAd.WaitUntilModalAdDismissed());				
			}
		}
		// Restores the default so only the continue that follows a continue-only result skips
		// adverts.
		AreAdvertsOnContinue = true;
		if (Game.comp.IsPlayingFC()) {
			RewardHandler.GiveFCReward();
			FriendChallengesMenuPage.SetFCLastChallenge();
			int state;
			// The same state rule as the send-back in onOptions: 4 for player 1, otherwise 9.
			if (FriendChallengesMenuPage.GetFCAmIPlayer1()) {
				state = 4;
			}else
			{
				state = 9;
			}
			int newthreshold=PlayerProgress.GetLastPlayResult();
			int wins=FriendChallengesMenuPage.GetRawFCWins();
			int losses=FriendChallengesMenuPage.GetRawFCLosses();
			data_structures.setChallengeDataForResend(state,newthreshold,wins,losses);
			BroadcastManager.comp.QueueBroadcast(new UIBroadcast(UIBroadcast.Content.SendSameChallengeBack));
			BroadcastManager.comp.QueueBroadcast(new StuntUIBroadcast(StuntUIBroadcast.Content.FCMenu));
			
			// A friend challenge ends here, with only its menu queued.
			yield break;
		}
		
		if (ShouldKickStraightBackToMainMenu())
		{
			BroadcastManager.comp.QueueBroadcast(new StuntUIBroadcast(StuntUIBroadcast.Content.MainMenu));
		}
		else
		{
				StuntCommon.comp.endOfStuntPopupBox.backButtonHidden = true;
				StuntCommon.comp.endOfStuntPopupBox.selectStageButtonHidden = false;
				StuntCommon.comp.endOfStuntPopupBox.Open();
		}
		yield return null;
	}

	/// <summary>
	/// Returns true in a goal, or when the first active goal number is 1, 2 or 3. A nonzero newly
	/// opened stunt overrides both. For example, goal 2 active with newly opened stunt 4 returns
	/// false, and the end-of-stunt popup opens instead.
	/// </summary>
	private bool ShouldKickStraightBackToMainMenu()
	{
		bool yes = false;
		// always go back to menu in a goal
		if (Game.comp.IsPlayingGoal())
		{
			yes = true;
		}
		if (Goals.GetFirstActiveGoalNumber()==1)
		{
			yes = true;	
		}
		if (Goals.GetFirstActiveGoalNumber() == 2)
		{
			yes = true;
		}
		if (Goals.GetFirstActiveGoalNumber() == 3)
		{
			yes = true;
		}
		if (StuntRewards.GetNewlyOpenedStunt() != 0)
			yes=false;
		return yes;
	}
	
	/// <summary>
	/// The results sequence. It hides all buttons, waits for the scoreboard to finish, 2 seconds,
	/// no open popup, then 0.5 seconds. It then sets button visibility by mode, shows the UI, holds
	/// play-again locked while a needed permit is missing, and finally shows medal, XP-level and
	/// viewer-reward popups in turn.
	/// </summary>
	private System.Collections.IEnumerator SuccessCoroutine()
	{
		bool _forgoals = true;		
		StuntCommon.comp.inStuntUI.AllButtonsHidden();

		m_ScoreboardFinishedSequence = false;
		while (!(m_ScoreboardFinishedSequence))
		{
			yield return null;
		}
		yield return new WaitForSeconds(2.0f);
		yield return StartCoroutine(PopupBox.WaitUntilNoActivePopupBox());
		yield return new WaitForSeconds(0.5f);
		// _forgoals is true, so these hide play-again and special exactly when playing a goal.
		// Next is shown in every mode until the friend-challenge rules below.
		StuntCommon.comp.inStuntUI.playAgainButtonHidden = (Game.comp.IsPlayingGoal() == _forgoals);
		StuntCommon.comp.inStuntUI.nextButtonHidden = false;
		StuntCommon.comp.inStuntUI.specialButtonHidden = (Game.comp.IsPlayingGoal() == _forgoals);

		// With the garage locked, only next and set-new-challenge remain. Otherwise only
		// play-again and options remain.
		if (Game.comp.IsPlayingFC()) {
			if (Game.comp.LockGarageInFC()) {
				StuntCommon.comp.inStuntUI.specialButtonHidden = true;
				StuntCommon.comp.inStuntUI.playAgainButtonHidden = true;
				StuntCommon.comp.inStuntUI.setNewChallengeButtonHidden = false;
			}
			else {
				StuntCommon.comp.inStuntUI.specialButtonHidden = true;				
				StuntCommon.comp.inStuntUI.setNewChallengeButtonHidden = true;
				StuntCommon.comp.inStuntUI.nextButtonHidden = true;
				StuntCommon.comp.inStuntUI.playAgainButtonHidden = false;
				StuntCommon.comp.inStuntUI.optionsButtonHidden = false;
			}	
		} 
		
		NetworkReachability reachability = Application.internetReachability;
		// Facebook is hidden offline or when Game.isChinese is set. Twitter is also hidden when
		// the wrapper cannot post. Friend challenges hide both.
		StuntCommon.comp.inStuntUI.facebookButtonHidden = reachability == NetworkReachability.NotReachable || Game.isChinese;
		StuntCommon.comp.inStuntUI.twitterButtonHidden = reachability == NetworkReachability.NotReachable || !TwitterWrapper.instance.CanPost() || Game.isChinese;
		if (Game.comp.IsPlayingFC())
		{
			StuntCommon.comp.inStuntUI.facebookButtonHidden = true;
			StuntCommon.comp.inStuntUI.twitterButtonHidden = true;
		}
		
		// Must follow the default visibility settings so its continue-only hides win, and must
		// precede Show.
		SuccessShallWeOnlyShowContinue();
		
		StuntCommon.comp.inStuntUI.Show();
		// Polled every half second until a permit arrives or is no longer needed. Each pass ends
		// by setting the special button back to the goal rule from above.
		while (PlayerProgress.IsPermitNeeded(Game.comp.selectedStunt, Game.comp.selectedChallenge) && PlayerProgress.GetRacePermits() == 0)
		{
			StuntCommon.comp.inStuntUI.playAgainButtonLocked = true;
			StuntCommon.comp.inStuntUI.specialButtonHidden = true;
			yield return new WaitForSeconds(0.5f);
			StuntCommon.comp.inStuntUI.specialButtonHidden = (Game.comp.IsPlayingGoal() == _forgoals);
		}
		
		StuntCommon.comp.inStuntUI.playAgainButtonLocked = false;

		if (!Game.comp.IsPlayingGoal())
		{
			if (Game.comp.IsPlayingFC())
			{

			}
			else
			{
				// Outside goals and friend challenges, a just-beaten gold or silver grants one
				// permit when the player has none and opens the medal popup. The coroutine waits
				// only if Open returned true.
				if (StuntRewards.haveyoujustBeatenGold || StuntRewards.haveyoujustBeatenSilver)
				{
					if (PlayerProgress.GetRacePermits() == 0)
					{
						PlayerProgress.SetRacePermits(1);
					}
					StuntCommon.comp.WonAMedalPopupBox.showWheel = true;
					if (StuntCommon.comp.WonAMedalPopupBox.Open())
					{
						Flurry.removeAdd("results_bottom");
						yield return StartCoroutine(PopupBox.WaitUntilNoActivePopupBox());
					}
				}
			}
			
		}
		
		// The flag is cleared even if the popup did not open, so it is offered once.
		if (PlayerProgress.newxplevelJustReached)
		{
				WidgetBar.comp.m_XpPopupBox.SetShowingAsReward(true);
				WidgetBar.comp.m_XpPopupBox.showWheel = true;
				if (WidgetBar.comp.m_XpPopupBox.Open())
				{
					yield return StartCoroutine(PopupBox.WaitUntilNoActivePopupBox());
				}
				PlayerProgress.newxplevelJustReached=false;
		}
		// -1 marks that no viewer reward is pending. It is reset after the popup is offered.
		if (PlayerProgress.LastViewerRewardGiven != -1)
		{
			WidgetBar.comp.m_ViewerRewardsPopupBox.SetShowingAsReward(true);
			WidgetBar.comp.m_ViewerRewardsPopupBox.showWheel = true;
			if (WidgetBar.comp.m_ViewerRewardsPopupBox.Open())
			{
				Flurry.removeAdd("results_bottom");
				yield return StartCoroutine(PopupBox.WaitUntilNoActivePopupBox());
			}
			PlayerProgress.LastViewerRewardGiven=-1;
		}
		
		yield return null;
		
	}


	/// <summary>
	/// Decides whether the results screen offers only continue. This happens when the upgrade
	/// lesson applies or, outside goals on stage 3, when the run just earned its first medal on
	/// that stage. In the latter case, one race permit is granted if none are held and the next
	/// stunt in the chain is recorded.
	/// </summary>
	private void SuccessShallWeOnlyShowContinue()
	{
		bool onlyshowcontinue = false;
		AreAdvertsOnContinue = true;
		if ((PlayerProgress.IsItAppropriateToShowUpgradeLesson()))
		{
			onlyshowcontinue = true;  			
		}
		
		if (!Game.comp.IsPlayingGoal())
		{	
			// Clears any earlier value, so only this run's result can set a newly opened stunt.
			StuntRewards.SetNewlyOpenedStunt(0);
			if (Game.comp.selectedChallenge==3)
			{
				bool havejustwonagold=false;
				// The flag is true for bronze just beaten, for silver with no earlier bronze, or
				// for gold with neither earlier bronze nor silver. For example, if silver was just
				// beaten after an earlier bronze, it stays false.
				if (StuntRewards.haveyoujustBeatenBronze)
					havejustwonagold=true;
				if (StuntRewards.haveyoujustBeatenSilver)
				{
					if (!StuntRewards.hadPreviouslyBeatenBronze)
						havejustwonagold=true;
				}
				if (StuntRewards.haveyoujustBeatenGold)
				{
					if (!StuntRewards.hadPreviouslyBeatenBronze)
						if (!StuntRewards.hadPreviouslyBeatenSilver)
							havejustwonagold=true;
				}
				if (havejustwonagold)
				{
					if (PlayerProgress.GetRacePermits() == 0)
					{
						PlayerProgress.SetRacePermits(1);
					}
					// Each test reads the unchanged selectedStunt, so at most one fires. The chain
					// runs 0→4→1→7→5→9→6→3, and 3 maps to -1. Stunts not listed leave the newly
					// opened stunt at 0 and skip this continue-only case.
					if (Game.comp.selectedStunt==0) {
						onlyshowcontinue = true;
						StuntRewards.SetNewlyOpenedStunt(4);
					}
					if (Game.comp.selectedStunt==4) {
						onlyshowcontinue = true;
						StuntRewards.SetNewlyOpenedStunt(1);
					}
					if (Game.comp.selectedStunt==1) {
						onlyshowcontinue = true;
						StuntRewards.SetNewlyOpenedStunt(7);
					}	
					if (Game.comp.selectedStunt==7) {
						onlyshowcontinue = true;
						StuntRewards.SetNewlyOpenedStunt(5);
					}	
					if (Game.comp.selectedStunt==5) {
						onlyshowcontinue = true;
						StuntRewards.SetNewlyOpenedStunt(9);				
					}	
					if (Game.comp.selectedStunt==9) {
						onlyshowcontinue = true;
						StuntRewards.SetNewlyOpenedStunt(6);
					}
					if (Game.comp.selectedStunt==6) {
						onlyshowcontinue = true;
						StuntRewards.SetNewlyOpenedStunt(3);
					}
					if (Game.comp.selectedStunt==3) {						
						onlyshowcontinue = true;
						StuntRewards.SetNewlyOpenedStunt(-1);
					}
				}
			}
		}
		
		// Continue-only also disables adverts for the next ContinueCoroutine.
		if (onlyshowcontinue)
		{
			StuntCommon.comp.inStuntUI.playAgainButtonHidden = true;
			StuntCommon.comp.inStuntUI.specialButtonHidden = true;
			AreAdvertsOnContinue = false;
		}

		if (Flurry.m_FlurryAdsFlag)
		{
			Flurry.checkAdAvailableForSpace("results_banner");
		}
	}

	/// <summary>
	/// The failure screen. It hides all buttons, records the failed play, and waits 2 seconds. It
	/// then shows options and play-again, except that options is hidden in an unlocked friend
	/// challenge, which also grants one permit when none are held. Play-again stays locked while a
	/// needed permit is missing.
	/// </summary>
	private System.Collections.IEnumerator FailCoroutine()
	{		
		StuntCommon.comp.inStuntUI.AllButtonsHidden();

		StuntRewards.SetLastPlayWasAFail();

		yield return new WaitForSeconds(2.0f);
		
		StuntCommon.comp.inStuntUI.optionsButtonHidden = false;
		if (Game.comp.IsPlayingFC()) {
			if (!Game.comp.LockGarageInFC()) {
				StuntCommon.comp.inStuntUI.optionsButtonHidden = true;
			
				if (PlayerProgress.GetRacePermits() == 0) {
					PlayerProgress.SetRacePermits(1);
				}
			}
		}
		StuntCommon.comp.inStuntUI.playAgainButtonHidden = false;
		StuntCommon.comp.inStuntUI.Show();
		while (PlayerProgress.IsPermitNeeded(Game.comp.selectedStunt, Game.comp.selectedChallenge) && PlayerProgress.GetRacePermits() == 0)
		{
			StuntCommon.comp.inStuntUI.playAgainButtonLocked = true;
			yield return new WaitForSeconds(0.5f);
		}
		
		StuntCommon.comp.inStuntUI.playAgainButtonLocked = false;
	}	

	/// <summary>
	/// Reveals the play button after the intro. The very first intro handled since the class loaded
	/// waits an extra 9 seconds when it is stunt 0, stage 0 and not a friend challenge. The flag
	/// below is set either way, so that delay can only happen on the first intro, and every intro
	/// then waits 1 second and for any open popup to close.
	/// </summary>
	private System.Collections.IEnumerator IntroCoroutine()
	{
		StuntCommon.comp.inStuntUI.AllButtonsHidden();
		
		if (!havedelayedshowingplaybutton) {
			if ((Game.comp.selectedStunt==0)&&(Game.comp.selectedChallenge==0)) {
				if (!Game.comp.IsPlayingFC())
					{
						yield return new WaitForSeconds(9.0f);
					}
			}
		}
		havedelayedshowingplaybutton=true;
		yield return new WaitForSeconds(1.0f);
		yield return StartCoroutine(PopupBox.WaitUntilNoActivePopupBox());
		StuntCommon.comp.inStuntUI.playButtonHidden = false;
		StuntCommon.comp.inStuntUI.Show();
	}
	#endregion
}
