/*
 * Exposes the last awakened instance and a static readiness flag that Start sets once the config
 * handler's wait coroutine finishes. WaitUntilReady yields one frame at a time until then, so
 * other coroutines can wait on it.
 */
using System.Collections;
using UnityEngine;


//purpose of this script to check for integrity against hackers and pirates

public class Integrity : MonoBehaviour 
{
	void Awake()
	{
		m_Instance = this;
	}
	
	private static Integrity m_Instance = null;
	public static Integrity instance{get{return m_Instance;}}
	
	static bool m_IsReady	= false;
	public	static bool isReady { get { return m_IsReady; } }
	
	IEnumerator Start()
	{
		yield return StartCoroutine(Dravevia.ConfigHandler.WaitUntilReady());
		
		m_IsReady = true;
	}
	
	public bool IsJailBroken()
	{
		return false;
	}
	
	public bool IsCracked()
	{
		return false;
	}

	
	public static IEnumerator WaitUntilReady()
	{
		while (!isReady) {yield return null;}
	}
}
