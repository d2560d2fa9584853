/*
 * Broadcast whose Content pairs a use phase with a special type; SpecialType queues one when a
 * special begins, continues and ends.
 */
using UnityEngine;

public class SpecialTypeBroadcast : GenericBroadcast<SpecialTypeBroadcast.Content>
{
	public enum Id
	{
		BeginUse,
		ContinueUse,
		EndUse,
	}
	
	public struct Content
	{
		public SpecialTypeBroadcast.Id m_Id;
		public CarPartData.specialType m_SpecialType;
		
		public Content(SpecialTypeBroadcast.Id id, CarPartData.specialType specialType)
		{
			m_Id = id;
			m_SpecialType = specialType;
		}
	}

	public SpecialTypeBroadcast(SpecialTypeBroadcast.Content content)
	: base(content)
	{
	}
}
