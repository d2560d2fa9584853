/*
 * Groups the objects one challenge needs (the car start point, the objects in m_Specific and an
 * optional stunt mechanism) and switches them on and off as one unit. Start hides all of them,
 * including this object itself, so the challenge stays hidden until Activate is called. Activate
 * shows everything, tells the mechanism it was activated, then runs Restart. Deactivate tells the
 * mechanism it was deactivated before hiding it.
 */
using UnityEngine;
using Dravevia;

public class Challenge : CustomMonoBehaviour
{
	public StuntMechanism m_StuntMechanism;
	public Transform m_CarStartPoint;
	public GameObject[] m_Specific;
	public Transform m_SocialSnapshotLookFrom;
	public Transform m_SocialSnapshotLookAt;

	// Difficulty
	public enum ChallengeDifficulty
	{
		None = 0,
		Novice,
		Rookie,
		Expert,
		Pro,
	}
	/// <summary>
	/// Stays None until something assigns it through the difficulty property.
	/// </summary>
	private ChallengeDifficulty m_Difficulty;

	// Data accessors
	public StuntMechanism stuntMechanism { get { return m_StuntMechanism; } }
	public Transform socialSnapshotLookFrom { get { return m_SocialSnapshotLookFrom; } }
	public Transform socialSnapshotLookAt { get { return m_SocialSnapshotLookAt; } }
	public ChallengeDifficulty difficulty { get { return m_Difficulty; } set { m_Difficulty = value; } }

	/// <summary>
	/// Because the challenge hides its own game object here, it stays hidden until Activate turns
	/// it back on.
	/// </summary>
	protected virtual void Start()
	{
		// Disable everything (checkpoints are decided by the stunt manager)
		GameObjectUtils.DeactivateRecursively(m_Specific);
		m_CarStartPoint.gameObject.active = false;
		if (m_StuntMechanism != null) { m_StuntMechanism.gameObject.active = false; }
		gameObject.active = false;
	}

	//-------------------------------------------------------------------
	// Activate this challenge
	public void Activate()
	{
		// Enable everything
		gameObject.active = true;
		GameObjectUtils.ActivateRecursively(m_Specific);
		m_CarStartPoint.gameObject.active = true;
		if (m_StuntMechanism != null)
		{
			m_StuntMechanism.gameObject.active = true;
			m_StuntMechanism.ChallengeActivated();
		}

		// Runs last, so the mechanism gets ChallengeRestarted after ChallengeActivated, and only
		// once its object is active.
		Restart();
	}

	//-------------------------------------------------------------------
	public void Restart()
	{
		if (m_StuntMechanism != null)
		{
			m_StuntMechanism.ChallengeRestarted();
		}
	}

	//-------------------------------------------------------------------
	// Deactive this challenge
	public void Deactivate()
	{
		// Disable everything including ourself
		GameObjectUtils.DeactivateRecursively(m_Specific);
		m_CarStartPoint.gameObject.active = false;
		if (m_StuntMechanism != null)
		{
			// The mechanism is told while its game object is still active. It is hidden only after
			// that.
			m_StuntMechanism.ChallengeDeactivated();
			m_StuntMechanism.gameObject.active = false;
		}
		gameObject.active = false;
	}
}
