/*
 * Tracks which add-on sits at each car location in a dictionary and mirrors it into one field per
 * location for quick access. Add and Remove keep the dictionary, m_Count and the matching field in
 * step, and the dictionary exists only once Start has run.
 */
using System.Collections.Generic;
using UnityEngine;

public class CarAddOns : MonoBehaviour
{
	protected CarAddOn m_Top;
	protected CarAddOn m_Front;
	protected CarAddOn m_Back;
	protected CarAddOn m_Sides;
	protected CarAddOn m_Engine;

	protected Dictionary<CarLocators.Location, CarAddOn> m_AddOns;
	protected int m_Count;

	public CarAddOn top { get { return m_Top; } }
	public CarAddOn front { get { return m_Front; } }
	public CarAddOn back { get { return m_Back; } }
	public CarAddOn sides { get { return m_Sides; } }
	public CarAddOn engine { get { return m_Engine; } }

	private void Start()
	{
		m_AddOns = new Dictionary<CarLocators.Location, CarAddOn>();
	}

	/// Interface

	public void Add(CarLocators.Location location, CarAddOn addOn)
	{
		// Allows one add-on per location; a second Add for the same key also throws from
		// Dictionary.Add.
		Dev.Assert(!m_AddOns.ContainsKey(location), "CarAddOns.Add: id '" + addOn.id + "' already added.");
		m_AddOns.Add(location, addOn);
		m_Count = m_AddOns.Count;
		SetQuickAccess(location, addOn);
	}

	public void Remove(CarLocators.Location location)
	{
		Dev.Assert(m_AddOns.ContainsKey(location), "CarAddOns.Remove: No add-on at " + location + ".");
		m_AddOns.Remove(location);
		m_Count = m_AddOns.Count;
		// Clears the quick-access field so it matches the dictionary.
		SetQuickAccess(location, null);
	}

	public CarAddOn Get(CarLocators.Location location)
	{
		if (m_AddOns.ContainsKey(location))
		{
			return m_AddOns[location];
		}
		return null;
	}

	public bool Find(CarAddOn addOn)
	{
		// Compares against every stored value in turn.
		return m_AddOns.ContainsValue(addOn);
	}

	/// Private

	protected void SetQuickAccess(CarLocators.Location location, CarAddOn addOn)
	{
		// Locations other than these five, such as None, leave every field unchanged.
		switch (location)
		{
			case CarLocators.Location.Back:
				m_Back = addOn;
				break;

			case CarLocators.Location.Engine:
				m_Engine = addOn;
				break;

			case CarLocators.Location.Front:
				m_Front = addOn;
				break;

			case CarLocators.Location.Sides:
				m_Sides = addOn;
				break;

			case CarLocators.Location.Top:
				m_Top = addOn;
				break;
		}
	}
}
