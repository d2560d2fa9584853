/*
 * Tracks car damage from 0 up to MaxAmount and raises onMaxAmountReached once when that cap is
 * reached.
 */
using System;
using UnityEngine;

public class CarDamage : MonoBehaviour
{
	public static readonly float MaxAmount = 100.0f;

	public Action onMaxAmountReached = delegate {};

	private float m_CurrentAmount;
	private bool m_IsAtMax;

	public float currentAmount { get { return m_CurrentAmount; } }
	public bool isAtMax { get { return m_IsAtMax; } }

	private void Start()
	{

	}

	public void ResetAmount()
	{
		m_CurrentAmount = 0.0f;
		m_IsAtMax = false;
	}

	public void IncreaseAmount(float increment)
	{
		// Besides asserting, the method also returns early, so increases at the cap or
		// non-positive increases have no effect.
		Dev.Assert(!m_IsAtMax, "CarDamage.IncreaseAmount: Amount already at maximum");
		Dev.Assert(increment > 0.0f, "CarDamage.IncreaseAmount: Increment value {0} not greater than zero", increment);

		if (m_IsAtMax)
			return;

		if (increment <= 0.0f)
			return;

		m_CurrentAmount += increment;

		// Overshoot is clamped: 90 plus 25 gives 100, and the callback fires once. Further
		// increases are ignored until ResetAmount.
		if (m_CurrentAmount >= MaxAmount)
		{
			m_CurrentAmount = MaxAmount;
			m_IsAtMax = true;
			
			onMaxAmountReached();
		}
	}

	public void IncreaseToMaxAmount()
	{
		IncreaseAmount(MaxAmount);
	}

}
