/*
 * Drives one visible piece of an add-on: its animations, particle emitters and shadows, and
 * whether it rides on a car locator or flies off as a physics body. Each bit must hang directly
 * under its CarAddOn, and it reads that add-on's current location to choose its parent locator.
 * Separate adds a Rigidbody and switches to the physics layer. Reconnect removes the Rigidbody,
 * reparents the bit under its locator, and restores the add-on collider layer and the shadows. The
 * Connected and Separated states make repeated calls to either method do nothing.
 */
using System.Collections;
using UnityEngine;

public class CarAddOnBit : MonoBehaviour
{
	public enum Position { Default, Left, Right }

	public Position m_Position = Position.Default;
	public UnityEngine.Animation[] m_Animations = null;
	public ParticleEmitter[] m_ParticleEmitters = null;
	public GameObject[] m_Locators = null;
	public GameObject[] m_Shadows = null;
	public GameObject[] m_Children = null;

	protected Rigidbody m_Rigidbody = null;
	protected CarAddOn m_AddOn = null;
	protected int m_PhysicsObjectLayerIndex;
	protected int m_AddOnColliderLayerIndex;

	protected enum State { None, Connected, Separated }
	/// <summary>
	/// Starts Connected; only Separate moves to Separated and only Reconnect moves back.
	/// </summary>
	protected State m_State = State.Connected;

	public Position position
	{
		get { return m_Position; }
	}

	public UnityEngine.Animation[] animations
	{
		get { return m_Animations; }
	}

	public ParticleEmitter[] particleEmitters
	{
		get { return m_ParticleEmitters; }
	}

	public GameObject[] locators
	{
		get { return m_Locators; }
	}

	public GameObject[] children
	{
		get { return m_Children; }
	}

	private void Awake()
	{
		// get a handle to our CarAddOn
		m_AddOn = transform.parent.GetComponent<CarAddOn>();
		Dev.Assert(m_AddOn, "CarAddOnBit must hang directly underneath its CarAddOn");
		// NameToLayer returns -1 when the layer name is not defined in the project.
		m_PhysicsObjectLayerIndex = LayerMask.NameToLayer("Physics Object");
		m_AddOnColliderLayerIndex = LayerMask.NameToLayer("Add On Collider");
		// make sure all particle emitters are turned off
		if (m_ParticleEmitters != null)
		{
			foreach (ParticleEmitter particleEmitter in m_ParticleEmitters)
			{
				particleEmitter.emit = false;
			}
		}
	}

	/// Interface

	public virtual void OnAttachToCar()
	{
		m_State = State.Connected;
		// Cancels pending emitter timers from EnableParticleEmitters before effects are reset.
		StopAllCoroutines();
		DisableParticleEmitters();
		StopAnimations();
		CarLocators.Location locator = m_AddOn.location;
		Transform parent = GetTransformForLocation(locator);
		HangUnder(parent);
	}

	public virtual void OnDetachFromCar()
	{
		// Reconnect runs first, so a separated bit drops its Rigidbody and rejoins before going
		// back under the add-on.
		Reconnect();
		Dev.Assert(m_State == State.Connected);
		m_State = State.Connected;
		StopAllCoroutines();
		DisableParticleEmitters();
		StopAnimations();
		HangUnder(m_AddOn.transform);
	}

	public virtual void Separate(float mass, Vector3 force, Vector3 torque)
	{
		if (m_State == State.Connected)
		{
			// A connected bit holds no Rigidbody, because Reconnect destroys it.
			Dev.Assert(m_Rigidbody == null);
			m_State = State.Separated;
			m_Rigidbody = gameObject.AddComponent<Rigidbody>();
			m_Rigidbody.mass = mass;
			m_Rigidbody.isKinematic = false;
			// Force and torque use the default force mode and act on the next physics step, scaled
			// by the given mass.
			m_Rigidbody.AddForce(force);
			m_Rigidbody.AddTorque(torque);
			gameObject.layer = m_PhysicsObjectLayerIndex;
			if (m_Shadows != null)
			{
				foreach (GameObject shadow in m_Shadows)
				{
					shadow.active = false;
				}
			}
		}
	}

	public void Reconnect()
	{
		if (m_State == State.Separated)
		{
			Dev.Assert(m_Rigidbody);
			m_State = State.Connected;
			// Sleep halts the body now, because Destroy only takes effect at the end of the frame.
			m_Rigidbody.Sleep();
			Destroy(m_Rigidbody);
			m_Rigidbody = null;
			CarLocators.Location locator = m_AddOn.location;
			Transform parent = GetTransformForLocation(locator);
			HangUnder(parent);
			gameObject.layer = m_AddOnColliderLayerIndex;
			// Turns the bit and all its children active again after rejoining.
			gameObject.SetActiveRecursively(true);
			if (m_Shadows != null)
			{
				foreach (GameObject shadow in m_Shadows)
				{
					shadow.active = true;
				}
			}
		}
	}

	public virtual void EnableParticleEmitters(float duration)
	{
		if (m_ParticleEmitters != null)
		{
			foreach (ParticleEmitter particleEmitter in m_ParticleEmitters)
			{
				// Starts one coroutine per emitter; calling again before the earlier one ends adds
				// another, and the first to finish turns emission off.
				StartCoroutine(EnableParticleEmitterCoroutine(particleEmitter, duration));
			}
		}
	}

	public virtual void DisableParticleEmitters()
	{
		if (m_ParticleEmitters != null)
		{
			foreach (ParticleEmitter particleEmitter in m_ParticleEmitters)
			{
				particleEmitter.emit = false; ;
			}
		}
	}

	public virtual void StopAnimations()
	{
		if (m_Animations != null)
		{
			foreach (UnityEngine.Animation animation in m_Animations)
			{
				if (animation.isPlaying)
				{
					animation.Stop();
				}
				// Sampling the clip at time 0 restores the first-frame pose, whether or not the
				// animation was playing.
				animation.gameObject.SampleAnimation(animation.clip, 0.0f);
			}
		}
	}

	/// Private

	private IEnumerator EnableParticleEmitterCoroutine(ParticleEmitter emitter, float duration)
	{
		emitter.emit = true;
		yield return new WaitForSeconds(duration);
		emitter.emit = false;
	}

	private Transform GetTransformForLocation(CarLocators.Location location)
	{
		Transform parent = null;
		CarLocators locators = Car.comp.locators;
		if (location == CarLocators.Location.Sides)
		{
			// For Sides and Engine, a Default bit gets null, which HangUnder turns into a
			// scene-root parent, while Left and Right pick their locator; for example, Engine with
			// Right gives m_ExhaustRight.
			parent = (m_Position == Position.Default) ? null : (m_Position == Position.Left) ? locators.m_SideLeft.transform : locators.m_SideRight.transform;
		}
		else if (location == CarLocators.Location.Engine)
		{
			parent = (m_Position == Position.Default) ? null : (m_Position == Position.Left) ? locators.m_ExhaustLeft.transform : locators.m_ExhaustRight.transform;
		}
		else
		{
			// All other locations give every bit the same single locator.
			parent = Car.comp.locators.GetTransformForLocation(location);
		}
		return parent;
	}

	private void HangUnder(Transform parent)
	{
		transform.parent = parent;
		transform.localPosition = Vector3.zero;
		transform.localRotation = Quaternion.identity;
	}
}
