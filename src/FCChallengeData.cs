/*
 * Plain data classes whose fields the Prime31 deserializer fills by the JSON key named in each
 * attribute; ToString gives a one-line log form.
 */
using Prime31;

public class FCChallengeData
{
	[P31DeserializeableField("friend_id")] public string friend_id;
	[P31DeserializeableField("wins")] public int wins;
    [P31DeserializeableField("losses")] public int losses;
    [P31DeserializeableField("state")] public int state;
	
	public override string ToString()
	{
		return string.Format("[FCChallengeData] friend_id={0}, wins={1}, losses={2} state={3}", friend_id, wins, losses, state);
	}
}

public class FCFriendData
{
	[P31DeserializeableField("friend_id")] public string friend_id;


	public override string ToString()
	{
		return string.Format("[FCFriendData] friend_id={0}", friend_id);
	}
}
