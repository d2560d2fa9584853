/// <summary>
/// Registers one listener with the manager for a set of broadcast names. Attach and Detach may be
/// called any number of times; a null listener never receives anything.
/// </summary>
public class BroadcastListenerHelper
{
	BroadcastManager m_Manager;
	IBroadcastListener m_Listener;
	string[] m_Broadcasts;
	bool m_Attached;

	public string[] broadcasts
	{
		get { return m_Broadcasts; }
	}

	public BroadcastListenerHelper(BroadcastManager manager, IBroadcastListener listener, params string[] broadcasts)
	{
		m_Manager = manager;
		m_Listener = listener;
		m_Broadcasts = broadcasts ?? new string[0];
	}

	public void Attach()
	{
		if (m_Attached || m_Listener == null || m_Manager == null)
		{
			return;
		}
		foreach (string name in m_Broadcasts)
		{
			m_Manager.AddListener(name, m_Listener);
		}
		m_Attached = true;
	}

	public void Detach()
	{
		if (!m_Attached)
		{
			return;
		}
		if (m_Manager != null)
		{
			foreach (string name in m_Broadcasts)
			{
				m_Manager.RemoveListener(name, m_Listener);
			}
		}
		m_Attached = false;
	}
}
