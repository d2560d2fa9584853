/*
 * Carries one of five challenge events in a GenericBroadcast. ChallengeManager queues one on
 * activation, restart, deactivation, completion or failure.
 */
using Dravevia;

public class ChallengeManagerBroadcast : GenericBroadcast<ChallengeManagerBroadcast.Content>
{
	public enum Content
	{
		ActivatedChallenge,
		RestartedChallenge,
		DeactivatedChallenge,
		ChallengeCompleted,
		ChallengeFailed,
	}

	//-------------------------------------------------------------------
	public ChallengeManagerBroadcast(Content content)
		: base(content)
	{
	}
}
