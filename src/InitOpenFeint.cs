/*
 * On Amazon builds it initialises the GameCircle wrapper with false on Awake; otherwise it does
 * nothing.
 */
using UnityEngine;

public class InitOpenFeint : MonoBehaviour {
	// Use this for initialization
	void Awake () {
		if(AndroidUtils.isAmazonBuild)
		{
			GameCircleWrapper.init(false);
		}
		else
		{

		}
	}

	void Start () {
	}


	void OnDestroy () {
		if(AndroidUtils.isAmazonBuild)
		{
		}
		else
		{
		}
	}
}
