/*
 * Trigger pickup that starts hidden and inactive. Activate shows it. The first overlap with the
 * car's rigidbody while Active hides it again and queues a PickUpBroadcast carrying this pickup.
 * Deactivate hides it without a broadcast.
 */
using UnityEngine;

public class PickUp : CustomMonoBehaviour
{
	public enum State
	{
		None,
		Inactive,
		Active,
	}
	
	public enum Size
	{
		Default,
		Big,
	}
	
	protected State m_State;
	
	public State state
	{
		get
		{
			return m_State;
		}
	}

	// size
	public Size m_Size;
	public Size size
	{
		get
		{
			return m_Size;
		}
	}

	protected virtual void Start()
	{
		Collider collider = gameObject.GetComponent<Collider>();
		Dev.Assert( collider, name + ": Collider component missing." );
		// Forced to a trigger so the car passes through and OnTriggerEnter fires.
		collider.isTrigger = true;

		m_State = State.Inactive;
		gameObject.active = false;
	}

	protected virtual void Update()
	{
	}

	protected virtual void OnTriggerEnter(Collider c)
	{
		if (m_State == State.Active && c.attachedRigidbody == Car.comp.rigidbody)
		{
			m_State = State.Inactive;
			gameObject.active = false;
			BroadcastManager.comp.QueueBroadcast( new PickUpBroadcast( this ) );
		}
	}
	
	public void Activate()
	{
		m_State = State.Active;
		gameObject.active = true;
	}

	public void Deactivate()
	{
		m_State = State.Inactive;
		gameObject.active = false;
	}
}

/// <summary>
/// The content is the collected pickup itself.
/// </summary>
public class PickUpBroadcast : GenericBroadcast<PickUp>
{
	public PickUpBroadcast( PickUp content ) : base( content ) {}
}
