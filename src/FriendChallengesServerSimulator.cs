/*
 * Answers friend-challenge requests locally with canned data after a delay. Start seeds two
 * challenges and two friends. Each request serializes the matching list to JSON at call time,
 * wrapped as {"data":[...]}. A coroutine then hands that JSON to the callback 2 seconds later, so
 * the component must be active when the request is made.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using Prime31;


public class FriendChallengesServerSimulator : MonoBehaviour
{
	static private FriendChallengesServerSimulator			m_Instance;
	
	static public FriendChallengesServerSimulator instance
	{
		get
		{
			return m_Instance;
		}
	}
	
	List<FCChallengeData> m_Challenges = new List<FCChallengeData>();
	List<FCFriendData> m_Friends = new List<FCFriendData>();
	
	void Awake()
	{
		m_Instance = this;
	}
	
	void Start()
	{
		// The state field is not set, so it stays 0 in both entries.
		m_Challenges.Add(new FCChallengeData(){friend_id = "4", wins = 2, losses = 3});
		m_Challenges.Add(new FCChallengeData(){friend_id = "1000000001", wins = 10, losses = 9});

		m_Friends.Add(new FCFriendData(){friend_id = "100000000000001"});
		m_Friends.Add(new FCFriendData(){friend_id = "1000000002"});
	}
	
	/// <summary>
	/// Each item becomes a Hashtable via Prime31's toHashtable, and all of them sit in one
	/// ArrayList under "data". This is the shape that CreateList in the connection class reads
	/// back.
	/// </summary>
	Hashtable CreateHashTable<T>(List<T> list)
	{
		Hashtable fcHashtable = new Hashtable();
		
		ArrayList items = new ArrayList();

		foreach (T item in list)
		{
			object one = (object)item;
		
			Hashtable hashTable2 = one.toHashtable();
			
			items.Add(hashTable2);
		}

		fcHashtable.Add("data", items);

		return fcHashtable;
	}
	
	string CreateJson<T>(List<T> list)
	{
		Hashtable hashTable = CreateHashTable(list);
		
		string s = MiniJSON.jsonEncode(hashTable);
		
		return s;
	}
	
	IEnumerator ResultCoroutine(string json, Action<string> onCompleted)
    {
    	// The callback runs on the main thread after this wait, not during the request call.
    	yield return new WaitForSeconds(2.0f);
    	onCompleted(json);
	}
	
	public void SendPlayerInfo(string playerId, string[] friendIds, Action<string> onCompleted)
	{
		// friendIds must be non-null, since its Length is read here.
		Dev.Log("FriendChallengesServerSimulator.SendPlayerInfo {0} {1}", playerId, friendIds.Length);
		
		string strOut = "{\"error\":\"\"}";
		
		StartCoroutine(ResultCoroutine(strOut, onCompleted));
	}

	public void RequestChallenges(string playerId, Action<string> onCompleted)
	{
		Dev.Log("FriendChallengesServerSimulator.RequestChallenges {0}", playerId);
		
		string strOut = CreateJson(m_Challenges);

		StartCoroutine(ResultCoroutine(strOut, onCompleted));
	}
	
	public void RequestFriends(string playerId, Action<string> onCompleted)
	{
		Dev.Log("FriendChallengesServerSimulator.RequestFriends {0}", playerId);
		
		string strOut = CreateJson(m_Friends);

		StartCoroutine(ResultCoroutine(strOut, onCompleted));
	}

	/// <summary>
	/// Like DeleteChallenge and UpdateChallenge below, this only logs its arguments and changes no
	/// stored list.
	/// </summary>
	public void CreateChallenge(string playerId, string friendId=null)
	{
		Dev.Log("FriendChallengesServerSimulator.CreateChallenge {0} {1}", playerId, friendId);
	}
	
	public void DeleteChallenge(string playerId, string friendId)
	{
		Dev.Log("FriendChallengesServerSimulator.DeleteChallenge {0} {1}", playerId, friendId);
	}
	
	public void UpdateChallenge(string playerId, FCChallengeData challenge)
	{
		Dev.Log("FriendChallengesServerSimulator.UpdateChallenge {0} {1}", playerId, challenge);
	}
}
