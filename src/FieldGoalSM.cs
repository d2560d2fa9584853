/*
 * Runs a field-goal stunt. After the start lights, the timer runs until the car strikes the ball.
 * The end triggers are then armed and the stunt waits for the ball to enter one. End trigger 0
 * counts as a goal and scores the time taken to reach the ball, while any other end trigger queues
 * Failed. The ball is taken to be the object of the first monitored collision, cached in Start.
 */
using UnityEngine;

public class FieldGoalSM : StuntMechanismWithTriggers
{
	enum State { None, BeginPlay,  WaitingToStart, Start, InProgress, HitBall, WaitingForBall, Finished }
	
	State m_State; // stunt state
	float m_Time;
	
	/// <summary>
	/// Compared with the body entering an end trigger, so only the ball can decide the result.
	/// </summary>
	Rigidbody m_BallRigidBody;
	
	#region MONO_BEHAVIOUR
	
	protected override void Start()
	{
		// Set up
		broadcasts = new string[] { BroadcastNames.stuntBroadcast };
		listenToBroadcasts = true;
						
		// Check set up of this stunt
		Dev.Assert( m_StartTriggers.Length == 0 );
		// At least two end triggers are needed: index 0 is the goal and the rest mark misses.
		Dev.Assert( m_EndTriggers.Length > 1 );
		
		// Turn off
		DisableTriggers( m_EndTriggers );
		
		enableCollisions = false;

		// Get rigidbody on ball for trigger callback check
		m_BallRigidBody = m_SimpleCollisions[0].gameObject.rigidbody;

		base.Start();
	}
	
	protected override void Update()
	{
		switch ( m_State )
		{			
			// Playing
			case State.BeginPlay:
				m_State = State.WaitingToStart;
				DisableTriggers( m_EndTriggers );
				m_Time = 0.0f;
				enableCollisions = false;
				float currentBestTime = PlayerProgressHelper.GetCurrentPersonalBestAsTime( Game.comp.selectedStunt, Game.comp.selectedChallenge );
				measurement[1] = currentBestTime > 0.0f ? currentBestTime.ToString( "F2" ) : string.Empty;
				break;
			
			case State.WaitingToStart:
				if(StuntHUD.GetStartLightStage() >= 3.0f)
					m_State = State.Start;
				break;

			// Start
			case State.Start:
				m_State = State.InProgress;
				enableCollisions = true;
				break;
	
			// In progress
			case State.InProgress:
				SimpleCollision col = anyCollision;
				if(col != null)
				{
					if(col.enterCollision != null)
					{
						// Only the car's contact counts; disabling the collision stops it being
						// reported again.
						if(col.enterCollision.rigidbody == Car.comp.rigidbody)
						{
							col.disabled = true;
							m_State = State.HitBall;
						}
					}
				}
				// The timer advances only here, so the score measures the time until the car hits
				// the ball, not the ball's flight.
				m_Time += Time.deltaTime;
				break;
	
			// Hit ball
			case State.HitBall:
				// End triggers are armed only after the hit, so the ball passing them earlier is
				// ignored; collisions are switched off from here.
				EnableTriggers( m_EndTriggers );
				enableCollisions = false;
				m_State = State.WaitingForBall;
				break;
				
			// Waiting for the ball to hit an end trigger
			case State.WaitingForBall:
				SimpleTrigger hitTrigger = IsTriggerHit(m_EndTriggers);
				if(hitTrigger != null)
				{					
					// Any other object entering a trigger leaves the stunt waiting.
					if(hitTrigger.triggerEnterCollider.attachedRigidbody == m_BallRigidBody)
					{
						// If it's end trigger 0 player has scored
						if( hitTrigger == m_EndTriggers[ 0 ] )
						{
							BroadcastManager.comp.QueueBroadcast( new StuntMechanismBroadcast( StuntMechanismBroadcast.Content.Finished ) );
							int score = PlayerProgressHelper.ConvertFromTime( m_Time );
							StuntRewards.DealWith( false, score, Stunt.Measure.time );
						}
						else // If it's any other end trigger player hasn't scored
						{
							BroadcastManager.comp.QueueBroadcast( new StuntMechanismBroadcast( StuntMechanismBroadcast.Content.Failed ) );
						}					
						
						DisableTriggers( m_EndTriggers );
						m_State = State.Finished;
					}
				}
				break;
			
			// Finished
			case State.Finished:
				break;
		}
		
		// check for substates
		if ( m_State != State.Finished && m_State != State.None )
		{
			measurement[ 0 ] = m_Time.ToString( "F2" );
		}
		
		base.Update();
	}
	
	protected override void OnDestroy()
	{
		listenToBroadcasts = false;
		
		base.OnDestroy();
	}
	
	#endregion
	
	#region STUNT_MECHANISM_INHERITANCE
	
	public override void EndNow()
	{
		m_State = State.Finished;
	}
	
	#endregion
	
	#region IBROADCAST_LISTENER_INHERITANCE
	
	public override bool Listen( IBroadcast broadcast ) 
	{
		if ( !gameObject.active )
		{
			return false;
		}
			
		if ( broadcast.name == BroadcastNames.stuntBroadcast )
		{
			StuntBroadcast.Content content = ( StuntBroadcast.Content )( int )broadcast.content;
			if ( content == StuntBroadcast.Content.Play )
			{
				m_State = State.BeginPlay;
			}
			else if ( content == StuntBroadcast.Content.Restart )
			{
				Restart();
			}
		}
		
		return false;
	}
	
	#endregion
	
	void Restart()
	{
		m_State = State.BeginPlay;
	}
}
