/*
 * Routes UI broadcasts for the friend-challenge feature to server posts, Facebook calls and page
 * updates. Start subscribes to "UIBroadcast", and Listen then maps each content value to one
 * action. Many replies from database_access and Facebook_FC queue the next broadcast, so sign-in
 * runs as a chain: DoesPlayerExistOnDB, CreatePlayer or UpdatePlayer, GetFriends, GetChallenges,
 * GetProfilePics and then ChallengeAFriend. Most challenge changes post
 * data_structures.challenge_dataJSON, and a success reply comes back here as a broadcast that
 * refreshes the list. The static data_structures carries all state, so its JSON fields must be
 * filled before the matching broadcast arrives.
 */
using UnityEngine;
using System.Collections;
using MovementEffects;

public class Controller : CustomMonoBehaviour, IBroadcastListener{

	/// <summary>
	/// Handles one broadcast by switching on its content cast to int. Content values with no case
	/// fall to default and do nothing, and the method returns false for every value.
	/// </summary>
	bool IBroadcastListener.Listen(IBroadcast broadcast) {
		switch((int)broadcast.content) {
			case (int)UIBroadcast.Content.LoginFacebook:
				FacebookWrapper.instance.GetAppRequests();
				break;
			case (int)UIBroadcast.Content.Booting:
				// bootCheck makes a later FacebookLogin wait in IsBootCheckOver until it is
				// cleared.
				data_structures.bootCheck = true;
				FacebookWrapper.instance.GetMe();
				break;
			case (int)UIBroadcast.Content.GetNewChallenges:
				database_access.comp.PostGetNewChallenges(data_structures.player_idJSON);
				break;
			
			////////////////////sign in to facebook///////////////////////
			
			case (int)UIBroadcast.Content.FacebookLogin:
				// Login does not call GetMe directly. The coroutine polls once a second until
				// Booting's bootCheck is cleared and only then calls it, while the spinner text
				// below is set at once.
				StartCoroutine(IsBootCheckOver());
				FriendChallengesMenuPage.setSpinnerDebugMess("Facebook Get ME");
				FriendChallengesMenuPage.setSpinnerMess(Dravevia.TextHandler.GetString("checklingwithfacebookMess"));
				break;
			
			/////////////////////// get friends from facebook /////////////////////
			
			case (int)UIBroadcast.Content.GetPlayersFriendsFromFacebook:
				FacebookWrapper.instance.GetFriends();
				FriendChallengesMenuPage.setSpinnerDebugMess("Facebook Get Friends");
				break;

			/////////////////////// get challenges ////////////////////////
			
			case (int)UIBroadcast.Content.GetChallenges:
				database_access.comp.PostGetChallenges(data_structures.player_idJSON);
				FriendChallengesMenuPage.setSpinnerDebugMess("Get Challenges");
				FriendChallengesMenuPage.setSpinnerMess(Dravevia.TextHandler.GetString("gettingreadyMess"));
				break;
	
			/////////////////////// does player exist? /////////////////////
			
			case (int)UIBroadcast.Content.DoesPlayerExistOnDB:
				// Uses the friends endpoint. A success reply leads to UpdatePlayer, any other
				// server reply leads to CreatePlayer, and a network error only logs and ends the
				// chain.
				database_access.comp.PostDoesPlayerExist(data_structures.player_idJSON);
				FriendChallengesMenuPage.setSpinnerDebugMess("Player Exist on TGDB?");
				FriendChallengesMenuPage.setSpinnerMess(Dravevia.TextHandler.GetString("checkingwithtgssrMess"));
				break;
				
			/////////////////////// player create /////////////////////
			
			case (int)UIBroadcast.Content.CreatePlayer:
				database_access.comp.PostPlayerCreate(data_structures.player_id_plus_friendsListJSON);
				FriendChallengesMenuPage.setSpinnerDebugMess("Player Create on TGDB");
				break;
				
			/////////////////////// player update /////////////////////
				
			case (int)UIBroadcast.Content.UpdatePlayer:
				database_access.comp.PostPlayerUpdate(data_structures.player_id_plus_friendsListJSON);
				FriendChallengesMenuPage.setSpinnerDebugMess("Player Update on TGDB");
				break;
			
			/////////////////////// get friends /////////////////////
			
			case (int)UIBroadcast.Content.GetFriends:
				database_access.comp.PostGetFriends(data_structures.player_idJSON);
				FriendChallengesMenuPage.setSpinnerDebugMess("Get TGDB friends");
				break;
			
			/////////////////////// get profile pictures /////////////////////
				
			case (int)UIBroadcast.Content.GetProfilePics:
				// Starts picture downloads for challengers, friends and the player, then queues
				// ChallengeAFriend without waiting for them to finish.
				Facebook_FC.comp.getFacebookPictures();
				FriendChallengesMenuPage.setSpinnerDebugMess("Get Pics");
				break;
				
			/////////////////////// update the FC screen /////////////////////
			
			case (int)UIBroadcast.Content.ChallengeAFriend:
				FriendChallengesMenuPage.UpdatePageFromFCSystem();
				FriendChallengesMenuPage.setSpinnerMess(string.Empty);
				break;
			
			/////////////////////// create a challenge /////////////////////
				
			case (int)UIBroadcast.Content.CreateAChallenge:
				// A success reply, or a reply whose error_type is InActiveChallenge, leads to
				// ChallengeCreated.
				database_access.comp.PostCreateAChallenge(data_structures.challenge_player_id_plus_friend_idJSON);
				break;
			case (int)UIBroadcast.Content.ChallengeCreated:
				FriendChallengesMenuPage.SetCurrentFCStateToConnectionEstablished();
		
				// Finds the stunt group that holds the selected stunt, so the bar opens on that
				// group before the page moves to its stunt state.
				int groupNum = 0;
				groupNum = StuntDataManager.GetGroupNumForStunt((int)Game.comp.selectedStunt);
				StuntGroupsBar.SetGroupToShow(groupNum);
				FriendChallengesMenuPage.GotoStuntState = true;
				break;
			
			/////////////////////// update a challenge /////////////////////
				
			// The senders format challenge_dataJSON first: the older screens' send, the stunt's end and
			// the nudge.
			case (int)UIBroadcast.Content.UpdateAChallenge:
			case (int)UIBroadcast.Content.SendChallenge:
			case (int)UIBroadcast.Content.SendNewChallenge:
			case (int)UIBroadcast.Content.UpdateNudgeStatus:
				// All four post the same JSON to the update endpoint. A success reply comes back
				// as ChallengeUpdated.
				database_access.comp.PostUpdateAChallenge(data_structures.challenge_dataJSON);
				break;
			case (int)UIBroadcast.Content.DeclineAChallenge:
			case (int)UIBroadcast.Content.SendConcedeChallenge:
				database_access.comp.PostUpdateAChallenge(data_structures.challenge_dataJSON);
				break;
			case (int)UIBroadcast.Content.AcceptAChallenge:
				database_access.comp.PostUpdateAChallenge(data_structures.challenge_dataJSON);
				break;
			case (int)UIBroadcast.Content.ReplayAChallenge:
				database_access.comp.PostUpdateAChallenge(data_structures.challenge_dataJSON);
				break;
			case (int)UIBroadcast.Content.ExpireAChallenge:
				database_access.comp.PostUpdateAChallenge(data_structures.challenge_dataJSON);
				break;
			// The server has the change, so the list is fetched again. The middle spinner turned
			// on here is switched off by ShowChallenges or GenericError.
			case (int)UIBroadcast.Content.ChallengeUpdated:
				database_access.comp.PostRefreshChallenges(data_structures.player_idJSON);
				FriendChallengesMenuPage.switchOnMiddleSpinner();
				break;
	
			/////////////////////// beat & fail a challenge /////////////////////
			
			case (int)UIBroadcast.Content.FailAChallenge:
				// failCurrentChallenge runs before challenge_dataJSON is read for the post, so
				// anything it changes in the shared data is already in place. Beat works the same
				// way, and both lead to RefreshChallengeList on success.
				data_structures.failCurrentChallenge();
				database_access.comp.PostFailAChallenge(data_structures.challenge_dataJSON);
				break;
			case (int)UIBroadcast.Content.BeatAChallenge:
				data_structures.beatCurrentChallenge();
				database_access.comp.PostBeatAChallenge(data_structures.challenge_dataJSON);
				break;
				
			/////////////////////// challenge back /////////////////////
				
			case (int)UIBroadcast.Content.SendChallengeBack:
			case (int)UIBroadcast.Content.SendNewChallengeBack:
			case (int)UIBroadcast.Content.SendSameChallengeBack:
				database_access.comp.PostChallengeBack(data_structures.challenge_dataJSON);
				break;

			/////////////////////// Challenge a Random Player /////////////////////

			case (int)UIBroadcast.Content.ChallengeRandom:
				database_access.comp.PostRandomChallenge(data_structures.player_idJSON);
				break;
			case (int)UIBroadcast.Content.RandomChallengeGetName:
				// If friends_names already has this id as a string key, RandomChallengeCreated
				// follows at once. Otherwise it follows a Graph lookup, and a failed lookup only
				// logs.
				Facebook_FC.comp.GetRandomChallengerName(data_structures.random_challengerid);
				break;
	
			///////////////////////Refresh Challenges /////////////////////

			case (int)UIBroadcast.Content.RefreshChallengeList:
				database_access.comp.PostRefreshChallenges(data_structures.player_idJSON);
				FriendChallengesMenuPage.switchOnMiddleSpinner();
				break;
			case (int)UIBroadcast.Content.ShowChallenges:
				// The page may not be built yet, so the coroutine checks ReadyForChallenges once a
				// second before drawing the list. The spinner is switched off right away, not when
				// the list appears.
				StartCoroutine(IfPageReadyShowChallenges());
				FriendChallengesMenuPage.switchOffMiddleSpinner();
				break;
			
			/////////////////////// Pending Delete a challenge ////////////////////
			
			case (int)UIBroadcast.Content.PendingDeleteAChallenge:
				database_access.comp.PostPendingDeleteAChallenge(data_structures.challenge_dataJSON);
				break;
			
			// Pending delete, delete and a new random challenge all end in the same refresh as
			// ChallengeUpdated.
			case (int)UIBroadcast.Content.ChallengeSetToPendingDelete:
				database_access.comp.PostRefreshChallenges(data_structures.player_idJSON);
				FriendChallengesMenuPage.switchOnMiddleSpinner();
				break;
				
			/////////////////////// Delete a challenge ////////////////////

			case (int)UIBroadcast.Content.DeleteAChallenge:
				database_access.comp.PostDeleteAChallenge(data_structures.delete_challengeJSON);
				break;

			case (int)UIBroadcast.Content.ChallengeDeleted:
				database_access.comp.PostRefreshChallenges(data_structures.player_idJSON);
				FriendChallengesMenuPage.switchOnMiddleSpinner();
				break;
				
			/////////////////////// Random Challenge Create /////////////////////
				
			case (int)UIBroadcast.Content.RandomChallengeCreated:
				database_access.comp.PostRefreshChallenges(data_structures.player_idJSON);
				FriendChallengesMenuPage.switchOnMiddleSpinner();
				break;

			/////////////////////// Error RESET /////////////////////
			
			case (int)UIBroadcast.Content.ErrorReset:
				database_access.comp.PostUpdateAChallenge(data_structures.challenge_dataJSON);
				break;
			case (int)UIBroadcast.Content.GenericError:
				// Waits for the page in the same way before showing the error. Every shown sender
				// sets Generic_Error.error_text before queuing this broadcast.
				StartCoroutine(IfPageReadyShowError());
				FriendChallengesMenuPage.switchOffMiddleSpinner();
				break;
			default:
				break;
		}
		return false;
	}

	// Use this for initialization
	void Start () {
		broadcasts = new string[] { "UIBroadcast" };
		listenToBroadcasts = true;
	}
	
	// Update is called once per frame
	void Update () {

	}
	
	IEnumerator IfPageReadyShowChallenges() {
		while(!FriendChallengesMenuPage.ReadyForChallenges) {
			yield return new WaitForSeconds(1);
		}
		
		FriendChallengesMenuPage.UpdatePageFromFCSystem();
	}
	
	IEnumerator IfPageReadyShowError() {
		while(!FriendChallengesMenuPage.ReadyForChallenges) {
			yield return new WaitForSeconds(1);
		}
		
		FriendChallengesMenuPage.UpdatePageToShowError();
	}
	
	/// <summary>
	/// Waits while bootCheck is true, checking once a second. StartCoroutine runs it up to its
	/// first yield, so if bootCheck is already false, GetMe runs in the same frame.
	/// </summary>
	IEnumerator IsBootCheckOver() {
		while(data_structures.bootCheck) {
			yield return new WaitForSeconds(1);
		}
		FacebookWrapper.instance.GetMe();
	}
}
