/*
 * Starts additive asynchronous scene loads, at most one at a time per scene name, and tracks each
 * in a list of LoadInfo records while it runs. LoadScene fills a LoadInfo and hands it to
 * LoadCoroutine, which waits on the AsyncOperation, logs timing, drops the record from the list,
 * queues a SceneLoadedBroadcast and then calls the optional callback. IsSceneLoading and
 * GetLoadInfo search that list, so they only see loads still in flight.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class SceneLoader : MonoBehaviour
{
	public class LoadInfo
	{
		public int m_Id;
		public AsyncOperation m_AsyncOperation;
		public string m_Scene;
		public float m_StartTime;
		public float m_EndTime;
		public int m_StartFrame;
		public int m_EndFrame;
		public OnLoadedCB m_OnLoadedCB;
		public System.Object m_Context;
	}
	
	public delegate void OnLoadedCB(LoadInfo info);
	
	/// <summary>
	/// Static, so ids are unique across all SceneLoader instances; starting at 1 leaves 0 free as
	/// LoadScene's result for a refused load.
	/// </summary>
	private static int m_NextLoadInfoId = 1;
	protected int m_NumActiveLoads;
	List<LoadInfo> m_LoadInfoList = new List<LoadInfo>();
	
	public int numActiveLoads
	{
		get { return m_NumActiveLoads; }
	}
	
	IEnumerator LoadCoroutine(LoadInfo info) 
	{
		// add to list
		m_LoadInfoList.Add(info);
		m_NumActiveLoads = m_LoadInfoList.Count;
		
		info.m_AsyncOperation = Application.LoadLevelAdditiveAsync(info.m_Scene);
		yield return info.m_AsyncOperation;
		info.m_EndTime = Time.time;
		info.m_EndFrame = Time.frameCount;
		
		// report
		float ms = 1000.0f * (info.m_EndTime - info.m_StartTime);
		// Timing uses Time.time, so a start of 2.0 and an end of 2.35 logs 350 ms, with the start
		// and end frame numbers beside it.
		Dev.Log("{0} \"{1}\" ~ Started at {2} ({3}) ~ Completed at {4} ({5}) ~ Duration was {6} ms.",
			"SceneLoader:", info.m_Scene, info.m_StartTime, info.m_StartFrame, 
			info.m_EndTime, info.m_EndFrame, ms.ToString("F0"));
		
		// remove from list
		Dev.Assert(m_LoadInfoList.Contains(info));
		// Removal comes before the broadcast and callback, so inside them IsSceneLoading is
		// already false for this scene and a new load of it can start.
		m_LoadInfoList.Remove(info);
		m_NumActiveLoads = m_LoadInfoList.Count;
		
		// broadcast
		SceneLoadedBroadcast broadcast = new SceneLoadedBroadcast(info);
		BroadcastManager.comp.QueueBroadcast(broadcast);
		
		// invoke OnLoadedCB
		if(info.m_OnLoadedCB != null)
		{
			info.m_OnLoadedCB(info);
		}
	}
	
    protected virtual void Start()
    {
    }
	
	public int LoadScene(string scene)
	{
		return LoadScene(scene, null);
	}
	
	public int LoadScene(string scene, System.Object context)
	{
		return LoadScene(scene, context, null);
	}

	public int LoadScene(string scene, System.Object context, OnLoadedCB callBack)
	{
		// A scene already in flight is not loaded twice; the caller gets 0 instead of an id.
		if(IsSceneLoading(scene) == false)
		{
			LoadInfo info = new LoadInfo();
			info.m_Id = m_NextLoadInfoId++;
			info.m_OnLoadedCB = callBack;
			info.m_Context = context;
			info.m_StartTime = Time.time;
			info.m_StartFrame = Time.frameCount;
			info.m_Scene = scene;
			StartCoroutine(LoadCoroutine(info));
			return info.m_Id;
		}
		
		return 0;
	}
	
	public bool IsSceneLoading(string scene)
	{
		int count = m_LoadInfoList.Count;
		
		for(int i = 0; i < count; ++i)
		{
			LoadInfo info = m_LoadInfoList[i];
			
			if(info.m_Scene == scene)
			{
				return true;
			}
		}
		
		return false;
	}
	
	public LoadInfo GetLoadInfo(string scene)
	{
		int count = m_LoadInfoList.Count;
		
		for(int i = 0; i < count; ++i)
		{
			LoadInfo info = m_LoadInfoList[i];
			
			if(info.m_Scene == scene)
			{
				return info;
			}
		}
		
		return null;
	}
	
}

public class SceneLoadedBroadcast : GenericBroadcast<SceneLoader.LoadInfo>
{
	public SceneLoadedBroadcast(SceneLoader.LoadInfo content) : base(content)
	{
	}
}
