/*
 * Runs a timed buzz-wire stunt. After a Play or Restart broadcast and the start lights, it times
 * the run until one of two outcomes. If the car enters the single end trigger, the time is scored
 * and Finished is queued. If any monitored collision is reported, Failed is queued. Subscription
 * to broadcasts is driven by the broadcasts and listenToBroadcasts fields, set in Start and
 * cleared in OnDestroy.
 */
using UnityEngine;

public class BuzzWireSM : StuntMechanismWithTriggers
{
	enum State { None, BeginPlay,  WaitingToStart, Start, InProgress, HitFinishTrigger, HitWire, Finished }
	
	State m_State; // stunt state
	float m_Time;
	
	#region MONO_BEHAVIOUR
	
	protected override void Start()
	{
		// Set up
		broadcasts = new string[] { BroadcastNames.stuntBroadcast };
		listenToBroadcasts = true;
						
		// Check set up of this stunt
		Dev.Assert( m_StartTriggers.Length == 0 );
		// Exactly one end trigger is expected; it is the finish line.
		Dev.Assert( m_EndTriggers.Length == 1 );
		
		// Turn off
		DisableTriggers( m_EndTriggers );
		enableCollisions = false;
		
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
				// Collisions stay off during the countdown, so touching the wire before the go
				// signal does not fail the run.
				enableCollisions = false;
				m_Time = 0.0f;
				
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
				EnableTriggers( m_EndTriggers );
				enableCollisions = true;
				break;
	
			// In progress
			case State.InProgress:
				// The finish trigger is checked first, so reaching it and touching the wire in the
				// same frame counts as finished.
				if( IsTriggerHit(m_EndTriggers) != null )
				{
					m_State = State.HitFinishTrigger;
				}
				else
				{
					SimpleCollision col = anyCollision;
					if(col != null)
					{
						m_State = State.HitWire;
					}
				}
				// Time still advances on the frame a result is found, so that frame's delta is
				// included in the score.
				m_Time += Time.deltaTime;
				break;
	
			// Hit wire
			case State.HitWire:
				DisableTriggers( m_EndTriggers );
				enableCollisions = false;
				// Touching the wire ends the run without any score.
				BroadcastManager.comp.QueueBroadcast( new StuntMechanismBroadcast( StuntMechanismBroadcast.Content.Failed ) );
				m_State = State.Finished;
				break;
				
			// Hit finish trigger
			case State.HitFinishTrigger:
				DisableTriggers( m_EndTriggers );
				enableCollisions = false;
				int score = PlayerProgressHelper.ConvertFromTime( m_Time );
				StuntRewards.DealWith( false, score, Stunt.Measure.time );
				BroadcastManager.comp.QueueBroadcast( new StuntMechanismBroadcast( StuntMechanismBroadcast.Content.Finished ) );
				m_State = State.Finished;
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
	
	/// <summary>
	/// A restart also zeroes the timer at once, before BeginPlay zeroes it again next frame.
	/// </summary>
	void Restart()
	{
		m_State = State.BeginPlay;
		m_Time = 0.0f;
	}
}
