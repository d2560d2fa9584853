using UnityEngine;

/// <summary>
/// A stunt mechanism with start and end triggers.
/// </summary>
public abstract class StuntMechanismWithTriggers : StuntMechanism
{
	public SimpleTrigger[] m_StartTriggers = new SimpleTrigger[0];
	public SimpleTrigger[] m_EndTriggers = new SimpleTrigger[0];

	/// <summary>
	/// Arms the triggers; anything they held before is dropped.
	/// </summary>
	protected void EnableTriggers(SimpleTrigger[] triggers)
	{
		foreach (SimpleTrigger t in triggers)
		{
			t.disabled = false;
		}
	}

	protected void DisableTriggers(SimpleTrigger[] triggers)
	{
		foreach (SimpleTrigger t in triggers)
		{
			t.disabled = true;
		}
	}

	/// <summary>
	/// The first armed trigger that something entered, or null.
	/// </summary>
	protected SimpleTrigger IsTriggerHit(SimpleTrigger[] triggers)
	{
		foreach (SimpleTrigger t in triggers)
		{
			if (t.enabled && t.triggerEnterCollider != null)
			{
				return t;
			}
		}
		return null;
	}
}
