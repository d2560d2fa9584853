/*
 * Turns the explosion emitters on once car damage reaches 100 percent, and only for about the
 * first second after that.
 */
using UnityEngine;

public class CarExplosion : MonoBehaviour
{
	public ParticleEmitter[] m_ParticleEmitters;
	public float m_DamageThreshold = 100f;
	private float exptime = 0;
	
	private void Start()
	{
		foreach (ParticleEmitter particleEmitter in m_ParticleEmitters)
		{
			if (particleEmitter != null)
			{
				particleEmitter.emit = false;
			}
		}
		
		exptime = 0;
	}
	
	private void Update()
	{
		float carDamagePercentage = Car.comp.GetCarDamagePercentage();
		
		if (carDamagePercentage >= 100)
		{
			// Time spent at full damage; it returns to zero as soon as damage drops below 100.
			exptime += Time.deltaTime;			
		}
		else {
			exptime = 0;
		}
		
		bool emit;
		
		foreach (ParticleEmitter particleEmitter in m_ParticleEmitters)
		{
			if (particleEmitter != null)
			{
				if (carDamagePercentage < 100) { emit = false; }
				else { emit = true; }
				
				// After one second at full damage the emitters shut off, even though damage is
				// still at 100.
				if (exptime > 1) { emit = false; }
				
				particleEmitter.emit = emit;
			}
		}
	}
}
