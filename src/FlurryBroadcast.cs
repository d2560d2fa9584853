using GGNetLib;

// not abstract, since Factory method instantiates
// not a component, because sent dynamically
public class FlurryBroadcast : GenericBroadcast <FlurryBroadcast.FlurryRewardsContent> {

	/// <summary>
	/// Only retrieveRewards and processRewards are acted on by the rewards controller.
	/// </summary>
	public enum FlurryRewardsContent {
		None,
		retrieveRewards,
		processRewards,
		markRewardAsAwarded,
		GenericError
	};


	/// <summary>
	/// Sets m_Content directly rather than passing it to a base constructor.
	/// </summary>
	public FlurryBroadcast(FlurryBroadcast.FlurryRewardsContent content)
	{
		m_Content = content;
	}

}
