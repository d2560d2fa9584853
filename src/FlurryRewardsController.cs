/*
 * Listens for FlurryBroadcast messages, routing retrieveRewards to a rewards fetch and
 * processRewards to reward processing; every other content value is ignored.
 */
using UnityEngine;

public class FlurryRewardsController :CustomMonoBehaviour, IBroadcastListener {

	void Start() {
		broadcasts = new string[]{ "FlurryBroadcast" };
		listenToBroadcasts = true;
	}
	
	bool IBroadcastListener.Listen( IBroadcast broadcast ){
		switch( (int)broadcast.content ){
			case (int)FlurryBroadcast.FlurryRewardsContent.retrieveRewards:
				Debug.Log ( "flurry controller retrieveRewards ");
				FlurryRewardsDBAccess.comp.PostGetRewards();
				break;
			case (int)FlurryBroadcast.FlurryRewardsContent.processRewards:
				Debug.Log ( "flurry controller processRewards ");
			    FlurryRewardsData.processRewards();
				break;
			default:
				break;
		}
		// Returns false for every broadcast, handled or not.
		return false;
	}
	

	void Update() {

	}
}
