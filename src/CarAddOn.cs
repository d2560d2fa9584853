/*
 * Defines a car add-on that registers with the add-on manager on Start, moves between that manager
 * and the car body, and passes each step on to its CarAddOnBit parts. AttachToCar and
 * DetachFromCar must alternate, as the Detached/Attached state asserts. Each one reparents the
 * object, switches it active or inactive, and updates the car's per-location table. On a stunt
 * Play or Restart broadcast, every bit stops its effects and reconnects, so the add-on looks whole
 * again.
 */
using UnityEngine;

public class CarAddOn : CustomMonoBehaviour, IBroadcastListener
{
	public string m_Id = null;
	public CarAddOnBit[] m_Bits = null;

	protected int m_HashCode;
	protected float m_TimeRegistered;
	protected float m_TimeLastAccessed;
	/// <summary>
	/// Stays None until Start registers the add-on, so attaching before then fails the Detached
	/// assertion.
	/// </summary>
	protected State m_State = State.None;

	private CarLocators.Location m_Location = CarLocators.Location.None;

	protected enum State { None, Detached, Attached }

	/// Events

	protected virtual void Start()
	{
		broadcasts = new string[] { "StuntBroadcast" };
		listenToBroadcasts = true;
		// m_Id must be set in the Inspector; a null id throws here, before registration.
		m_HashCode = m_Id.GetHashCode();
		// Registration parents the add-on under the manager and deactivates it, which matches the
		// Detached state set next.
		CarAddOnManager.comp.RegisterAddOn(this);
		m_State = State.Detached;
	}

	protected virtual void Update()
	{
	}

	protected virtual void OnDestroy()
	{
		listenToBroadcasts = false;
	}

	bool IBroadcastListener.Listen(IBroadcast broadcast)
	{
		if (broadcast.name == "StuntBroadcast")
		{
			StuntBroadcast.Content content = (StuntBroadcast.Content)broadcast.content;
			bool startOver = content == StuntBroadcast.Content.Play;
			bool restart = content == StuntBroadcast.Content.Restart;
			if (startOver || restart)
			{
				// stop all ongoing/looping animations and effects
				foreach (CarAddOnBit bit in m_Bits)
				{
					bit.StopAllCoroutines();      // stop any ongoing particle emitter duration updates
					bit.DisableParticleEmitters();
					bit.StopAnimations();
					bit.Reconnect();              // put back the cloned shell together
				}
			}
		}

		// leave the broadcast open
		return false;
	}

	/// Interface

	public string id
	{
		get { return m_Id; }
	}

	public int hashCode
	{
		get { return m_HashCode; }
	}

	public float timeRegistered
	{
		get { return m_TimeRegistered; }
		set { m_TimeRegistered = value; }
	}

	public float timeLastAccessed
	{
		get { return m_TimeLastAccessed; }
		set { m_TimeLastAccessed = value; }
	}

	public CarAddOnBit[] bits
	{
		get { return m_Bits; }
	}

	public bool isAttachedToCar
	{
		get { return m_State == State.Attached; }
	}

	public CarLocators.Location location
	{
		get { return m_Location; }
		set { m_Location = value; }
	}

	public virtual void AttachToCar(CarLocators.Location location)
	{
		Dev.Assert(m_State == State.Detached);
		m_State = State.Attached;
		// The car body must already be on the car; local position and rotation are zeroed under
		// it, while the bits hang under their own locators.
		HangUnder(Car.comp.carBody.transform);
		// Location is set before the bits run OnAttachToCar, because each bit reads it to pick its
		// locator.
		this.location = location;
		gameObject.SetActiveRecursively(true);
		foreach (CarAddOnBit bit in m_Bits)
		{
			bit.OnAttachToCar();
		}
		Car.comp.addOns.Add(location, this);
	}

	public virtual void DetachFromCar()
	{
		Dev.Assert(m_State == State.Attached);
		// put any separated off bits back on
		foreach (CarAddOnBit bit in m_Bits)
		{
			// Bits reconnect while location is still set, since Reconnect looks up its locator
			// from it; location is cleared only after.
			bit.OnDetachFromCar();
		}
		Car.comp.addOns.Remove(location);
		m_State = State.Detached;
		HangUnder(CarAddOnManager.comp.transform);
		location = CarLocators.Location.None;
		gameObject.SetActiveRecursively(false);
	}

	public virtual void SeparateBitsFromCar(float mass, Vector3 force, Vector3 torque)
	{
		Dev.Assert(m_State == State.Attached);
		foreach (CarAddOnBit bit in m_Bits)
		{
			bit.Separate(mass, force, torque);
		}
	}

	public virtual void EnableParticleEmitters(float duration)
	{
		foreach (CarAddOnBit bit in m_Bits)
		{
			bit.EnableParticleEmitters(duration);
		}
	}

	public virtual CarAddOnBit GetBitWithPosition(CarAddOnBit.Position position)
	{
		foreach (CarAddOnBit bit in m_Bits)
		{
			if (bit.position == position)
			{
				return bit;
			}
		}
		// Returns the first bit with that position, or null when none matches.
		return null;
	}

	/// Private

	private void HangUnder(Transform parent)
	{
		transform.parent = parent;
		transform.localPosition = Vector3.zero;
		transform.localRotation = Quaternion.identity;
	}
}
