//-----------------------------------------------------------------------
// ChallengeManager.cs
//
//	The Challenge Manager knows the current challenge is failed or completed.
// When a challenge is completed the Stunt Mechanism calls EndNow() and the 
// challenge is informed through a broadcast. The second broadcast is received
// here and this pushes a ChallengerManagerBroadcast broadcast.
//
// Note: It's not the challenge the got the CarBroadcast broadcast
//-----------------------------------------------------------------------
using System.Collections;
using UnityEngine;
using Dravevia;

/// <summary>
/// Singleton that turns car, stunt and fail-collider broadcasts into ChallengeManagerBroadcast
/// outcomes. It uses m_State so that each run reports at most one outcome.
/// </summary>
public class ChallengeManager : CustomMonoBehaviour, IBroadcastListener
{
	// Challenges
	public Challenge m_NoviceChallenge;
	public Challenge m_RookieChallenge;
	public Challenge m_ExpertChallenge;
	public Challenge m_ProChallenge;
	/// <summary>
	/// Set by ActivateChallenge and cleared by DeactivateChallenge. It is null between an exit and
	/// the next start.
	/// </summary>
	private Challenge m_CurrentChallenge;

	// Private members - the challenge manager state is used to stop us
	// processing unwanted broadcasts
	// Ie. You know it is failed, and you get a 'complete' broadcast: ignore it.
	//	or You know it complete and you get a 'fail' broadcast: ignore it.
	private enum State
	{
		Unknown = 0,
		ChallengeStarted,
		ChallengeFailed,
		ChallengeCompleted,
	}
	/// <summary>
	/// Starts as Unknown. Only ChallengeStarted lets a Completed, Failed or collider-hit broadcast
	/// produce an outcome. Setting Failed or Completed makes any later outcome for the same run be
	/// ignored.
	/// </summary>
	private State m_State;

	// Accessors
	public Challenge currentChallenge { get { return m_CurrentChallenge; } }

	//-------------------------------------------------------------------
	void SetState(State state) { Dev.Log("SetState: ChallengeManager setting state to {0}", state); m_State = state; }
	State GetState() { Dev.Log("GetState: ChallengeManager current state is {0}", m_State); return m_State; }

	

	//-------------------------------------------------------------------
	// IBroadcastListener
	bool IBroadcastListener.Listen(IBroadcast broadcast)
	{

		// Broadcasts are told apart by their name string. Each content cast assumes that the name
		// matches the broadcast's content type.
		if (broadcast.name == "CarBroadcast")
		{
			CarBroadcast.Content content = (CarBroadcast.Content)broadcast.content;
			Dev.Log("ChallengeManager listens to CarBroadcast: {0}", content);
			if (content == CarBroadcast.Content.FullyDamaged)
			{
				// Full damage does not fail the run at once. It asks the mechanism to end, then
				// starts a 2-second fallback. If a Completed or Failed broadcast arrives first,
				// the state has already left ChallengeStarted and the fallback does nothing.
				if (GetState() == ChallengeManager.State.ChallengeStarted)
				{
					Dev.Log("EndNow: FullyDamaged");
					m_CurrentChallenge.stuntMechanism.EndNow();
					// Started by name so that StopCoroutine with the same name in RestartChallenge
					// and DeactivateChallenge can cancel it.
					StartCoroutine("FailAfterDelayCoroutine");
				}
			}
		}
		else
		if (broadcast.name == "StuntMechanismBroadcast")
		{
			StuntMechanismBroadcast.Content content = (StuntMechanismBroadcast.Content)broadcast.content;
			Dev.Log("ChallengeManager listens to StuntMechanismBroadcast: {0}", content);
			if (content == StuntMechanismBroadcast.Content.Completed)
			{
				if (GetState() == ChallengeManager.State.ChallengeStarted)
				{
					// The state changes before the broadcast is queued, so a Failed that arrives
					// later for this run is dropped.
					SetState(State.ChallengeCompleted);
					BroadcastManager.comp.QueueBroadcast(new ChallengeManagerBroadcast(ChallengeManagerBroadcast.Content.ChallengeCompleted));
				}
			}
			else
			if (content == StuntMechanismBroadcast.Content.Failed)
			{
				if (GetState() == ChallengeManager.State.ChallengeStarted)
				{
					SetState(State.ChallengeFailed);
					BroadcastManager.comp.QueueBroadcast(new ChallengeManagerBroadcast(ChallengeManagerBroadcast.Content.ChallengeFailed));
				}
			}
		}
		else
		if (broadcast.name == "StuntBroadcast")
		{
			StuntBroadcast.Content content = (StuntBroadcast.Content)broadcast.content;
			Dev.Log("ChallengeManager listens to StuntBroadcast: {0}", content);

			// Car leaves the start checkpoint
			if (content == StuntBroadcast.Content.Start)
			{
				SetState(State.ChallengeStarted);
				// Game.comp.selectedChallenge indexes m_Challenges in the order Novice, Rookie,
				// Expert, Pro. ActivateChallenge asserts that no challenge is current, so a second
				// Start with no exit in between trips that assertion.
				ActivateChallenge(Game.comp.selectedChallenge);
			}
			// Car experiences Restart
			else
			if (content == StuntBroadcast.Content.Restart)
			{
				SetState(State.ChallengeStarted);
				RestartChallenge();
			}
			// Exit the current challenge
			else
			if (content == StuntBroadcast.Content.ExitToGarage ||
				content == StuntBroadcast.Content.ExitToMainMenu)
			{
				// Going back to Unknown makes any outcome broadcast that arrives after the exit be
				// ignored.
				SetState(State.Unknown);
				DeactivateChallenge();
			}
		}
		else
		if (broadcast.name == "FailColliderBroadcast")
		{
			FailColliderBroadcast.Content content = (FailColliderBroadcast.Content)broadcast.content;
			Dev.Log("ChallengeManager listens to FailColliderBroadcast: {0}", content);
			if (content == FailColliderBroadcast.Content.ColliderHit)
			{
				if (GetState() == ChallengeManager.State.ChallengeStarted)
				{
					Dev.Log("EndNow: ColliderHit");
					// A collider hit fails the run right away, unlike full damage, which waits on
					// the fallback coroutine.
					m_CurrentChallenge.stuntMechanism.EndNow();
					SetState(State.ChallengeFailed);
					BroadcastManager.comp.QueueBroadcast(new ChallengeManagerBroadcast(ChallengeManagerBroadcast.Content.ChallengeFailed));
				}
			}
		}
	
		// Returns false for every broadcast it receives, whether or not it handled it.
		return false;
	}

	//-------------------------------------------------------------------
	// MonoBehaviours

	// Singleton
	private static ChallengeManager m_Component = null;
	public static ChallengeManager comp { get { return m_Component; } }

	// Challenges
	private static uint m_NumChallenges = 4;
	public static uint numChallenges { get { return m_NumChallenges; } }
	/// <summary>
	/// Filled in Start at indexes 0 to 3, in the same difficulty order as the headings.
	/// </summary>
	private Challenge[] m_Challenges = new Challenge[m_NumChallenges];
	/// <summary>
	/// Shared by all instances. Its entries stay null until SetUpChallengeHeadings is called.
	/// </summary>
	private static string[] m_ChallengeHeadings = new string[m_NumChallenges];
	public static string[] challengeName { get { return m_ChallengeHeadings; } }

	protected virtual void Start()
	{
		// comp is only assigned here, so it reads null for any code that runs before this Start.
		m_Component = this;

		// Broadcasts
		m_BroadcastListenerHelper = new BroadcastListenerHelper(BroadcastManager.comp, this, new string[] { "CarBroadcast", "StuntMechanismBroadcast", "StuntBroadcast", "FailColliderBroadcast" });

		// Tell us about broadcasts
		m_BroadcastListenerHelper.Attach();

		// The index order sets both the difficulty each challenge gets and the meaning of
		// selectedChallenge.
		m_Challenges[0] = m_NoviceChallenge;
		m_Challenges[1] = m_RookieChallenge;
		m_Challenges[2] = m_ExpertChallenge;
		m_Challenges[3] = m_ProChallenge;
		m_Challenges[0].difficulty = Challenge.ChallengeDifficulty.Novice;
		m_Challenges[1].difficulty = Challenge.ChallengeDifficulty.Rookie;
		m_Challenges[2].difficulty = Challenge.ChallengeDifficulty.Expert;
		m_Challenges[3].difficulty = Challenge.ChallengeDifficulty.Pro;

	}
	
	protected virtual void OnDestroy()
	{
		// Matches the Attach in Start, so the broadcast manager stops calling this listener once
		// it is destroyed.
		m_BroadcastListenerHelper.Detach();
	}

	//-------------------------------------------------------------------
	// Idle in case the StuntMechamism does not call EndNow
	private IEnumerator FailAfterDelayCoroutine()
	{
		// Gives the stunt mechanism 2 seconds to report an outcome after EndNow before the run is
		// failed here.
		yield return new WaitForSeconds(2.0f);

		// Fail
		if (GetState() == ChallengeManager.State.ChallengeStarted)
		{
			SetState(State.ChallengeFailed);
			BroadcastManager.comp.QueueBroadcast(new ChallengeManagerBroadcast(ChallengeManagerBroadcast.Content.ChallengeFailed));
		}
		
	}
	
	//-------------------------------------------------------------------
	public static void SetUpChallengeHeadings()
	{
		m_ChallengeHeadings[0] = TextHandler.GetString("noviceMess");
		m_ChallengeHeadings[1] = TextHandler.GetString("rookieMess");
		m_ChallengeHeadings[2] = TextHandler.GetString("expertMess");
		m_ChallengeHeadings[3] = TextHandler.GetString("proMess");


	}
	//-------------------------------------------------------------------
	// Activate a a challenge
	protected void ActivateChallenge(uint index)
	{
		Dev.Assert(null == m_CurrentChallenge);
		m_CurrentChallenge = m_Challenges[index];
		m_CurrentChallenge.Activate();
		BroadcastManager.comp.QueueBroadcast(new ChallengeManagerBroadcast(ChallengeManagerBroadcast.Content.ActivatedChallenge));
	}
	
	//-------------------------------------------------------------------
	protected void RestartChallenge()
	{
		// Cancels any pending full-damage fallback, so a timer left from the previous attempt
		// cannot fail the restarted one.
		StopCoroutine("FailAfterDelayCoroutine");
		m_CurrentChallenge.Restart();
		BroadcastManager.comp.QueueBroadcast(new ChallengeManagerBroadcast(ChallengeManagerBroadcast.Content.RestartedChallenge));
	}

	//-------------------------------------------------------------------
	protected void DeactivateChallenge()
	{
		StopCoroutine("FailAfterDelayCoroutine");
		m_CurrentChallenge.Deactivate();
		// Clearing the reference lets the assertion in the next ActivateChallenge pass.
		m_CurrentChallenge = null;
		BroadcastManager.comp.QueueBroadcast(new ChallengeManagerBroadcast(ChallengeManagerBroadcast.Content.DeactivatedChallenge));
	}
}
