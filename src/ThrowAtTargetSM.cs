using UnityEngine;
using System.Collections;

/// <summary>
/// Same as ThrowSM except that the projectile is aimed towards a target
/// </summary>
public class ThrowAtTargetSM : StuntMechanism
{
	/// <summary>
	/// Flow: BeginPlay, WaitingToStart, Start, WaitingToAim, Aiming, then ProjectileThrown, which
	/// leads to Hit or Missed. Aiming is entered and left only through the Use and EndUse
	/// broadcasts.
	/// </summary>
	private enum State
	{
		None,
		BeginPlay,
		WaitingToStart,
		Start,
		WaitingToAim,
		Aiming,
		ProjectileThrown,
		ProjectileMissed,
		ProjectileHit,
		WaitingToFinish,
		Finished,
	}
	
	private State m_State;
	private float m_Distance;

	public float m_Force = 10000.0f;

	public float m_MinAngle = 20.0f;

	public float m_MaxAngle = 70.0f;

	public float m_RotateSpeed = 1.5f;

	public Transform m_MeasurementOrigin;

	public GameObject m_Target;

	// 0.5 second delay to enable member of crew to see the projectile hit the target before moving onto the next display state
	public float	m_DelayAfterHit = 0.5f;
	
	float	m_Angle;

	float	m_SinControl;

	Transform	m_Locator;

	GameObject m_Projectile;

	protected override void Start()
	{
		// These names must match the broadcast names tested in Listen, or those messages never
		// reach it.
		broadcasts = new string[] {"StuntBroadcast", "CarBroadcast", "SpecialTypeBroadcast"};
		listenToBroadcasts = true;

		// The single simple collision is the projectile itself; m_Projectile is taken from index 0
		// below.
		Dev.Assert(m_SimpleCollisions.Length == 1);
		enableCollisions = false;

		CarAddOn  throwerAddOn = Car.comp.GetAddOnAtLocation(CarLocators.Location.Top);
		Dev.Assert(throwerAddOn.id == "ID_throwera", "Need thrower add-on");

		// The projectile is parented back to this locator on each reset of the car at the start point.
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
			enableCollisions = false;
			m_Distance = 0.0f;
			// The angle restarts at the minimum, but the first Aiming frame sets it from the sine,
			// which starts near the middle of the range.
			m_Angle = m_MinAngle;
			m_SinControl = 0.0f;

			// Display the personal best distance in the 'fixture and fittings' board
			float totalTime = PlayerProgressHelper.GetCurrentPersonalBestAsDistance(Game.comp.selectedStunt, Game.comp.selectedChallenge);
			measurement[1] = (totalTime > 0.0f) ? totalTime.ToString("F2") : string.Empty;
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
			m_State = State.WaitingToAim;
		}
		else if (m_State == State.WaitingToAim)
		{
			// Projectile will not rotate until Aim button held
		}
		else if (m_State == State.Aiming)
		{
			// Move the projectile from the minimum to maximum angle
			if (m_Angle < m_MaxAngle)
			{
				// Time.deltaTime * m_RotateSpeed is added here and multiplied by m_RotateSpeed
				// again inside Sin, so the sweep rate goes with the square of the speed. At 1.5
				// the phase advances 2.25 radians per second, giving a full swing about every 2.8
				// seconds.
				m_SinControl += Time.deltaTime * m_RotateSpeed;
				// This maps the sine from [-1, 1] to [0, 1], so the angle oscillates between the
				// minimum and maximum while the button is held.
				float sinAngle = 0.5f * (1.0f + Mathf.Sin(m_SinControl * m_RotateSpeed));
				m_Angle = Mathf.LerpAngle(m_MinAngle, m_MaxAngle, sinAngle);
				// The angle is negated because a negative rotation about local X tilts the
				// projectile's forward vector upward.
				float angle = - m_Angle;

				m_Projectile.rigidbody.transform.localRotation = Quaternion.Euler(angle, 0.0f, 0.0f);
			}
		}
		else if (m_State == State.ProjectileThrown)
		{
			//
			// Projectile has been thrown but has not hit anything yet
			//
			if (anyCollision != null && anyCollision.enterCollision != null)
			{
				// Only the first collision is judged; any contact other than the target counts as
				// a miss.
				if (anyCollision.enterCollision.gameObject == m_Target)
				{
					m_State = State.ProjectileHit;

					// Measure the distance from the origin to the point of contact
					Vector3 start = m_MeasurementOrigin.position;
					// The straight-line distance to the first contact point is scored, not the
					// horizontal distance.
					Vector3 end = anyCollision.enterCollision.contacts[0].point;
					Vector3 relEnd = end - start; 
					m_Distance = relEnd.magnitude;
				}
				else
				{
					m_State = State.ProjectileMissed;
				}
			}
		}
		else if (m_State == State.ProjectileMissed)
		{
			enableCollisions = false;
			BroadcastManager.comp.QueueBroadcast(new StuntMechanismBroadcast(StuntMechanismBroadcast.Content.Failed));
			m_State = State.Finished;
		}
		else if (m_State == State.ProjectileHit)
		{
			//
			// projectile has hit the target
			//
			enableCollisions = false;
			// Freezing the projectile keeps it at the hit point during the display delay.
			m_Projectile.rigidbody.isKinematic = true;

			// Start the coroutine to practically freeze display for a period to enable member of crew to see the projectile hit the target before moving onto the next display state
			StartCoroutine(FinishAfterDelayCoroutine(m_DelayAfterHit));

			// The coroutine moves on to the finished state
			m_State = State.WaitingToFinish;
		}
		else if (m_State == State.Finished)
		{
			//
			// Do nothing
			//
		}

		// After Finished the board keeps the last value; it is not overwritten.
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
		// Inactive instances ignore every broadcast. Returning false always lets other listeners
		// receive it too.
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
				StartAiming();
			}
			else if (content.m_Id == SpecialTypeBroadcast.Id.EndUse)
			{
				EndAiming();
			}
		}

		return false;
	}
	
	private IEnumerator FinishAfterDelayCoroutine(float delay)
	{
		// Hold position for a delay
		yield return new WaitForSeconds(delay);
		
		// Calculate the 3-star score for this attempt
		int attemptValue = PlayerProgressHelper.ConvertFromDistance(m_Distance);
		
		// False is passed here while ThrowSM passes true; the meaning of this flag is defined by
		// StuntRewards.
		StuntRewards.DealWith(false, attemptValue, Stunt.Measure.distance);
		
		// Move on to the next state
		BroadcastManager.comp.QueueBroadcast(new StuntMechanismBroadcast(StuntMechanismBroadcast.Content.Finished));
		m_State = State.Finished;		
	}
	
	private void StartAiming()
	{
		if (m_State == State.WaitingToAim)
		{
			m_State = State.Aiming;
		}
	}

	private void EndAiming()
	{
		if (m_State == State.Aiming)
		{
			enableCollisions = true;
			Rigidbody projectileRigidbody = m_Projectile.rigidbody;
			// Unlike ThrowSM, the projectile stays parented to the car locator when released.
			projectileRigidbody.isKinematic = false;
			projectileRigidbody.velocity = Vector3.zero;
			projectileRigidbody.angularVelocity = Vector3.zero;
			
			// The force is fixed here; car speed is not added, unlike in ThrowSM.
			float force = m_Force;
			Vector3 forwardDir = projectileRigidbody.transform.forward;
			
			projectileRigidbody.AddForce(force * forwardDir);
			
			m_State = State.ProjectileThrown;
		}
	}
	
	private void Restart()
	{
		m_State = State.BeginPlay;
	}
	
	private void ResetProjectile()
	{
		Rigidbody projectileRigidbody = m_Projectile.rigidbody;
		m_Projectile.transform.parent = m_Locator;
		projectileRigidbody.transform.localPosition = Vector3.zero;
		// The rest pose is the midpoint of the aiming range: 45 degrees for the default limits of
		// 20 and 70.
		projectileRigidbody.transform.localRotation = Quaternion.Euler(- Mathf.LerpAngle(m_MinAngle, m_MaxAngle, 0.5f), 0.0f, 0.0f);
		projectileRigidbody.isKinematic = true; 
	}
}
