/*
 * Publishes the driving-surface layer mask through a static accessor that is set in Start and
 * cleared on destroy.
 */
using UnityEngine;

public class Layers : MonoBehaviour
{
	
	private static Layers m_Component = null;
	public static Layers comp { get { return m_Component; } }
	
	public LayerMask m_DrivingSurface;

	
	// Use this for initialization
	void Start ()
	{
		m_Component = this;
	}
	
	void OnDestroy()
	{
		m_Component = null;
	}
}
