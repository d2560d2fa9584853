/*
 * In Start, replaces the attached collider's material with the physic material that
 * PhysicMaterials maps to the chosen surface id.
 */
using UnityEngine;

public class DrivingSurface : MonoBehaviour
{
	public PhysicMaterials.Id m_Surface = PhysicMaterials.Id.DefaultDrivingSurface;

	//-------------------------------------------------------------------
	protected virtual void Start()
	{
		Collider spriteCollider = gameObject.GetComponent<Collider>();
		spriteCollider.material = PhysicMaterials.comp.GetPhysicMaterialFromId(m_Surface);
	}
}
