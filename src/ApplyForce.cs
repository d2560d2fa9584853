/*
 * Applies forces to a rigidbody in response to a SimpleTrigger. Start sets which bodies the
 * trigger detects, defaulting to the car. Update reads the trigger's enter, stay and exit fields
 * and nulls each one it finds, so every report is handled once. Enter and exit start coroutines
 * that give one push and then a sustained force each physics step for a set time. A stay report
 * adds the constant force once per frame in which it is seen.
 */
using UnityEngine;

public class ApplyForce : MonoBehaviour
{
    public SimpleTrigger m_SimpleTrigger = null;

    public Transform m_EntryForceDirection = null;
    public float m_EntryForce = 0;
    public float m_SustainedEntryForce = 0;
    public float m_SustainedEntryForceDuration = 0;
    
    public Transform m_ConstantForceDirection = null;
    public float m_ConstantForce = 0;
    
    public Transform m_ExitForceDirection = null;
    public float m_ExitForce = 0;
    public float m_SustainedExitForce = 0;
    public float m_SustainedExitForceDuration = 0;

    public Rigidbody[] m_DetectRigidbodies = null;
    public Rigidbody m_AffectRigidbody = null;
    
	private void Start ()
    {
        // With no bodies assigned, the trigger watches only the car's rigidbody.
        if( m_DetectRigidbodies.Length == 0 )
        {
            m_SimpleTrigger.m_DetectSpecificRigidbodies = new Rigidbody[ 1 ];
            m_SimpleTrigger.m_DetectSpecificRigidbodies[0] = Car.comp.rigidbody;
        }
        else
        {
            m_SimpleTrigger.m_DetectSpecificRigidbodies = m_DetectRigidbodies;
        }
	}
	
	private void Update ()
    {
        if( m_SimpleTrigger.triggerEnterCollider != null )
        {
            // Cleared before acting, so the force starts once per report rather than every frame
            // until the trigger changes it.
            m_SimpleTrigger.triggerEnterCollider = null;

            if( m_EntryForceDirection != null )
            {
                StartCoroutine( ApplyEntryForceCoroutine() );
            }
        }
        
        if( m_SimpleTrigger.triggerStayCollider != null )
        {
            m_SimpleTrigger.triggerStayCollider = null;

            if( m_ConstantForceDirection != null && m_ConstantForce != 0f )
            {
                // The affected body falls back to the car when none is assigned, here and in both
                // coroutines.
                Rigidbody rbody = m_AffectRigidbody == null ? Car.comp.rigidbody : m_AffectRigidbody;
                rbody.AddForce( m_ConstantForce * m_ConstantForceDirection.forward );
            }
        }

        if( m_SimpleTrigger.triggerExitCollider != null )
        {
            m_SimpleTrigger.triggerExitCollider = null;

            if( m_ExitForceDirection != null )
            {
                StartCoroutine( ApplyExitForceCoroutine() );
            }
        }
	}
    
    private System.Collections.IEnumerator ApplyEntryForceCoroutine()
    {
        float time = 0f;
        Rigidbody rigidBody = m_AffectRigidbody == null ? Car.comp.rigidbody : m_AffectRigidbody;

        // One-off push on entry; with a sustained duration of 0 the loop below never runs and this
        // is the only force applied.
        rigidBody.AddForce( m_EntryForce * m_EntryForceDirection.forward );

        while( time < m_SustainedEntryForceDuration )
        {
            rigidBody.AddForce( m_SustainedEntryForce * m_EntryForceDirection.forward );
            
            // Time accumulates per resumed step, and the loop stops once the total reaches the
            // duration.
            time += Time.deltaTime;
			yield return new WaitForFixedUpdate(); 
        }

        yield return null;
    }

    private System.Collections.IEnumerator ApplyExitForceCoroutine()
    {
        float time = 0f;
        Rigidbody rigidBody = m_AffectRigidbody == null ? Car.comp.rigidbody : m_AffectRigidbody;

        // Exit mirrors entry, using the exit direction, push, force and duration.
        rigidBody.AddForce( m_ExitForce * m_ExitForceDirection.forward );

        while( time < m_SustainedExitForceDuration )
        {
            rigidBody.AddForce( m_SustainedExitForce * m_ExitForceDirection.forward );
            
			time += Time.deltaTime;
			yield return new WaitForFixedUpdate(); 
        }

        yield return null;
    }
}
