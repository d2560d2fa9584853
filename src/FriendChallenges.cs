/*
 * Awake stores the instance last awoken for static access.
 */
using UnityEngine;
using Prime31;


public class FriendChallenges : MonoBehaviour
{
	static private FriendChallenges			m_Instance;
	static public FriendChallenges instance
	{
		get
		{
			return m_Instance;
		}
	}
	
	void Awake()
	{
		m_Instance = this;
	}
}
