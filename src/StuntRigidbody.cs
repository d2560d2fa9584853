/*
 * Puts a rigidbody's object back at rest in the position and rotation it had at Start whenever a
 * StuntBroadcast with Restart content arrives. Start records that pose and subscribes to the
 * broadcast, and OnDestroy unsubscribes.
 */
using UnityEngine;

public class StuntRigidbody : CustomMonoBehaviour, IBroadcastListener {

	protected Vector3 m_InitialPosition = Vector3.zero;
	protected Quaternion m_InitialRotation = Quaternion.identity;

	// Init.
	protected virtual void Start()
	{
		m_InitialPosition = gameObject.rigidbody.transform.position;
		m_InitialRotation = gameObject.rigidbody.transform.rotation;

		// The pose is captured before attaching, so no Restart can reach ResetBody ahead of it.
		m_BroadcastListenerHelper = new BroadcastListenerHelper(BroadcastManager.comp, this, new string[] { "StuntBroadcast" });
		m_BroadcastListenerHelper.Attach();
	}

	protected virtual void OnDestroy()
	{
		if( m_BroadcastListenerHelper != null )
		{
			m_BroadcastListenerHelper.Detach();
		}
	}

	// Handle global scene broadcasts
	public virtual bool Listen(IBroadcast broadcast)
	{
		if( broadcast.name == "StuntBroadcast" )
		{
			// The cast assumes any broadcast named StuntBroadcast carries StuntBroadcast.Content.
			StuntBroadcast.Content content = (StuntBroadcast.Content) broadcast.content;
			
			if( content == StuntBroadcast.Content.Restart )
			{
				ResetBody();
			}
		}
		
		return false;
	}

	// Resets the bodies position and rotation
	protected void ResetBody()
	{
		// Velocities are zeroed too, so the body does not keep its old motion after being moved
		// back.
		rigidbody.velocity = Vector3.zero;
		rigidbody.angularVelocity = Vector3.zero;
		
		gameObject.rigidbody.transform.position = m_InitialPosition;
		gameObject.rigidbody.transform.rotation = m_InitialRotation;
	}
}
