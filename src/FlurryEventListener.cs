using UnityEngine;

/// <summary>
/// Hears the Flurry plugin's answers: an ad received for the reward space makes the free-permits
/// reward ad offered (Flurry.Update shows it while permits are low).
/// </summary>
public class FlurryEventListener : MonoBehaviour
{
	/// <summary>
	/// The listener is subscribed only while enabled, so a disabled listener never sets the reward
	/// flag.
	/// </summary>
	void OnEnable()
	{
		FlurryAndroid.adReceivedForSpace += AdReceivedForSpace;
	}

	void OnDisable()
	{
		FlurryAndroid.adReceivedForSpace -= AdReceivedForSpace;
	}

	void AdReceivedForSpace(string adSpace)
	{
		Debug.Log("Flurry ad received for " + adSpace);
		if (adSpace == "reward_2_free_permits")
		{
			Flurry.m_FlurryRewardFlag = true;
		}
	}
}
