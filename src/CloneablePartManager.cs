using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Owns the cached prototype parts, keyed by unique id. GetPart returns the cached original rather
/// than a copy, so callers clone it.
/// </summary>
public class CloneablePartManager : CustomMonoBehaviour
{
	private static CloneablePartManager m_Component;
	protected List<CloneablePart> m_Parts = new List<CloneablePart>();

	// Singletons
	private static GameObject m_GameObject = null;
	public static GameObject go { get { return m_GameObject; } }
	public static CloneablePartManager comp { get { return m_Component; } }

	//-------------------------------------------------------------------
	protected override void Awake()
	{
		// Create a singleton game object to own any cloneable part components
		// they will reparent the models
		m_GameObject = gameObject;
		m_Component = this;
		base.Awake();
	}
	
	//-------------------------------------------------------------------
	protected virtual void Update()
	{
	}

	//-------------------------------------------------------------------
	protected virtual void OnDestroy()
	{
	}

	//-------------------------------------------------------------------
	public virtual void RegisterPart(CloneablePart part)
	{
		// Is this a duplicated ID?
		CloneablePart existingPart = m_Parts.Find(delegate(CloneablePart other) { return other.id == part.id; });
		// In builds where the assert does not stop execution, the duplicate's whole game object is
		// destroyed and the first one registered is kept.
		Dev.Assert(null == existingPart, "Duplicated Cloneable Part ID: " + part.id);
		
		// Take ownership of the part
		if (null == existingPart)
		{
			// Make this part a daughter to us
			m_Parts.Add(part);
			// Deactivating the part hides the prototype, and the cache parents it so scene changes
			// of its old parent do not affect it.
			part.gameObject.SetActiveRecursively(false);
			part.gameObject.transform.parent = transform;
			part.timeRegistered = Time.time;
		}
		else
		{
			Destroy(part.gameObject);
		}
	}

	//-------------------------------------------------------------------
	// Get a clone of a part with this ID
	public virtual CloneablePart GetPart(string id)
	{
		CloneablePart part = m_Parts.Find(delegate(CloneablePart p) { return p.id == id; });
		if (part != null)
		{
			part.timeLastAccessed = Time.time;
		}

		return part;
	}

	//-------------------------------------------------------------------
	// Empty out the cache
	public void Purge()
	{
		// Entries whose objects were destroyed elsewhere still get Destroy calls here. After this,
		// GetPart returns null until new parts register.
		foreach (CloneablePart part in m_Parts)
		{
			Destroy(part.gameObject);
		}
		m_Parts.Clear();
	}
}
