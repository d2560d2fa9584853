/*
 * Exposes the car object and this component as static singletons, which stay null until Start has
 * run.
 */
using UnityEngine;

public class CarCommon : MonoBehaviour
{
	private static CarCommon m_Component;
	
	private static GameObject m_GameObject = null;
	public static GameObject go
	{
		get
		{
			return m_GameObject;
		}
	}
	public static CarCommon comp
	{
		get
		{
			return m_Component;
		}
	}
	
	public CarShadowProjector m_BlobShadowProjector;
	public CarShadowProjector m_DynamicShadowProjector;

	protected virtual void Start()
	{
		m_GameObject = gameObject;
		m_Component = this;
	}
	
}
