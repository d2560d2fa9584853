/*
 * Turns an object into a fail zone: when the player's car enters it as a trigger or hits it as a
 * solid, a ColliderHit broadcast is queued.
 */
using UnityEngine;
using GGNetLib;

public class FailCollider : CustomMonoBehaviour{
	public bool m_Render;
	public bool m_Trigger = true;
	/// <summary>
	/// By default the mesh is hidden and the collider is a trigger, so OnTriggerEnter is the path
	/// taken.
	/// </summary>
	protected virtual void Start(){
		Renderer r = GetComponent<MeshRenderer>();
		if( r != null ){
			r.enabled = m_Render;
		}
		Collider c = gameObject.GetComponent<Collider>();
		if( c != null ){
			c.isTrigger = m_Trigger;
		}
	}

	protected virtual void OnTriggerEnter( Collider c ){
		if( c.attachedRigidbody == Car.comp.rigidbody ){
			BroadcastManager.comp.QueueBroadcast( new FailColliderBroadcast( FailColliderBroadcast.Content.ColliderHit ) );
		}
	}
	protected virtual void OnCollisionEnter( Collision c ){
		if( c.rigidbody == Car.comp.rigidbody ){
			BroadcastManager.comp.QueueBroadcast( new FailColliderBroadcast( FailColliderBroadcast.Content.ColliderHit ) );
		}
	}
}
