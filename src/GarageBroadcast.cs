/// <summary>
/// Carries one garage request (Play, Back or OpenStoreAtCarPartsPage) to its GenericBroadcast base.
/// </summary>
public class GarageBroadcast : GenericBroadcast<GarageBroadcast.Content>
{
	public GarageBroadcast(Content content)
		: base(content)
	{
	}

	public enum Content
	{
		Play = 0,
		Back,
		OpenStoreAtCarPartsPage
	}
}
