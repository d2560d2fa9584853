/*
 * Holds a pool of add-ons that are not on the car: an add-on leaves the pool on attach and returns
 * on detach, and each lookup stamps its access time.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps detached add-ons by id; the single instance is published in Awake, so add-ons can
/// register from their Start.
/// </summary>
public class CarAddOnManager : CustomMonoBehaviour
{
	private static CarAddOnManager m_Component;

	private static GameObject m_GameObject = null;
	public static GameObject go { get { return m_GameObject; } }

	public static CarAddOnManager comp { get { return m_Component; } }

	protected List<CarAddOn> m_AddOns = new List<CarAddOn>();

	/// Events

	protected override void Awake()
	{
		m_GameObject = gameObject;
		m_Component = this;
		base.Awake();
	}

	protected virtual void OnDestroy()
	{
	}

	/// Interface

	public virtual void RegisterAddOn(CarAddOn addOn)
	{
		// Matches by id; a duplicate fails the assertion, and if execution continues, its object
		// is destroyed and the first add-on stays.
		CarAddOn existingAddOn = m_AddOns.Find(other => other.id == addOn.id);
		Dev.Assert(null == existingAddOn, "Duplicated Add On ID: " + addOn.id);
		if (existingAddOn == null)
		{
			m_AddOns.Add(addOn);
			// Pooled add-ons stay inactive, parented under the manager, until they are attached.
			addOn.gameObject.SetActiveRecursively(false);
			addOn.gameObject.transform.parent = transform;
			addOn.timeRegistered = Time.time;
		}
		else
		{
			Destroy(addOn.gameObject);
		}
	}

	public virtual CarAddOn GetAddOn(string id)
	{
		// Only pooled add-ons are found, so one already on the car returns null.
		CarAddOn addOn = m_AddOns.Find(a => a.id == id);
		if (addOn != null)
		{
			addOn.timeLastAccessed = Time.time;
		}
		return addOn;
	}

	public virtual void AttachAddOnToCar(CarAddOn addOn, CarLocators.Location location)
	{
		Dev.Assert(m_AddOns.Contains(addOn), "Add-on '" + addOn.id + "' not in manager");
		m_AddOns.Remove(addOn);
		addOn.AttachToCar(location);
	}

	public virtual void DetachAddOnFromCar(CarAddOn addOn)
	{
		// Expects the id to be absent from the pool, since attaching removed the add-on from it.
		Dev.Assert(GetAddOn(addOn.id) == null, "Add-on with id {0} already in manager", addOn.id);
		addOn.DetachFromCar();
		Dev.Assert(!m_AddOns.Contains(addOn), "Add-on '" + addOn.id + "' already in manager");
		m_AddOns.Add(addOn);
	}

	public void Purge()
	{
		// Destroy takes effect at the end of the frame; the list is cleared after the loop, so
		// enumeration is not disturbed.
		foreach (CarAddOn addOn in m_AddOns)
		{
			Destroy(addOn.gameObject);
		}
		m_AddOns.Clear();
	}
}
