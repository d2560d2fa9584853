/*
 * Makes a barrel damage the player's car on contact and, on the first hit, tumble away while an
 * explosion effect plays for about a second before the barrel is hidden. The single float exptime
 * carries the state: zero means armed and showing the warning effect, and any positive value
 * counts seconds since the hit.
 */
using UnityEngine;
using GGNetLib;

public class ExplodingBarrel: CustomMonoBehaviour {

	public ParticleEmitter m_explosionemitter;
	public ParticleEmitter m_warningemitter;
	private float exptime;
	public float m_DamageToAdd;
	private Renderer m_Renderer;

	protected virtual void Start(){
		m_Renderer = renderer;
		ParticleEmitter[] pes = GetComponentsInChildren<ParticleEmitter>();
		foreach( ParticleEmitter i in pes ){
			if( i != null ){
				// Child emitters are picked by name: one containing Explosion starts silent, one
				// containing Warning starts emitting.
				if( i.name.Contains( "Explosion" ) ){
					m_explosionemitter = i;
					m_explosionemitter.emit = false;
				}
				if( i.name.Contains( "Warning" ) ){
					m_warningemitter = i;
					m_warningemitter.emit = true;
				}
			}
		}

		exptime = 0.0f;
	}

	protected virtual void OnCollisionEnter(Collision c)
	{
		if (c.rigidbody == Car.comp.rigidbody)
		{
			Car.comp.AddDamageToCar(m_DamageToAdd);
			Dev.Log("car hit exploding barrel");
		
			// Damage applies on every hit, but the push and spin only on the first; 0.01 leaves
			// the armed state so Update starts timing.
			if (exptime == 0.0f)
			{
				exptime = 0.01f;
				Vector3 force;
				force.x = Random.Range(2000.0f, 5000.0f);
				force.y = Random.Range(-5000.0f, 5000.0f);
				force.z = Random.Range(-5000.0f, -2000.0f);
				Vector3 upforce = rigidbody.transform.up * rigidbody.mass * 300.0f;
				rigidbody.AddForce(upforce);
				rigidbody.AddTorque(force * rigidbody.mass * 50.0f);
			}
		}	
	}
	
	private void Update()
	{
		// While the start light stage is below 1, the barrel is rearmed and shown again.
		bool i = StuntHUD.GetStartLightStage() < 1.0f;
		if (i)
		{
			exptime = 0.0f;
		}
		
		if (m_warningemitter != null)
		{
			if (exptime == 0.0f)
			{
				m_warningemitter.emit = true;
			}
			else
			{
				m_warningemitter.emit = false;
			}
		}
		if (m_explosionemitter != null)
		{
			bool emit;
			if (exptime == 0.0f)
			{
				emit = false;
			}
			else
			{
				exptime += Time.deltaTime;
				emit = true;
				if (exptime > 1.0f)
				{
					emit = false;
				}
			}
			m_explosionemitter.emit = emit;		
		}

		bool show = false;
		if (exptime < 1.0f)
		{
			show = true;
		}
		if (m_Renderer != null )
		{
			m_Renderer.enabled = show;
		}
	}
}
