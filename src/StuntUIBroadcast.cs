///<summary>
/// Broadcasts between StuntUIManager and StuntUI's
///</summary>
public class StuntUIBroadcast : GenericBroadcast<StuntUIBroadcast.Content>
{
	public StuntUIBroadcast(Content content) : base(content) {}

	/// <summary>
	/// None comes first, so it is the enum's default value of zero.
	/// </summary>
	public enum Content
	{
		None,
		SkipIntro,
		Play,
		PlayAgain,
		NextChallenge,
		Garage,
		MainMenu,
		NewStunt,
		FCMenu,
	}
}
