/// <summary>
/// A stunt mechanism reports the end of its challenge; ChallengeManager listens.
/// </summary>
public class StuntMechanismBroadcast : GenericBroadcast<StuntMechanismBroadcast.Content>
{
	public enum Content
	{
		Failed,
		Finished,
		Completed,
	}

	public StuntMechanismBroadcast(Content content)
		: base(content)
	{
	}
}
