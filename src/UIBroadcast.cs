/// <summary>
/// Commands and notifications of the friend-challenge screens and their server flow.
/// </summary>
public class UIBroadcast : GenericBroadcast<UIBroadcast.Content>
{
	/// <summary>
	/// Members are in alphabetical order, so each numeric value is its position; inserting one
	/// renumbers every member after it.
	/// </summary>
	public enum Content
	{
		AcceptAChallenge,
		BeatAChallenge,
		Booting,
		ChallengeAFriend,
		ChallengeBack,
		ChallengeCreated,
		ChallengeDeleted,
		ChallengeFacebookFriend,
		ChallengeRandom,
		ChallengeSetToPendingDelete,
		ChallengeUpdated,
		CreateAChallenge,
		CreatePlayer,
		DeclineAChallenge,
		DeleteAChallenge,
		DeleteAChallengePending,
		DoesPlayerExist,
		DoesPlayerExistOnDB,
		ErrorReset,
		ExpireAChallenge,
		FCMenu,
		FacebookLogin,
		FailAChallenge,
		Garage,
		GenericError,
		GetChallenges,
		GetFriends,
		GetMeForNewChallenges,
		GetNewChallenges,
		GetPlayersFriendsFromFacebook,
		GetProfilePics,
		GetProfilePictures,
		GetTGDBFriends,
		LoginFacebook,
		MainMenu,
		NewStunt,
		NextChallenge,
		PendingDeleteAChallenge,
		/// <summary>
		/// UI_Helper's Challenge row button queues this after making the row's challenge the
		/// selected one.
		/// </summary>
		Play,
		PlayAgain,
		RandomChallenge,
		RandomChallengeCreated,
		RandomChallengeGetName,
		/// <summary>
		/// Queued by the Refresh button below the list window.
		/// </summary>
		RefreshChallengeList,
		ReplayAChallenge,
		SendChallenge,
		SendChallengeBack,
		SendConcedeChallenge,
		SendNewChallenge,
		SendNewChallengeBack,
		SendSameChallengeBack,
		SetupPlayer,
		ShowChallenges,
		UpdateAChallenge,
		/// <summary>
		/// Queued by the Nudge row button once the row's challenge is flagged as nudged.
		/// </summary>
		UpdateNudgeStatus,
		UpdatePlayer,
	}

	public UIBroadcast(Content content)
		: base(content)
	{
	}
}
