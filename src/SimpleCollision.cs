/*
 * Records the latest collision enter, stay and exit events on this object, each in its own field,
 * for other code to poll and then clear by setting the property to null. Awake hides the
 * MeshRenderer unless m_Render is set.
 */
using UnityEngine;

public class SimpleCollision : MonoBehaviour
{
	public bool m_Render = false;
	
	Collision m_EnterCollision = null;
	Collision m_StayCollision = null;
	Collision m_ExitCollision = null;
	
	public Collision enterCollision
	{
		get
		{
			return m_EnterCollision;
		}
		set
		{
			// The setters are only for clearing a held event; Dev.Assert flags any non-null value.
			Dev.Assert(value == null); 
			m_EnterCollision = value;
		}
	}
	
	public Collision stayCollision
	{
		get
		{
			return m_StayCollision;
		}
		set
		{
			Dev.Assert(value == null); 
			m_StayCollision = value;
		}
	}
	
	public Collision exitCollision
	{
		get
		{
			return m_ExitCollision;
		}
		set
		{
			Dev.Assert(value == null); 
			m_ExitCollision = value;
		}
	}
	
	public bool disabled
	{
		set
		{
			enabled = !value;
			m_EnterCollision = null;
			m_StayCollision = null;
			m_ExitCollision = null;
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
	}
	
	protected virtual void Update()
	{
	}
	
	protected virtual void OnCollisionEnter(Collision c)
	{
		// Unity still sends collision messages to a disabled component, so a disabled one stores
		// null here.
		m_EnterCollision = enabled? c : null;
	}
	
	protected virtual void OnCollisionStay(Collision c)
	{
		m_StayCollision = enabled? c : null;
	}
	
	protected virtual void OnCollisionExit(Collision c)
	{
		m_ExitCollision = enabled? c : null;
	}
}
