/*
 * Keeps the latest trigger enter, stay and exit collider in separate fields, optionally only for
 * colliders whose attached Rigidbody is listed in m_DetectSpecificRigidbodies. Readers poll the
 * properties and clear them by assigning null, and setting disabled turns the component off and
 * clears all three.
 */
using UnityEngine;

public class SimpleTrigger : MonoBehaviour
{
	public bool m_Render = false;
	/// <summary>
	/// An empty array accepts colliders from any rigidbody; otherwise c.attachedRigidbody must
	/// equal one entry.
	/// </summary>
	public Rigidbody[] m_DetectSpecificRigidbodies;
	
	Collider m_TriggerEnterCollider = null;
	Collider m_TriggerStayCollider = null;
	Collider m_TriggerExitCollider = null;
	
	public Collider triggerEnterCollider
	{
		get
		{
			return m_TriggerEnterCollider;
		}
		set
		{
			// Only null is expected here, as a way to clear an event once it has been handled.
			Dev.Assert(value == null); 
			m_TriggerEnterCollider = value;
		}
	}
	
	public Collider triggerStayCollider
	{
		get
		{
			return m_TriggerStayCollider;
		}
		set
		{
			Dev.Assert(value == null); 
			m_TriggerStayCollider = value;
		}
	}
	
	public Collider triggerExitCollider
	{
		get
		{
			return m_TriggerExitCollider;
		}
		set
		{
			Dev.Assert(value == null); 
			m_TriggerExitCollider = value;
		}
	}
	
	public bool disabled
	{
		set
		{
			enabled = !value;
			m_TriggerEnterCollider = null;
			m_TriggerStayCollider = null;
			m_TriggerExitCollider = null;
		}
	}
	
	protected virtual void Awake()
	{
		if(!m_Render)
		{
			// hide
			MeshRenderer mr = GetComponent<MeshRenderer>();
			if(mr)
			mr.enabled = false;
		}
	}
	
	protected virtual void Start()
	{
		// ensure that we are a trigger
		Collider collider = gameObject.GetComponent<Collider>();
		// Only the first Collider found is made a trigger; without a Collider nothing changes.
		if(collider != null)
		{
			collider.isTrigger = true;
		}
	}
	
	protected virtual void OnTriggerEnter(Collider c)
	{
		if(m_DetectSpecificRigidbodies.Length == 0)
		{
			m_TriggerEnterCollider = enabled? c : null;
		}
		else
		{
			foreach(Rigidbody r in m_DetectSpecificRigidbodies)
			{
				// A collider on an unlisted body leaves the field as it was, still holding the
				// previous collider.
				if(c.attachedRigidbody == r)
				{
					m_TriggerEnterCollider = enabled? c : null;
					break;
				}
			}
		}
	}
	
	protected virtual void OnTriggerStay(Collider c)
	{
		if(m_DetectSpecificRigidbodies.Length == 0)
		{
			m_TriggerStayCollider = enabled? c : null;
		}
		else
		{
			foreach(Rigidbody r in m_DetectSpecificRigidbodies)
			{
				if(c.attachedRigidbody == r)
				{
					m_TriggerStayCollider = enabled? c : null;
					break;
				}
			}
		}
	}
	
	protected virtual void OnTriggerExit(Collider c)
	{
		if(m_DetectSpecificRigidbodies.Length == 0)
		{
			m_TriggerExitCollider = enabled? c : null;
		}
		else
		{
			foreach(Rigidbody r in m_DetectSpecificRigidbodies)
			{
				if(c.attachedRigidbody == r)
				{
					m_TriggerExitCollider = enabled? c : null;
					break;
				}
			}
		}
	}

}
