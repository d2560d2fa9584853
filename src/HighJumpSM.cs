/*
 * Measures how high the car gets in a jump stunt. After a Play or Restart broadcast, it arms both
 * start and end triggers with no start-light wait. Once the car enters a start trigger, it tracks
 * the car's peak distance from m_Origin along that transform's forward axis. Entering an end
 * trigger after that scores the peak as a distance and queues Finished. Entering an end trigger
 * before any start trigger queues Failed with a height of zero.
 */
using UnityEngine;

public class HighJumpSM : StuntMechanismWithTriggers
{
	enum State { None, BeginPlay,  NotStartedJump, HitStartTrigger, Jumping, HitEndTrigger, FinishedJump }
	
	/// <summary>
	/// Reference point for the height; its forward axis is the direction the height is measured
	/// along.
	/// </summary>
	public Transform m_Origin;
	
	State m_State; // stunt state
	float m_CurrentHeight;
	/// <summary>
	/// Highest height seen this attempt; this value is displayed and scored.
	/// </summary>
	float m_PeakHeight;
	
	// Car reference
	Transform m_CarTransform;
	
	#region MONO_BEHAVIOUR
	
	protected override void Start()
	{
		// Set up broadcast listener
		m_BroadcastListenerHelper = new BroadcastListenerHelper( BroadcastManager.comp, this, new string[] { BroadcastNames.stuntBroadcast } );
		m_BroadcastListenerHelper.Attach();
		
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
				m_PeakHeight = 0.0f;
				EnableTriggers( m_StartTriggers );
				// Both sets are armed so that reaching the end without passing the start can be
				// caught as a failure.
				EnableTriggers( m_EndTriggers );
				float currentBestDistance = PlayerProgressHelper.GetCurrentPersonalBestAsDistance( Game.comp.selectedStunt, Game.comp.selectedChallenge );
				measurement[ 1 ] = currentBestDistance > 0.0f ? currentBestDistance.ToString( "F2" ) : string.Empty;
				break;

			// Jump not started
			case State.NotStartedJump:
				if( IsTriggerHit( m_StartTriggers ) )
				{
					m_State = State.HitStartTrigger;
					DisableTriggers( m_StartTriggers );
					EnableTriggers( m_EndTriggers );
				}
				
				// This runs after the start check, so if both triggers are hit in the same frame
				// the jump fails.
				if( IsTriggerHit( m_EndTriggers ) )
				{
					DisableTriggers( m_StartTriggers );
					DisableTriggers( m_EndTriggers );
					m_CurrentHeight = 0.0f;
					m_PeakHeight = m_CurrentHeight;
					BroadcastManager.comp.QueueBroadcast( new StuntMechanismBroadcast( StuntMechanismBroadcast.Content.Failed ) );
					m_State = State.FinishedJump;
				}
				break;
				
			// Hit start trigger
			case State.HitStartTrigger:
				// This exists so that there is a dead frame between entering start trigger and first valid height calculation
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
			
				// Work out height
				if( Vector3.Dot( originToCarPos, m_Origin.forward ) > 0.0f )
				{
					originToCarPos = Vector3.Project( originToCarPos, m_Origin.forward );
					m_CurrentHeight = originToCarPos.magnitude;
				}
				else
				{
					m_CurrentHeight = 0.0f;
				}
					
				// Update peak height
				if( m_CurrentHeight > m_PeakHeight )
				{
					m_PeakHeight = m_CurrentHeight;
				}
						
				break;	
				
			// Hit finish trigger
			case State.HitEndTrigger:
				// The peak height, not the height at the end trigger, becomes the score.
				int score = PlayerProgressHelper.ConvertFromDistance( m_PeakHeight );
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
			// The live display shows the peak height until the jump ends.
			measurement[ 0 ] = m_PeakHeight.ToString( "F2" );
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
		m_CurrentHeight = 0.0f;
		m_PeakHeight = 0.0f;
	}
}
