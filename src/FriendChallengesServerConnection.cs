/*
 * Turns the simulator's callback strings into typed lists for callers. Each request forwards to
 * FriendChallengesServerSimulator.instance, which answers about 2 seconds later with JSON. The
 * JSON is parsed to a Hashtable, and CreateList maps it to objects before the caller's handler
 * runs. Every handler receives null as its string argument.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using Prime31;

public class FriendChallengesServerConnection : MonoBehaviour
{
	static private FriendChallengesServerConnection			m_Instance;
	static public FriendChallengesServerConnection instance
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
	
	void Start()
	{
	}
	
	/// <summary>
	/// Scans every top-level value, and only ArrayList values count; inside them, each Hashtable
	/// element becomes one T. For example, {"data":[{...},{...}]} gives two items, and {"error":""}
	/// gives an empty list. Items from several arrays are joined in the Hashtable's enumeration
	/// order.
	/// </summary>
	List<T> CreateList<T>(Hashtable hashTable)
	{
		List<T> objects = new List<T>();
		
		foreach(DictionaryEntry entry in hashTable)
		{
			if(entry.Value is ArrayList)
			{
				ArrayList entries = entry.Value as ArrayList;
				
				foreach(object obj in entries)
				{
					Dev.Log(obj.ToString());
					
					
					if(obj is Hashtable)
					{
						Hashtable item = obj as Hashtable;
						
						T data = (item as IDictionary).toClass<T>();
						objects.Add(data);
					}
				}
			}
		}
		
		return objects;
	}
	
	/// <summary>
	/// The simulator replies {"error":""} here, so the list passed on is empty.
	/// </summary>
	public void SendPlayerInfo(string playerId, string[] friendIds, Action<string, List<FCChallengeData>> completionHandler)
	{
		FriendChallengesServerSimulator.instance.SendPlayerInfo(playerId, friendIds, (result)=> {
			
			string results = result;
			
			Dev.Log("{0}", results);
			
			Hashtable decode = (results.hashtableFromJson());
			List<FCChallengeData> list = CreateList<FCChallengeData>(decode);
			
			completionHandler(null, list);
		});
	}
	
	public void RequestChallenges(string playerId, Action<string, List<FCChallengeData>> completionHandler)
	{
		FriendChallengesServerSimulator.instance.RequestChallenges(playerId, (result)=> {
			
			string results = result;
			
			Dev.Log("{0}", results);
			
			Hashtable decode = (results.hashtableFromJson());
			List<FCChallengeData> list = CreateList<FCChallengeData>(decode);
			
			completionHandler(null, list);
		});
	}
	
	public void RequestFriends(string playerId, Action<string, List<FCFriendData>> completionHandler)
	{
		FriendChallengesServerSimulator.instance.RequestFriends(playerId, (result)=> {
			
			string results = result;
			
			Dev.Log("{0}", results);
			
			Hashtable decode = (results.hashtableFromJson());
			List<FCFriendData> list = CreateList<FCFriendData>(decode);

			completionHandler(null, list);
		});

	}	
	
	public void CreateChallenge(string playerId, string friendId)
	{
		FriendChallengesServerSimulator.instance.CreateChallenge(playerId, friendId);
	}
	public void DeleteChallenge(string playerId, string friendId)
	{

		
	}
	public void UpdateChallenge(string playerId, string friendId, FCChallengeData challenge)
	{
		
	}

}
