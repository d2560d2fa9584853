/*
 * Turns the dust particle emitters on only while a wheel is on the ground and the car is faster
 * than m_MinSpeed in miles per hour.
 */
using UnityEngine;

public class CarDust : MonoBehaviour
{
	public ParticleEmitter[] m_ParticleEmitters;
	public float m_MinSpeed = 20f;
	
	/// <summary>
	/// Emitters start off, and null entries are skipped.
	/// </summary>
	private void Start()
	{
		foreach (ParticleEmitter particleEmitter in m_ParticleEmitters)
		{
			if (particleEmitter != null)
			{
				particleEmitter.emit = false;
			}
		}
	}
	
	private void Update()
	{
		int numWheelsOnGround = Car.comp.numWheelsOnGround;
		float milesPerHour = Car.comp.carSpeed.milesPerHour;
		
		foreach (ParticleEmitter particleEmitter in m_ParticleEmitters)
		{
			if (particleEmitter != null)
			{
				particleEmitter.emit = (numWheelsOnGround > 0 && milesPerHour > m_MinSpeed);
			}
		}
	}
}
