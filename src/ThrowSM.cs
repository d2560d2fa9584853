using UnityEngine;

/// <summary>
/// Provides an overall flow using a projectile (eg a disc) that is thrown from the car for distance.
/// It also uses a trigger that fails the stunt if the car hits it.
/// </summary>
public class ThrowSM : StuntMechanism
{
	/// <summary>
	/// Flow: BeginPlay, WaitingToStart, Start, DoingRunUp, Throwing (while Use is held),
	/// ProjectileThrown, then Landed. The foul trigger can move DoingRunUp, Throwing or
	/// ProjectileThrown to Fouled.
	/// </summary>
	private enum State
	{
		None,
		BeginPlay,
		WaitingToStart,
		Start,
		DoingRunUp,
		Throwing,
		Fouled,
		ProjectileThrown,
		ProjectileLanded,
		Finished,
	}

	private State m_State;

	private float m_Distance;

	public SimpleTrigger m_FoulTrigger;

	public Transform m_MeasurementOrigin;

	public float m_Force = 200.0f;

	public float m_Extra = 20.0f;

	public float m_InitialAngle = 20.0f;

	public float m_MaxAngle = 70.0f;

	public float m_RotateSpeed = 20.0f;

	float	m_Angle;

	Transform	m_Locator;

	GameObject m_Projectile;

	protected override void Start()
	{
		broadcasts = new string[] {"StuntBroadcast", "CarBroadcast", "SpecialTypeBroadcast"};
		listenToBroadcasts = true;
		
		Dev.Assert(m_SimpleCollisions.Length == 1);
		// The foul trigger stays off until the run-up, so driving through it earlier is not a
		// foul.
		m_FoulTrigger.disabled = true;
		enableCollisions = false;

		CarAddOn  throwerAddOn = Car.comp.GetAddOnAtLocation(CarLocators.Location.Top);
		Dev.Assert(throwerAddOn.id == "ID_throwera", "Need thrower add-on");

		m_Locator = throwerAddOn.bits[0].locators[0].transform;
		m_Projectile = m_SimpleCollisions[0].gameObject;

		base.Start();
	}

	protected override void Update()
	{
		if (m_State == State.None)
		{
			//
			// Do nothing
			//
		}
		else if (m_State == State.BeginPlay)
		{
			m_State = State.WaitingToStart;
			m_FoulTrigger.disabled = true;
			enableCollisions = false;
			m_Distance = 0.0f;
			m_Angle = m_InitialAngle;
			
			// Display the personal best distance in the 'fixture and fittings' board
			float personalBest = PlayerProgressHelper.GetCurrentPersonalBestAsDistance(Game.comp.selectedStunt, Game.comp.selectedChallenge);
			measurement[1] = (personalBest > 0.0f) ? personalBest.ToString("F2") : string.Empty;
		}
		else if (m_State == State.WaitingToStart)
		{
			// After a brief wait for camera to transition
			if (StuntHUD.GetStartLightStage() >= 3)
			{
				m_State = State.Start;
			}
		}
		else if (m_State == State.Start)
		{
			//
			// Trigger cancelling stunt is turned on for this period 
			//
			m_State = State.DoingRunUp;
			// The trigger is armed only from here on and is disarmed again in Fouled and
			// ProjectileLanded.
			m_FoulTrigger.disabled = false;
		}
		else if (m_State == State.DoingRunUp)
		{
			//
			// Trigger cancelling stunt is turned on for this period
			//
			if (IsAFoul())
			{
				m_State = State.Fouled;
			}
		}
		else if (m_State == State.Throwing)
		{
			//
			// Trigger cancelling stunt is turned on for this period
			//
			if (IsAFoul())
			{
				m_State = State.Fouled;
			}
			else
			{
				// Move the projectile from the initial to maximum angle
				if (m_Angle < m_MaxAngle)
				{
					// The angle rises linearly and clamps at the maximum: at 20 degrees per second
					// it goes from 20 to 70 in 2.5 seconds. Releasing early throws at whatever
					// angle has been reached.
					m_Angle += Time.deltaTime * m_RotateSpeed;
					if (m_Angle > m_MaxAngle)
						m_Angle = m_MaxAngle;

					float angle = -m_Angle;

					m_Projectile.rigidbody.transform.localRotation = Quaternion.Euler(angle, 0.0f, 0.0f);
				}
			}
		}
		else if (m_State == State.ProjectileThrown)
		{
			//
			// Projectile has been thrown but has not hit anything yet
			//
			if (IsAFoul())
			{
				// The car can still foul after the throw, and this cancels the distance.
				m_State = State.Fouled;
			}
			else
			{
				if (anyCollision != null && anyCollision.enterCollision != null)
				{
					// Ignore collisions with the car itself
					if (anyCollision.enterCollision.rigidbody != Car.comp.rigidbody)
					{
						m_State = State.ProjectileLanded;
					}
				}
			}

			// Measure distance by projecting the vector from the origin to the projectile onto the origin's
			// forward vector
			Vector3 origin = m_MeasurementOrigin.position;
			Vector3 projectilePosition = m_Projectile.transform.position;
			Vector3 targetRel = projectilePosition - origin;
			// Only forward progress counts. A projectile behind the origin scores 0. Sideways
			// drift is removed by projecting onto the forward direction, so a point at (3, 0, 10)
			// relative to the origin, with forward along +Z, scores 10.
			if (Vector3.Dot(targetRel, m_MeasurementOrigin.forward) > 0.0f)
			{
				targetRel = Vector3.Project(targetRel, m_MeasurementOrigin.forward);
				m_Distance = targetRel.magnitude;
			}
			else
			{
				m_Distance = 0.0f;
			}
		}
		else if (m_State == State.Fouled)
		{
			//
			// Stop the player from going further with the stunt
			//
			m_FoulTrigger.disabled = true;
			enableCollisions = false;
			BroadcastManager.comp.QueueBroadcast(new StuntMechanismBroadcast(StuntMechanismBroadcast.Content.Failed));
			m_State = State.Finished;
		}
		else if (m_State == State.ProjectileLanded)
		{
			m_FoulTrigger.disabled = true;
			enableCollisions = false;
			
			int attemptValue = PlayerProgressHelper.ConvertFromDistance(m_Distance);
			// This runs in the same frame the landing is detected, with no hold delay, unlike
			// ThrowAtTargetSM.
			StuntRewards.DealWith(true, attemptValue, Stunt.Measure.distance);
			
			// Move on to the next state
			BroadcastManager.comp.QueueBroadcast(new StuntMechanismBroadcast(StuntMechanismBroadcast.Content.Finished));
			m_State = State.Finished;
		}
		else if (m_State == State.Finished)
		{
			//
			// Do nothing
			//
		}

		if (m_State != State.Finished  && m_State != State.None)
		{
			measurement[0] = m_Distance.ToString("F2");
		}
		
		base.Update();
	}

	protected override void OnDestroy()
	{
		listenToBroadcasts = false;
		base.OnDestroy();
	}

	public override void EndNow()
	{
		m_State = State.Finished;
	}

	public override bool Listen(IBroadcast broadcast)
	{
		if (!this.gameObject.active)
			return false;
		
		if (broadcast.name == "StuntBroadcast")
		{
			StuntBroadcast.Content content = (StuntBroadcast.Content)broadcast.content;
			
			if (content == StuntBroadcast.Content.Play)
			{
				m_State = State.BeginPlay;
			}
			else if (content == StuntBroadcast.Content.Restart)
			{
				Restart();
			}
		}
		else if (broadcast.name == "CarBroadcast")
		{
			CarBroadcast.Content content = (CarBroadcast.Content)broadcast.content;
			
			if (content == CarBroadcast.Content.ResetOnStartPoint)
			{
				ResetProjectile();
			}
		}
		else if (broadcast.name == "SpecialTypeBroadcast")
		{
			SpecialTypeBroadcast.Content content = (SpecialTypeBroadcast.Content)broadcast.content;
			
			if (content.m_Id == SpecialTypeBroadcast.Id.BeginUse)
			{
				StartThrowing();
			}
			else if (content.m_Id == SpecialTypeBroadcast.Id.EndUse)
			{
				EndThrowing();
			}
		}
		return false;
	}

	private void StartThrowing()
	{
		if (m_State == State.DoingRunUp)
		{
			m_State = State.Throwing;
		}
	}

	private void EndThrowing()
	{
		if (m_State == State.Throwing)
		{
			enableCollisions = true;
			// The projectile is detached so that it flies free of the car's transform.
			m_Projectile.transform.parent = null;
			Rigidbody projectileRigidbody = m_Projectile.rigidbody;
			projectileRigidbody.isKinematic = false;
			projectileRigidbody.velocity = Vector3.zero;
			projectileRigidbody.angularVelocity = Vector3.zero;

			// Add the car's speed (in mph) to throw that is provided via the force setting
			float forward = Car.comp.carSpeed.milesPerHour;
			// For example, 30 mph with the defaults gives (30 + 20) * 200 = 10000. The m_Extra
			// term still gives a throw force when the car is stationary.
			float force = (forward + m_Extra) * m_Force;
			Vector3 forwardDir = projectileRigidbody.transform.forward;

			projectileRigidbody.AddForce(force * forwardDir);

			m_State = State.ProjectileThrown;
		}
	}

	private void Restart()
	{
		m_State = State.BeginPlay;
	}

	private bool IsAFoul()
	{
		// The check uses the last collider that entered, and it must be the car's body to count as
		// a foul.
		return m_FoulTrigger.triggerEnterCollider != null	// might have exited the trigger area
				&& m_FoulTrigger.triggerEnterCollider.attachedRigidbody == Car.comp.rigidbody;
	}

	// Resets the projectile ready for a new throw
	private void ResetProjectile()
	{
		Rigidbody projectileRigidbody = m_Projectile.rigidbody;
		m_Projectile.transform.parent = m_Locator;
		projectileRigidbody.transform.localPosition = Vector3.zero;
		// This resets to the initial angle, matching the value set for m_Angle in BeginPlay.
		projectileRigidbody.transform.localRotation = Quaternion.Euler(-m_InitialAngle, 0.0f, 0.0f);
		projectileRigidbody.isKinematic = true;
	}
}
