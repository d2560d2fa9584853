/*
 * Holds a Facebook user profile filled from JSON by the Prime31 deserializer. Each attribute names
 * the JSON key copied into the field beneath it, so a field name may differ from its key, as
 * fullName reads name. ToString puts every field on one line for logging.
 */
using UnityEngine;
using Prime31;

// use this to properly deserialize the JSON to the model. 

public class FacebookUser
{
	[P31DeserializeableField( "id" )]
		public string id; 
	
	[P31DeserializeableField( "name" )]
		public string fullName;


	[P31DeserializeableField( "first_name" )]
		public string firstName;
	
	[P31DeserializeableField( "middle_name" )]
 		public string middleName;

	[P31DeserializeableField( "last_name" )]
 		public string lastName;

	[P31DeserializeableField( "gender" )]
 		public string gender;

	[P31DeserializeableField( "locale" )]
		public string locale;

	[P31DeserializeableField( "link" )]
		public string link;

	[P31DeserializeableField( "username" )]
		public string userName;

	[P31DeserializeableField( "third_party_id" )]
		public string thirdPartyId;


 	[P31DeserializeableField( "cover" )]
		public string cover;


 	[P31DeserializeableField( "picture" )]
		public string picture;

	/// <summary>
	/// Only verified names a target type, bool; the other fields are read as strings.
	/// </summary>
	[P31DeserializeableField( "verified", typeof(bool) )]
		public bool verified;

	public override string ToString()
	{
		return string.Format("[FacebookUser]id={0}, fullName={1}, firstName={2}, middleName={3}, lastName={4}, gender={5}, locale={6}, link={7}, userName={8}, thirdPartyId={9}, cover={10}, picture={11}, verified={12}", id, fullName, firstName, middleName, lastName, gender, locale, link, userName, thirdPartyId, cover, picture, verified );
	}
}
