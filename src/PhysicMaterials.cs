/*
 * Maps each Id to a PhysicMaterial and back, building both dictionaries in Start from the
 * inspector-filled m_MappingList. Start also publishes the instance through comp, which stays null
 * until then. Entries with Id.None are skipped, and every other entry needs a material and must be
 * unique in both directions. Lookups return null or Id.None when nothing matches, instead of
 * throwing.
 */
using UnityEngine;
using System.Collections.Generic;

public class PhysicMaterials : MonoBehaviour
{		
	public enum Id
	{
		None,
		DefaultDrivingSurface,
		IceDrivingSurface,		
		CarBodyCollider,
		Balloon,
		PreciousCargo,
	}
	
	[System.Serializable]
	public class Mapping
	{
		public Id m_Id;
		public PhysicMaterial m_PhysicMaterial;
	}
	
	static private PhysicMaterials m_Component = null;
	
	protected Dictionary<Id, PhysicMaterial> m_IdToPhysicMaterial = new Dictionary<Id, PhysicMaterial>();
	/// <summary>
	/// Keyed by GetInstanceID, so material objects are matched by identity.
	/// </summary>
	protected Dictionary<int, Id> m_PhysicMaterialToId = new Dictionary<int, Id>();

	public List<Mapping> m_MappingList = new List<Mapping>();

	static public PhysicMaterials comp
	{
		get
		{
			return m_Component;
		}
	}
	
	protected virtual void Start()
	{
		m_Component = this;
		
		for (int index = 0; index < m_MappingList.Count; ++index)
		{
			Mapping mapping = m_MappingList[index];
			Id id = mapping.m_Id;
			PhysicMaterial physicMaterial = mapping.m_PhysicMaterial;
			if (id != Id.None)
			{
				Dev.Assert( physicMaterial != null );

				int instanceId = physicMaterial.GetInstanceID();
				
				// Duplicates are asserted first; Add would still throw ArgumentException on a
				// repeated key.
				Dev.Assert( !m_IdToPhysicMaterial.ContainsKey( id ) );
				Dev.Assert( !m_PhysicMaterialToId.ContainsKey( instanceId ) );
				
				m_IdToPhysicMaterial.Add( id, physicMaterial );
				m_PhysicMaterialToId.Add( instanceId, id );
			}
		}
	}
	
	public PhysicMaterial GetPhysicMaterialFromId( Id id )
	{
		PhysicMaterial physicMaterial = null;
		
		try
		{
			physicMaterial = m_IdToPhysicMaterial[id];
		}
		catch (System.Collections.Generic.KeyNotFoundException)
		{				
			physicMaterial = null;
		}
		
		return physicMaterial;
	}
	
	public Id GetIdFromPhysicMaterial( PhysicMaterial physicsMaterial )
	{
		int instanceId = physicsMaterial.GetInstanceID();

		Id id = Id.None;

		try
		{
			id = m_PhysicMaterialToId[instanceId];
		}
		catch (System.Collections.Generic.KeyNotFoundException)
		{				
			id = Id.None;
		}
		
		return id;
	}
}
