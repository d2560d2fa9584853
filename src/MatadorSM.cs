/*
 * Runs a timed stunt in which every monitored object must be struck. After a Play or Restart
 * broadcast and the start lights, each reported collision counts once if it was made by the car or
 * by another monitored object. When the count reaches the number of monitored objects, the time is
 * scored. Targets knocked into each other therefore count as well as direct hits.
 */
using UnityEngine;
using System.Collections.Generic;

public class MatadorSM : StuntMechanism
{
	enum State { None, BeginPlay,  WaitingToStart, Start, InProgress, HitAll, Finished }
	
	State m_State; // stunt state
	float m_Time;
	
	List<SimpleCollision> m_CollisionList = new List<SimpleCollision>();
	int m_TotalNumToHit;
	
	/// <summary>
	/// The game objects of all monitored collisions, filled once in Start and used to recognise
	/// target-to-target hits.
	/// </summary>
	List<GameObject> m_ObjectList = new List<GameObject>();
	
	bool IsInObjectList( GameObject gameObjectToFind )
	{
		return m_ObjectList.Contains( gameObjectToFind );
	}
	
	#region MONO_BEHAVIOUR
	
	protected override void Start()
	{
		// Set up
		broadcasts = new string[] { BroadcastNames.stuntBroadcast };
		listenToBroadcasts = true;
		
		// Check set up of this stunt
		Dev.Assert( m_SimpleCollisions.Length > 0 );
		
		foreach( SimpleCollision simpCol in m_SimpleCollisions )
		{
			m_ObjectList.Add( simpCol.gameObject );
		}
		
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
				enableCollisions = false;
				m_Time = 0.0f;
				// The goal is every monitored collision, taken from the array length each time
				// play begins.
				m_TotalNumToHit = m_SimpleCollisions.Length;
				m_CollisionList.Clear();
				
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
								
				if(allCollisions != null)
				{
					foreach(SimpleCollision col in allCollisions)
					{
						if(col.enterCollision != null)
						{
							// Monitor if collided with car or any of criteria items
							if(col.enterCollision.rigidbody == Car.comp.rigidbody || ( col.enterCollision.rigidbody != null && IsInObjectList( col.enterCollision.rigidbody.gameObject ) ))
							{
								col.disabled = true;
								
								// Duplicates are ignored, so each target counts once however many
								// times it is hit.
								if(!m_CollisionList.Contains(col))
								{
									m_CollisionList.Add(col);
									
									if(m_CollisionList.Count == m_TotalNumToHit)
									{
										m_State = State.HitAll;
										// This break only leaves the foreach; the timer below
										// still advances for this frame.
										break;
									}
								}
							}

						}
					}					
				}

				// The timer advances only while in progress, so the score is the time from the go
				// signal to the last target.
				m_Time += Time.deltaTime;
				break;
	
			// Hit all items in list
			case State.HitAll:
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
	
	/// <summary>
	/// Ignored while the game object is inactive; returns false on every path.
	/// </summary>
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
