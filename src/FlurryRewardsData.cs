/*
 * Holds the rewards waiting to be claimed; each processRewards call posts the award for the head
 * entry and removes it straight away without waiting for the reply, and does nothing when the
 * queue is empty.
 */
using System;
using System.Security.Cryptography;
using System.Collections;

using UnityEngine;

public class FlurryRewardsData : MonoBehaviour
{


	public static ArrayList rewardsToBeProcessed = new ArrayList();
	
	public static void processRewards(){

		if (rewardsToBeProcessed.Count > 0) {

			Hashtable headReward = rewardsToBeProcessed [0] as Hashtable;

			string udid = FlurryGetDeviceID.comp.getID ();
			FlurryRewardsDBAccess.comp.PostAwardReward (udid, headReward ["fguid"].ToString (), Convert.ToInt32 (headReward ["reward_quantity"]));

			rewardsToBeProcessed.RemoveAt (0);
		}

	}
}
