// This component is applied to a model to which we want to apply an optimisation.
// We clone the first time we look for the part.
// The part is a child of the CloneablePartManager
using UnityEngine;

/// <summary>
/// The prototype held in the cache is not used directly. Start hands it to the manager, which
/// deactivates it and reparents it under itself.
/// </summary>
public class CloneablePart : MonoBehaviour
{
	public string m_Id;

	// These let us time out the cached parts
	protected float m_TimeRegistered;
	protected float m_TimeLastAccessed;

	public string id { get { return m_Id; } }
	public float timeRegistered { get { return m_TimeRegistered; } set { m_TimeRegistered = value; } }
	public float timeLastAccessed { get { return m_TimeLastAccessed; } set { m_TimeLastAccessed = value; } }

	//-------------------------------------------------------------------
	protected virtual void Start()
	{
		// Ask the Part Manager to take ownership
		CloneablePartManager.comp.RegisterPart(this);
	}
}
