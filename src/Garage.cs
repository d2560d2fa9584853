/*
 * Enables the top menu page, moves the car to the marker's world pose and sets ambient light in
 * Start; Update then exposes this object and component through the static go and comp.
 */
using UnityEngine;


public class Garage : MonoBehaviour
{
	public Color m_AmbientLightColor = new Color(0,0,0);
	public Transform m_CarPosition;
	private static GameObject m_GameObject = null;
	private static Garage m_Component;
	public static GameObject go { get { return m_GameObject; } }
	public static Garage comp { get { return m_Component; } }
	public NewMenuPage m_TopMenuPage = null;
	private GarageBackend m_Backend = null;
	public GarageBackend backend { get { return m_Backend; } }
	
	protected virtual void Start ()
	{
		m_Backend = GetComponent<GarageBackend>();
		m_TopMenuPage.Enable();
		
		// Position the car model
		GameObject carGO = Car.go;
		carGO.transform.localPosition = m_CarPosition.position;
		carGO.transform.localRotation = m_CarPosition.rotation;
		
		RenderSettings.ambientLight = m_AmbientLightColor;
	}
	
	protected virtual void Update() 
	{
		// These are assigned in Update rather than Start, so go and comp stay null until this
		// object's first Update has run.
		m_GameObject = this.gameObject;
		m_Component = this;
	}
}
