/*
 * Runs a timed basketball stunt as a per-frame state machine. A Play or Restart broadcast moves it
 * to BeginPlay, and Update waits for the start lights before arming the end triggers and collision
 * monitoring. While the stunt runs, the car touching the ball launches it and stops the car, while
 * the car touching any other monitored object adds five seconds once per object. The ball entering
 * end trigger 0 scores the time. The ball falling back low, or staying in flight past 7.5 seconds,
 * queues Failed instead.
 */
using UnityEngine;
using System.Collections.Generic;
using Dravevia;

public class BasketBallSM : StuntMechanismWithTriggers
{
	enum State { None, BeginPlay,  WaitingToStart, Start, WaitingToHitFinishTrigger, HitFinishTrigger, Finished }

	State m_State; // stunt state
	float m_Time;
	/// <summary>
	/// Zero means the ball has not been hit yet; once hit, it counts seconds and doubles as that
	/// flag.
	/// </summary>
	float m_ballhittime; // time since the ball was hit
	
	// Monitor simple collisions
	List<SimpleCollision> m_CollisionList = new List<SimpleCollision>();
	
	GameObject bballobj; // basketball object
	float bballheighttrigger; // height of the trigger so as to monitor when ball has came down to the ground
	
	#region MONO_BEHAVIOUR
	
	static string prefetchedsecondsmess = string.Empty;
	protected override void Start()
	{
		// Set up broadcast listener
		m_BroadcastListenerHelper = new BroadcastListenerHelper( BroadcastManager.comp, this, new string[] { BroadcastNames.stuntBroadcast } );
		m_BroadcastListenerHelper.Attach();
						
		// Check set up of this stunt
		Dev.Assert( m_StartTriggers.Length == 0 );
		
		// Turn off
		DisableTriggers( m_EndTriggers );
		
		prefetchedsecondsmess = TextHandler.GetString("secondsMess");
		
		// Collisions stay off until the start lights finish, so nothing is penalised before the
		// run.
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
				m_Time = 0.0f;
				m_CollisionList.Clear();
				m_ballhittime = 0f;
				
				float currentBestTime = PlayerProgressHelper.GetCurrentPersonalBestAsTime( Game.comp.selectedStunt, Game.comp.selectedChallenge );
				// Shows the personal best to two decimals, or a blank when the stored best is zero
				// or less.
				measurement[1] = currentBestTime > 0.0f ? currentBestTime.ToString( "F2" ) : string.Empty;
				break;
			
			case State.WaitingToStart:
				if(StuntHUD.GetStartLightStage() >= 3.0f)
					m_State = State.Start;
				break;
	
			// Start
			case State.Start:
				m_State = State.WaitingToHitFinishTrigger;
				EnableTriggers( m_EndTriggers );
				enableCollisions = true;
				break;
			
			// Waiting to hit finish trigger
			case State.WaitingToHitFinishTrigger:
				if( IsTriggerHit(m_EndTriggers) != null )
				{
					// Only the first end trigger's entering collider is checked, and only an
					// object named Basketball_A counts; anything else entering leaves the state
					// unchanged.
					if( m_EndTriggers[ 0 ].triggerEnterCollider.name == "Basketball_A" )
					{
						m_State = State.HitFinishTrigger;
					}
				}
				
				if(allCollisions != null)
				{
					foreach(SimpleCollision col in allCollisions)
					{
						if(col.enterCollision != null)
						{
							// Only contacts made by the car's rigidbody matter; disabling the
							// collision stops it being reported again.
							if(col.enterCollision.rigidbody == Car.comp.rigidbody)
							{
								col.disabled = true;
								
								if(col.gameObject.name == "Basketball_A")
									bballobj = col.gameObject;
								// The fall threshold sits 2 units below the first end trigger: a
								// trigger at y = 10 gives 8, so the ball fails once it is below
								// 8.1 and moving down.
								bballheighttrigger = m_EndTriggers[0].transform.position.y - 2f;
								
								if(col.gameObject.name == "Basketball_A")
								{
									if(m_ballhittime == 0f)
									{
										// A tiny non-zero value marks the ball as hit, so the
										// camera switch, car stop and push (five times the car's
										// velocity) happen on the first contact only.
										m_ballhittime = 0.001f;
										CarCamera.SetupBasketBallCamera();
										Car.comp.makecarstop = true;
										col.gameObject.rigidbody.AddForce ( Car.comp.rigidbody.velocity * 5f );
									}
								}
								else
								{
								
									// Collisions...failures...
									if(!m_CollisionList.Contains(col))
									{
										m_CollisionList.Add(col);
									
										m_Time += 5.0f;
										string message = "+5 ";
										message += prefetchedsecondsmess;
										StuntHUD.comp.InitialiseAboveCarText(message, 0.5f, Color.red);
									}
								}
								
							}
						}
					}					
				}
				
				// Check whether the ball has come back down to the ground
				if(m_ballhittime != 0.0f)
				{
					m_ballhittime += Time.deltaTime;
					
					// Downward speed is also required, so the ball rising through this height is
					// not taken as a miss.
					if(bballobj.transform.position.y < bballheighttrigger + 0.1f ) // ball going down toward the ground
					{
						if(bballobj.rigidbody.velocity.y < -0.1f)
						{
							BroadcastManager.comp.QueueBroadcast( new StuntMechanismBroadcast( StuntMechanismBroadcast.Content.Failed ) );
							m_State = State.Finished;
						}
					}
				}
				
				// These failure checks run after the finish-trigger check, so a failure in the
				// same frame replaces HitFinishTrigger with Finished.
				if(m_ballhittime > 7.5f)
				{
					BroadcastManager.comp.QueueBroadcast( new StuntMechanismBroadcast( StuntMechanismBroadcast.Content.Failed ) );
					m_State = State.Finished;						
				}
				
				// Elapsed updating...
				m_Time += Time.deltaTime;
				break;
	
			// Hit finish trigger
			case State.HitFinishTrigger:
				DisableTriggers( m_EndTriggers );
				// The elapsed time, penalties included, is converted to the score.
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
		m_BroadcastListenerHelper.Detach();
		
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
