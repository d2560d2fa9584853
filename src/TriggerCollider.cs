/*
 * Sets up trigger volumes: Start hides or shows the mesh per m_Render and makes the attached
 * collider a trigger; subclasses override the empty enter, stay and exit handlers.
 */
using UnityEngine;
using System.Xml.Serialization;

public abstract class TriggerCollider : CustomMonoBehaviour {

	public bool m_Render = false;

	// Use this for initialization
	protected virtual void Start () {

		Renderer mesh = GetComponent<MeshRenderer>();

		if(mesh != null) {
			mesh.enabled = m_Render;
		}

		// Subclasses overriding Start must call base.Start, or the collider is not switched to a
		// trigger here.
		Collider c = gameObject.GetComponent<Collider>();

		if(c != null) {
				c.isTrigger = true;
		}
	}
	
	protected virtual void OnTriggerEnter(Collider c) {

	}

	protected virtual void OnTriggerStay(Collider c) {

	}
	
	protected virtual void OnTriggerExit(Collider c) {

	}
}
