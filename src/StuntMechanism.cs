using UnityEngine;

/// <summary>
/// Base of each stunt's state machine, one per challenge. A subclass queues a
/// StuntMechanismBroadcast Finished or Failed. The base answers its own Finished: it calls EndNow
/// and queues Completed, the second broadcast that ChallengeManager acts on (a Failed goes
/// straight through), and has the snapshot camera take the moment from the challenge's viewpoint,
/// the picture that a result post shows. It also gates and collects the hits of
/// m_SimpleCollisions.
/// </summary>
public abstract class StuntMechanism : CustomMonoBehaviour, IBroadcastListener
{
	public SimpleCollision[] m_SimpleCollisions = new SimpleCollision[0];

	// 0 = score, 1 = best, 2 and 3 = extras; shown by StuntHUD and the scoreboard
	string[] m_Measurement = { string.Empty, string.Empty, string.Empty, string.Empty };
	bool m_EnableCollisions = true;

	// Kept apart from the subclass's helper, which registers only the names the subclass reads
	BroadcastListenerHelper m_ResultListenerHelper;

	public string[] measurement { get { return m_Measurement; } }

	/// <summary>
	/// Off: the collisions record nothing, and what they held is dropped.
	/// </summary>
	protected bool enableCollisions
	{
		get { return m_EnableCollisions; }
		set
		{
			m_EnableCollisions = value;
			foreach (SimpleCollision sc in m_SimpleCollisions)
			{
				sc.disabled = !value;
			}
		}
	}

	/// <summary>
	/// The first collision holding a contact, or null.
	/// </summary>
	protected SimpleCollision anyCollision
	{
		get
		{
			foreach (SimpleCollision sc in m_SimpleCollisions)
			{
				if (sc.enterCollision != null)
				{
					return sc;
				}
			}
			return null;
		}
	}

	/// <summary>
	/// Every collision holding a contact, or null if none does.
	/// </summary>
	protected SimpleCollision[] allCollisions
	{
		get
		{
			SimpleCollision[] hits = System.Array.FindAll(m_SimpleCollisions, sc => sc.enterCollision != null);
			return hits.Length > 0 ? hits : null;
		}
	}

	//-------------------------------------------------------------------
	protected virtual void Start()
	{
		m_ResultListenerHelper = new BroadcastListenerHelper(BroadcastManager.comp, this, "StuntMechanismBroadcast");
		m_ResultListenerHelper.Attach();
	}

	protected virtual void Update()
	{
	}

	protected virtual void OnDestroy()
	{
		if (m_ResultListenerHelper != null)
		{
			m_ResultListenerHelper.Detach();
		}
	}

	//-------------------------------------------------------------------
	// Challenge lifecycle (from Challenge)
	public virtual void ChallengeActivated()
	{
	}

	/// <summary>
	/// Every attempt starts with empty measurements and fresh, armed collisions.
	/// </summary>
	public virtual void ChallengeRestarted()
	{
		for (int i = 0; i < m_Measurement.Length; i++)
		{
			m_Measurement[i] = string.Empty;
		}
		enableCollisions = true;
	}

	public virtual void ChallengeDeactivated()
	{
		enableCollisions = false;
	}

	/// <summary>
	/// Stops the attempt at once (the car is wrecked or hit a fail collider, or the result is in).
	/// </summary>
	public virtual void EndNow()
	{
	}

	public virtual bool Listen(IBroadcast broadcast)
	{
		return false;
	}

	/// <summary>
	/// The results go through here; everything else goes to the subclass's Listen. Only the active
	/// challenge's mechanism answers, as only it runs.
	/// </summary>
	bool IBroadcastListener.Listen(IBroadcast broadcast)
	{
		if (broadcast.name != "StuntMechanismBroadcast")
		{
			return Listen(broadcast);
		}
		if (gameObject.active && (StuntMechanismBroadcast.Content)broadcast.content == StuntMechanismBroadcast.Content.Finished)
		{
			Dev.Log("StuntMechanism {0}: finished, completing", name);
			EndNow();
			BroadcastManager.comp.QueueBroadcast(new StuntMechanismBroadcast(StuntMechanismBroadcast.Content.Completed));
			Challenge challenge = ChallengeManager.comp.currentChallenge;
			SocialSnapshotCamera.instance.TakeSnapshot(challenge.socialSnapshotLookFrom, challenge.socialSnapshotLookAt);
		}
		return false;
	}
}
