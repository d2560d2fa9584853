/*
 * Maps a Location value to the transform of an assigned locator object.
 */
using UnityEngine;

public class CarLocators : MonoBehaviour
{
	public enum Location
	{
		None,
		Top,
		Front,
		Back,
		Sides,
		Engine,
		Centre,
	}
	
	public GameObject m_Top;
	public GameObject m_Front;
	public GameObject m_Back;
	public GameObject m_SideLeft;
	public GameObject m_SideRight;
	public GameObject m_ExhaustLeft;
	public GameObject m_ExhaustRight;
	
	protected virtual void Start()
	{
	}
		
	/// <summary>
	/// Only Top, Front and Back are mapped; every other location returns null. The result is also
	/// null when the matching object isn't assigned.
	/// </summary>
	public virtual Transform GetTransformForLocation(Location location)
	{
		GameObject gameObject = null;
		
		switch (location)
		{
			case Location.Top:
			{
				gameObject = m_Top;
				break;
			}
			case Location.Front:
			{
				gameObject = m_Front;
				break;
			}
			case Location.Back:
			{
				gameObject = m_Back;
				break;
			}
			default:
			{
				break;
			}
		}
		
		return gameObject == null ? null : gameObject.transform;
	}
}
