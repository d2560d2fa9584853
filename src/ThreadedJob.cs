using System.Threading;

/// <summary>
/// Work done on a background thread. Start runs ThreadFunction on its own thread; the main
/// thread polls Update, which calls OnFinished and returns true, once, when the work is done.
/// </summary>
public abstract class ThreadedJob
{
	readonly object m_Handle = new object();
	bool m_IsDone;
	bool m_Aborted;
	bool m_Reported;
	Thread m_Thread;

	public bool IsDone
	{
		get
		{
			lock (m_Handle)
			{
				return m_IsDone;
			}
		}
		set
		{
			lock (m_Handle)
			{
				m_IsDone = value;
			}
		}
	}

	public virtual void Start()
	{
		m_Thread = new Thread(Run);
		m_Thread.IsBackground = true;
		m_Thread.Start();
	}

	/// <summary>
	/// The thread runs on, but its result is dropped: Update never reports it.
	/// </summary>
	public virtual void Abort()
	{
		lock (m_Handle)
		{
			m_Aborted = true;
		}
	}

	protected virtual void ThreadFunction()
	{
	}

	protected virtual void OnFinished()
	{
	}

	public virtual bool Update()
	{
		lock (m_Handle)
		{
			if (m_Aborted || !m_IsDone || m_Reported)
			{
				return false;
			}
			m_Reported = true;
		}
		OnFinished();
		return true;
	}

	void Run()
	{
		try
		{
			ThreadFunction();
		}
		catch (System.Exception e)
		{
			// A reply that could not be read (none, when the server is unreachable) must not take
			// the process down; the job still finishes.
			UnityEngine.Debug.Log("ThreadedJob: " + e.Message);
		}
		IsDone = true;
	}
}
