using UnityEngine;
using System.Collections;

/// <summary>
/// A coroutine that can be paused between its yields and resumed where it stopped. Create does
/// not start it; RunOrResume does.
/// </summary>
public class Job
{
	IEnumerator m_Routine;
	bool m_Running;
	bool m_Finished;
	int m_Run;

	public bool running
	{
		get { return m_Running; }
	}

	public bool finished
	{
		get { return m_Finished; }
	}

	Job(IEnumerator routine)
	{
		m_Routine = routine;
	}

	public static Job Create(IEnumerator routine)
	{
		return new Job(routine);
	}

	public void RunOrResume()
	{
		if (m_Running || m_Finished)
		{
			return;
		}
		m_Running = true;
		m_Run++;
		JobRunner.comp.StartCoroutine(Step(m_Run));
	}

	public void Pause()
	{
		m_Running = false;
	}

	IEnumerator Step(int run)
	{
		// The routine moves on the runner's frames, from the frame after the call: its owner has
		// started by then. A pause ends this loop; a later resume starts a new one, which carries
		// on the same routine from its last yield.
		yield return null;
		while (m_Running && run == m_Run)
		{
			if (!m_Routine.MoveNext())
			{
				m_Running = false;
				m_Finished = true;
				yield break;
			}
			yield return m_Routine.Current;
		}
	}
}

/// <summary>
/// The hidden object that runs the coroutines of Jobs.
/// </summary>
public class JobRunner : MonoBehaviour
{
	static JobRunner m_Component;

	public static JobRunner comp
	{
		get
		{
			if (m_Component == null)
			{
				m_Component = new GameObject("JobRunner").AddComponent<JobRunner>();
			}
			return m_Component;
		}
	}
}
