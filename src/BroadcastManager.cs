using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Scene singleton that hands queued broadcasts to the listeners registered for their names. A
/// broadcast is delivered in the manager's next Update, never inside QueueBroadcast.
/// </summary>
public class BroadcastManager : MonoBehaviour
{
	static BroadcastManager m_Component;

	Queue<IBroadcast> m_Queue = new Queue<IBroadcast>();
	Dictionary<string, List<IBroadcastListener>> m_Listeners = new Dictionary<string, List<IBroadcastListener>>();

	public static BroadcastManager comp
	{
		get { return m_Component; }
	}

	//-------------------------------------------------------------------
	void Awake()
	{
		// Set in Awake so that every listener's Start finds the manager.
		m_Component = this;
	}

	//-------------------------------------------------------------------
	void OnDestroy()
	{
		if (m_Component == this)
		{
			m_Component = null;
		}
	}

	//-------------------------------------------------------------------
	public void QueueBroadcast(IBroadcast broadcast)
	{
		m_Queue.Enqueue(broadcast);
	}

	//-------------------------------------------------------------------
	public void AddListener(string name, IBroadcastListener listener)
	{
		List<IBroadcastListener> list;
		if (!m_Listeners.TryGetValue(name, out list))
		{
			list = new List<IBroadcastListener>();
			m_Listeners[name] = list;
		}
		if (!list.Contains(listener))
		{
			list.Add(listener);
		}
	}

	//-------------------------------------------------------------------
	public void RemoveListener(string name, IBroadcastListener listener)
	{
		List<IBroadcastListener> list;
		if (m_Listeners.TryGetValue(name, out list))
		{
			list.Remove(listener);
		}
	}

	//-------------------------------------------------------------------
	void Update()
	{
		// Broadcasts queued while these are handled wait for the next Update.
		int count = m_Queue.Count;
		for (int i = 0; i < count; i++)
		{
			IBroadcast broadcast = m_Queue.Dequeue();
			List<IBroadcastListener> list;
			if (!m_Listeners.TryGetValue(broadcast.name, out list))
			{
				continue;
			}
			// A listener may attach or detach while it handles the broadcast.
			foreach (IBroadcastListener listener in list.ToArray())
			{
				if (list.Contains(listener))
				{
					listener.Listen(broadcast);
				}
			}
		}
	}
}
