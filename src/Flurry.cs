using UnityEngine;

public class Flurry : MonoBehaviour
{
	static private Flurry			m_Instance;
	
	static public Flurry instance
	{
		get
		{
			return m_Instance;
		}
	}

	public static bool m_FlurryAdsFlag = false;
	public static bool m_FlurryRewardFlag;
	public static bool m_showFlurryRewardFlag;
	
	void Awake()
	{
		m_Instance = this;
	}
	
	void Start() 
	{
		m_FlurryRewardFlag = false;
	}
	
	void Update() 
	{
		
		// Recomputed every frame. The reward offer shows only while the player has fewer than 3
		// permits, ads are on and a reward ad has arrived.
		m_showFlurryRewardFlag = false;
		if (PlayerProgress.GetRacePermits() < 3 && m_FlurryAdsFlag && m_FlurryRewardFlag) {
			m_showFlurryRewardFlag = true;
		}


	}

	public static void Init() {

		if (Dravevia.ConfigHandler.GetInt ("FlurryAds") == 1) {
			Flurry.m_FlurryAdsFlag = true;	
		} else {
			Flurry.m_FlurryAdsFlag = false;	
		}

		// Pro builds turn off both ads and the reward offer, whatever the config value says.
		if (Game.isPro) {
			m_FlurryAdsFlag = false;
			m_FlurryRewardFlag = false;
		}

		// The same applies to players holding 1000000 permits or more.
		if (PlayerProgress.GetRacePermits() >= 1000000) {
			m_FlurryAdsFlag = false;
			m_FlurryRewardFlag = false;
		}

		Debug.Log ("Init Flurry " + m_FlurryAdsFlag);
		string apiKey = "YOUR_FLURRY_API_KEY";
		Debug.Log("Starting Flurry session");
		FlurryAndroid.onStartSession (apiKey, true, false);
		// The session starts even with ads off. Only the banner fetch and reward retrieval are
		// skipped.
		if (!m_FlurryAdsFlag) {
			m_FlurryRewardFlag = false;
			return;
		}

		getAdForSpace ("results_banner");
		// Rewards earned by watching reward ads wait on the ad-reward server: collect them as the session starts.
		BroadcastManager.comp.QueueBroadcast(new FlurryBroadcast(FlurryBroadcast.FlurryRewardsContent.retrieveRewards));
	}
	
	void OnDestroy()
	{
		if (!m_FlurryAdsFlag) {
			return;
		}
		Debug.Log("Ending Flurry session");
		FlurryAndroid.onEndSession();
	}
	
	//METHODS TO USE FLURRY ADS
	//checking if ad is available to display
	//call this in start of scene, with small delay
	public static void getAdForSpace(string adSpace)
	{
		if (!m_FlurryAdsFlag) {
			return;
		}

		Debug.Log("Flurry getAdForSpace");
		FlurryAndroid.fetchAdsForSpace (adSpace, FlurryAdPlacement.AppSpot);
	}

	//check if add available for diplay
	public static void checkAdAvailableForSpace(string adSpace)
	{
		if (!m_FlurryAdsFlag) {
			return;
		}

		Debug.Log("Flurry checkAdAvailableForSpace");
		FlurryAndroid.checkIfAdIsAvailable(adSpace, FlurryAdPlacement.AppSpot, 1000);
	}

	//show add in space
	public static void showAdd(string adSpace, FlurryAdPlacement adSize)
	{
		if (!m_FlurryAdsFlag) {
			return;
		}

		Debug.Log("Flurry showAdd");
		// Only the results banner shows the advert caption, but removeAdd hides the caption for
		// any space.
		if (adSpace.Equals ("results_banner")) {
			InStuntUI.showAdvertText();
		}

		FlurryAndroid.displayAd(adSpace, adSize, 1000);
	}
	
	//remove add in space
	public static void removeAdd(string adSpace)
	{
		if (!m_FlurryAdsFlag) {
			return;
		}
		//this hides the view
		Debug.Log("Flurry removeAdd");
		InStuntUI.hideAdvertText();
		FlurryAndroid.removeAd(adSpace);

		
	}
}
