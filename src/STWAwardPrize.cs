using UnityEngine;
using System.Collections;

/// <summary>
/// Applies the prize for the segment the wheel stopped on, shows popups, and completes token
/// prizes.
/// </summary>
public class STWAwardPrize : MonoBehaviour
{
	public System.Action<STW.PrizeType, int> onWheelPrizeAwarded;

	public System.Action<STWData.TokenPrize> onTokenPrizeAwarded;

	private STWData m_STWData;
	private STWWheel m_STWWheel;
	private STWSpin	m_STWSpin;
	private STWPrizePanel m_STWPrizePanel;
	private STWAwardPrizePopup m_Popup;

	private STWData.Segment m_Segment;	// The current segment we hit as set by STWWheel.

	void Awake()
	{
		m_STWData = GetComponent<STWData>();
		m_STWWheel = GetComponent<STWWheel>();
		m_STWSpin = GetComponent<STWSpin>();
		m_STWPrizePanel = GetComponent<STWPrizePanel>();
		m_Popup = GetComponentInChildren<STWAwardPrizePopup>();

		m_STWWheel.onSpinFinished += OnWheelSpinFinished;
	
		m_Popup.onOk += delegate() { m_Popup.Close(); };
	}

	void OnWheelSpinFinished(int index)
	{
		m_Segment = m_STWData.segments[index];
		Dev.Log("{0}", m_Segment);
		StartCoroutine("AwardWheelPrize");
	}

	void AwardNonToken(STW.PrizeType prizeType, int quantity)
	{
		Dev.Log("STWAwardPrize.AwardNonToken {0} x{1}", prizeType, quantity);
		Dev.Assert(prizeType != STW.PrizeType.unknown);
		Dev.Assert(prizeType != STW.PrizeType.token);

		if (prizeType == STW.PrizeType.nuts)
		{	PlayerProgress.IncreaseStigCoins(quantity);
		}
		else if (prizeType == STW.PrizeType.dollars)
		{	PlayerProgress.IncreaseStigDollars(quantity);
		}
		else if (prizeType == STW.PrizeType.permits)
		{	PlayerProgress.IncreaseRacePermits(quantity);
		}
		else if (prizeType == STW.PrizeType.spins)
		{	m_STWSpin.numSpins = m_STWSpin.numSpins + quantity;
		}
		else if (prizeType == STW.PrizeType.hire_the_stig)
		{
			int stigCount = PlayerProgress.GetHireTheStigCount();
			PlayerProgress.SetHireTheStigCount(stigCount+1);
		}
	}

	/// <summary>
	/// Expects one token per award and a count of 0..2 beforehand, so a prize needing more than 3
	/// tokens trips the assert.
	/// </summary>
	int AwardToken(int quantity)
	{
		Dev.Log("STWAwardPrize.AwardToken x{0}", quantity);
		Dev.Assert(quantity == 1); 	// This function only works on quantity of 1.
		
		int currentNumTokens = PlayerProgress.GetSpinTheWheelNumberOfTokens();
		Dev.Assert(currentNumTokens >= 0 && currentNumTokens <= 2);
		currentNumTokens++;
		
		PlayerProgress.SetSpinTheWheelNumberOfTokens(currentNumTokens);

		return currentNumTokens;
	}

	// Wait until we stop, read the data in the node that we finish on and finish with the appropriate action.
	IEnumerator AwardWheelPrize()
	{
		STW.PrizeType prizeType   = m_Segment.prizeType;
		int  		  quantity    = m_Segment.quantity;
		
		// Cleared so a stale segment cannot be awarded twice.
		m_Segment = null;

		Dev.Assert(prizeType != STW.PrizeType.unknown);

		// Get the token prize so we know what the current one we are on.
		STWData.TokenPrize tokenPrize = m_STWPrizePanel.tokenPrize;

		// Wondering if we have won the mystery prize, which will complete the task.
		bool haveWonTokenPrize = false;

		//Show the popup:
		yield return new WaitForSeconds(0.5f);

		// Wait for any active popup boxes.
		yield return StartCoroutine(PopupBox.WaitUntilNoActivePopupBox());

		if (prizeType == STW.PrizeType.token)
		{	// Token.
			int currentNumTokens = AwardToken(quantity);

			// If we have enough tokens we need to open the mystery box in a bit.
			haveWonTokenPrize = currentNumTokens >= tokenPrize.tokens;
		}
		else
		{	// Non-token.
			AwardNonToken(prizeType, quantity);
		}

		m_Popup.Open(prizeType, quantity);

		// Wait for popup to be closed.
		yield return StartCoroutine(PopupBox.WaitUntilNoActivePopupBox());

		// Let people know it was awarded.
		if (onWheelPrizeAwarded != null) onWheelPrizeAwarded(prizeType, quantity);

		// For token prizes the button stays locked until the token panel and any prize popup have
		// finished.
		if (prizeType != STW.PrizeType.token)
		{	m_STWSpin.buttonLocked = false;
			m_STWSpin.animatePower = true;
		}

		yield return new WaitForSeconds(0.5f);

		// Tokens.
		if (prizeType == STW.PrizeType.token)
		{	// Get the current num tokens.
			int currentNumTokens = PlayerProgress.GetSpinTheWheelNumberOfTokens();

			// Update the panel with the token amounts.
			m_STWPrizePanel.numTokens = currentNumTokens;

			SFX.instance.Play("stw_add_token");

			yield return new WaitForSeconds(0.5f);

			// Run the mystery box task if we have enough tokens.
			if (haveWonTokenPrize == true)
			{	// Wait for any active popup boxes.
				yield return StartCoroutine(PopupBox.WaitUntilNoActivePopupBox());

				// Show the wheel.
				m_Popup.showWheel = true;

				// Unknown type marks a car part; parts are stored zero-based, so level 3 is saved
				// as 2.
				if(tokenPrize.prizeType == STW.PrizeType.unknown)
				{	// Remember, STW Client index starts at level 1 so we need to subtract one.
					string chassisId = tokenPrize.prize;
					int upgradeLevel = tokenPrize.level-1;
					PlayerProgress.SetPlayerOwnsCarPart(chassisId, upgradeLevel);
					m_Popup.Open(tokenPrize.prize, tokenPrize.level);
				}
				else
				{	AwardNonToken(tokenPrize.prizeType, tokenPrize.quantity);
					m_Popup.Open(tokenPrize.prizeType, tokenPrize.quantity);
				}

				// Set the new token prize.
				if (onTokenPrizeAwarded != null) onTokenPrizeAwarded(tokenPrize);

				// Wait for the popup to close.
				yield return StartCoroutine(PopupBox.WaitUntilNoActivePopupBox());
			}

			m_STWSpin.buttonLocked = false;
			m_STWSpin.animatePower = true;
		}
	}		
}
