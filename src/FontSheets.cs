/*
 * Holds two font sheets assigned in the inspector, exposed read-only and reached through the
 * static comp that Start sets.
 */
using UnityEngine;

public class FontSheets : MonoBehaviour
{
	public NuiFontSheet		m_Gothic;
	public NuiFontSheet		m_Stencil;
	
	public NuiFontSheet gothic
	{
		get
		{
			return m_Gothic;
		}
	}
	
	public NuiFontSheet stencil
	{
		get
		{
			return m_Stencil;
		}
	}
	
	private static FontSheets m_Component = null;
	public static FontSheets comp
	{
		get
		{
			return m_Component;
		}
	}
	
	protected virtual void Start()
	{
		m_Component = this;
	}
}
