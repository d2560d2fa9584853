using Dravevia;
using UnityEngine;
using System.Collections.Generic;

public class TimeTrialSM : StuntMechanismWithTriggers
{
	/// <summary>
	/// Flow: BeginPlay, WaitingToStart, Start, WaitingToHitFinishTrigger, HitFinishTrigger,
	/// Finished. Only the end triggers are used.
	/// </summary>
	private enum State
	{
		None,
		BeginPlay,
		WaitingToStart,
		Start,
		WaitingToHitFinishTrigger,
		HitFinishTrigger,
		Finished,
	}
	
	private State m_State;
	
	private float m_Time;

	/// <summary>
	/// This records obstacles already penalised, so each one adds its penalty only once per run.
	/// </summary>
	private List<SimpleCollision> m_CollisionList = new List<SimpleCollision>();
	
	protected override void Start()
	{
		m_BroadcastListenerHelper = new BroadcastListenerHelper(BroadcastManager.comp, this, new string[] {"StuntBroadcast"});
		m_BroadcastListenerHelper.Attach();
		
		// The text is fetched once and kept in a static field shared by all instances.
		prefetchedsecondsmess = TextHandler.GetString("secondsMess");

		Dev.Assert(m_StartTriggers.Length == 0);
		// Start triggers are not a function of this stunt
		// By default the player cannot finish the stunt so initialise the end triggers to disabled
		DisableTriggers(m_EndTriggers);

		base.Start();
	}

	static string prefetchedsecondsmess = string.Empty;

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
			//
			// Stunt has been activated so initialise buttons etc
			//
			m_State = State.WaitingToStart;
			DisableTriggers(m_EndTriggers);
			m_Time = 0.0f;

			// Display the personal best time in the board message
			float personalBest = PlayerProgressHelper.GetCurrentPersonalBestAsTime(Game.comp.selectedStunt, Game.comp.selectedChallenge);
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
			// Stunt is now starting
			//
			m_CollisionList.Clear();
			m_State = State.WaitingToHitFinishTrigger;
			EnableTriggers(m_EndTriggers);
		}
		else if (m_State == State.WaitingToHitFinishTrigger)
		{
			//
			// Stunt is active so check for any triggers being hit
			//
			SimpleTrigger colliderHit = IsTriggerHit(m_EndTriggers);
			// When the finish is hit, this frame's collisions and time are still added below
			// before the score is taken next frame.
			if (colliderHit)
			{
				m_State = State.HitFinishTrigger;
			}

			SimpleCollision[] allCollisionsLocal = allCollisions;
			if (allCollisionsLocal != null)
			{
				foreach (SimpleCollision sc in allCollisionsLocal)
				{
					// The same obstacle staying in contact over later frames is not charged again,
					// because of the Contains check.
					if (sc.enterCollision != null && sc.enterCollision.rigidbody == Car.comp.rigidbody && !m_CollisionList.Contains(sc))
					{
						m_CollisionList.Add(sc);
						// Each distinct obstacle the car hits adds 5 seconds: three hits plus a
						// 40-second drive give 55.
						m_Time += 5.0f;
						string displayString = "+5 ";
						displayString += prefetchedsecondsmess;
						StuntHUD.comp.InitialiseAboveCarText(displayString , 0.5f, Color.red);

					}
				}
			}

			m_Time += Time.deltaTime;
		}
		else if (m_State == State.HitFinishTrigger)
		{
			//
			// Stunt is to be finished
			//
			DisableTriggers(m_EndTriggers);
			
			// The time includes penalties, so a lower time is better.
			int attemptValue = PlayerProgressHelper.ConvertFromTime(m_Time);
			StuntRewards.DealWith(false, attemptValue, Stunt.Measure.time);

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
		
		if (m_State != State.Finished && m_State != State.None)
		{
			measurement[0] = m_Time.ToString("F2");
		}
		
		base.Update();
	}

	protected override void OnDestroy()
	{
		m_BroadcastListenerHelper.Detach();
		
		base.OnDestroy();
	}
	
	public override void EndNow()
	{
		//
		// Terminates the active stunt immediately
		//
		m_State = State.Finished;
	}

	public override bool Listen(IBroadcast broadcast)
	{
		if (!gameObject.active)
			return false;
		
		if (broadcast.name == "StuntBroadcast")
		{
			StuntBroadcast.Content content = (StuntBroadcast.Content)broadcast.content;
			
			if (content == StuntBroadcast.Content.Play )
			{
				m_State = State.BeginPlay;
			}
			else if (content == StuntBroadcast.Content.Restart)
			{
				Restart();
			}
		}
		
		return false;
	}

	private void Restart()
	{
		m_State = State.BeginPlay;
	}
}
