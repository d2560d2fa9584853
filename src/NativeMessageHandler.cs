/*
 * Singleton whose HandleMessage logs each incoming string and passes it to the static onMessage
 * event, which starts with an empty handler so raising it needs no null check.
 */
using UnityEngine;
using System;

public class NativeMessageHandler : MonoBehaviour
{
	private static NativeMessageHandler m_Instance;
	
	public static NativeMessageHandler instance
	{
		get { return m_Instance; }
	}
	
	void Awake()
	{
		m_Instance = this;
		
	}
	
	// Use this for initialization
	void Start()
	{
		
	}
	
	private void HandleMessage(string message)
	{
		Dev.Log(name + ":HandleMessage " + message);
		onMessage(message);
	}
	
	public static event Action<string> onMessage = (string a) => { };
}
