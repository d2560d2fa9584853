/*
 * Measures a long jump. After a Play or Restart broadcast, it arms the start trigger. Once the car
 * enters that trigger, it arms the end trigger and measures the car's distance from m_Origin along
 * that transform's forward axis. Entering the end trigger scores the distance and queues Finished.
 * When m_StopOnTouchDown is set, the distance freezes once the car reports a touchdown.
 */
using UnityEngine;

public class LongJumpSM : StuntMechanismWithTriggers
{
	enum State { None, BeginPlay,  NotStartedJump, HitStartTrigger, Jumping, HitEndTrigger, FinishedJump }
	
	public Transform m_Origin;
	/// <summary>
	/// When true, the distance stops updating after touchdown; when false, it follows the car until
	/// the end trigger.
	/// </summary>
	public bool m_StopOnTouchDown = true;
	
	State m_State; // stunt state
	float m_Distance;
	
	// Car reference
	Transform m_CarTransform;
	
	#region MONO_BEHAVIOUR
	
	/// <summary>
	/// Attaching here means the listener exists from Awake onward, before Start runs.
	/// </summary>
	protected override void Awake()
	{
		// Set up broadcast listener
		m_BroadcastListenerHelper = new BroadcastListenerHelper( BroadcastManager.comp, this, new string[] { BroadcastNames.stuntBroadcast } );
		m_BroadcastListenerHelper.Attach();
		
		base.Awake();
	}
	
	protected override void Start()
	{
		m_CarTransform = Car.go.transform;
		
		// Start jump trigger off
		DisableTriggers( m_StartTriggers );
		DisableTriggers( m_EndTriggers );
		
		base.Start();
	}
	
	protected override void Update()
	{
		switch ( m_State )
		{			
			// Do nothing if not playing
			case State.None:
				break;
				
			// Playing
			case State.BeginPlay:
				m_State = State.NotStartedJump;
				EnableTriggers( m_StartTriggers );
				DisableTriggers( m_EndTriggers );
				float currentBestDistance = PlayerProgressHelper.GetCurrentPersonalBestAsDistance( Game.comp.selectedStunt, Game.comp.selectedChallenge );
				measurement[ 1 ] = currentBestDistance > 0.0f ? currentBestDistance.ToString( "F2" ) : string.Empty;
				break;

			// Jump not started
			case State.NotStartedJump:
				// Distance and the car's touchdown state are cleared every frame until the start
				// trigger is entered, so a landing before the jump is not kept.
				m_Distance = 0.0f;
				Car.comp.clearTouchdown();
				if( IsTriggerHit( m_StartTriggers ) )
				{
					m_State = State.HitStartTrigger;
					DisableTriggers( m_StartTriggers );
					EnableTriggers( m_EndTriggers );
				}
				break;
				
			// Hit start trigger
			case State.HitStartTrigger:
				// This exists so that there is a dead frame between entering start trigger and first valid distance calculation
				m_State = State.Jumping;
				break;				

			// Jumping
			case State.Jumping:
				if( IsTriggerHit( m_EndTriggers ) )
				{
					m_State = State.HitEndTrigger;
					DisableTriggers( m_EndTriggers );
				}
				
				// Find car pos relative to start trigger forward vector
				Vector3 origin = m_Origin.position;
				Vector3 carPos = m_CarTransform.position;
				Vector3 originToCarPos = carPos - origin;
				
				// Update distance
				if( Vector3.Dot( originToCarPos, m_Origin.forward ) > 0.0f )
				{
					originToCarPos = Vector3.Project( originToCarPos, m_Origin.forward );
					
					if( m_StopOnTouchDown )
					{
						// A getTouchdown of 0 is treated as not yet landed; after that, the last
						// value measured before touchdown is kept.
						if(Car.comp.getTouchdown == 0)
						{
							m_Distance = originToCarPos.magnitude;
						}
					}
					else
					{
						m_Distance = originToCarPos.magnitude;
					}
				}
				else
				{
					// Going back behind the origin resets both the distance and the touchdown
					// state, so measuring can begin again.
					m_Distance = 0.0f;
					Car.comp.clearTouchdown();
				}
				break;	
				
			// Hit finish trigger
			case State.HitEndTrigger:
				// The distance held when the end trigger is entered becomes the score.
				int score = PlayerProgressHelper.ConvertFromDistance( m_Distance );
				StuntRewards.DealWith( true, score, Stunt.Measure.distance );
				BroadcastManager.comp.QueueBroadcast( new StuntMechanismBroadcast( StuntMechanismBroadcast.Content.Finished ) );
				m_State = State.FinishedJump;
				DisableTriggers( m_StartTriggers );
				DisableTriggers( m_EndTriggers );
				break;
			
			// Finished
			case State.FinishedJump:
				break;
		}
		
		// do substate checking for in duration
		if ( m_State != State.FinishedJump )
		{
			measurement[ 0 ] = m_Distance.ToString( "F2" );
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
		m_State = State.FinishedJump;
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
		m_Distance = 0.0f;
	}
}
