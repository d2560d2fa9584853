using UnityEngine;
using Prime31;

// use this to properly deserialize the JSON to the model. 

public class FacebookFriend
{
	/// <summary>
	/// Maps the JSON key onto the field for Prime31 deserialization.
	/// </summary>
	[P31DeserializeableField( "id" )]
	public string id; 

	[P31DeserializeableField( "name" )]
	public string name;
	
	public override string ToString()
	{
		return string.Format("[FacebookFriend] id={0}, name={1}", id, name );
	}
}
