using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Prime31;

/// <summary>
/// Drives the prize wheel screen: wires the wheel, spin button, prize panel and popups together and
/// reports wins to analytics.
/// </summary>
public class STW : CustomMonoBehaviour, IBroadcastListener
{
	public enum Event
	{
		Show,
		Hide,
		WheelStarted,
		WheelStopped,
		WheelPrizeAwarded,
		TokenPrizeAwarded,
	}

	public enum PrizeType
	{
		unknown,
		token,
		nuts,
		dollars,
		permits,
		spins,
		hire_the_stig
	}

	static protected STW _instance = null;
	static public STW instance
	{
		get{ return _instance; }
	}

	static public System.Action<STW.Event> onEvent;

	private void OnEvent(Event e)
	{
		if (onEvent != null)
		{
			onEvent(e);
		}
	}

	public bool m_ForceSegment;			// If set, force the wheel to a predefined segment.
	public int  m_ForcedSegment;

	public NuiRoot root
	{
		get{ return m_Root; }
	}

	public bool hidden
	{
		get{ return !gameObject.active; }
	}

	private STWData m_STWData;
	private STWWheel m_STWWheel;
	private STWClacker m_STWClacker;
	private STWSpin m_STWSpin;
	private STWPrizePanel m_STWPrizePanel;
	private STWAwardPrize m_STWAwardPrize;

	private STWDailyBonusPopup m_STWDailyBonusPopup;

	private STWSpinCostPopup m_STWSpinCostPopup;
	/// <summary>
	/// Set on every Show so the first paid spin after opening asks for confirmation; cleared only
	/// when the player accepts.
	/// </summary>
	private bool m_ShowSpinCostPopupOnNextPaySpin;

	public NuiControlRenderer m_SolidRenderer;
	public NuiControlRenderer m_FontRenderer;
	private NuiRoot m_Root;
	private NuiPicture m_Background;

	string SPIN_THE_WHEEL		   = "SPIN_THE_WHEEL";

	protected override void Awake()
	{
		_instance = this;

		m_STWData = GetComponent<STWData>();
		m_STWWheel         = GetComponent<STWWheel>();
		m_STWClacker       = GetComponent<STWClacker>();
		m_STWSpin          = GetComponent<STWSpin>();
		m_STWPrizePanel    = GetComponent<STWPrizePanel>();
		m_STWAwardPrize    = GetComponent<STWAwardPrize>();

		m_STWDailyBonusPopup = GetComponentInChildren<STWDailyBonusPopup>();
		m_STWSpinCostPopup   = GetComponentInChildren<STWSpinCostPopup>();

		// Event order per spin is WheelStarted, WheelStopped, then WheelPrizeAwarded only after
		// the award popup closes.
		m_STWWheel.onSpinStarted  += delegate() { OnEvent(Event.WheelStarted); };
		m_STWWheel.onSpinFinished += delegate(int a) { OnEvent(Event.WheelStopped); };
		m_STWWheel.onSpinFinished += OnWheelSpinFinished;

		m_STWAwardPrize.onWheelPrizeAwarded += delegate(PrizeType a, int b) { OnEvent(Event.WheelPrizeAwarded); };
		m_STWAwardPrize.onWheelPrizeAwarded += OnWheelPrizeAwarded;
		m_STWAwardPrize.onTokenPrizeAwarded += delegate(STWData.TokenPrize a) { OnEvent(Event.TokenPrizeAwarded); };
		m_STWAwardPrize.onTokenPrizeAwarded += OnTokenPrizeAwarded;

		m_STWSpin.onButton += OnSpinButton;

		m_STWSpinCostPopup.onBack += OnSpinCostPopupBack;
		m_STWSpinCostPopup.onOk   += OnSpinCostPopupOk;

		// Falls back to the literal key when the text handler is not ready yet.
		if(Dravevia.TextHandler.isReady)
		{
			SPIN_THE_WHEEL = Dravevia.TextHandler.GetString ("spinthewheelMess");
		}

		base.Awake();
	}

	void OnSpinCostPopupBack()
	{
		m_STWSpinCostPopup.Close();
	}

	void OnSpinCostPopupOk()
	{
		m_STWSpinCostPopup.Close();
	}

	void OnWheelSpinFinished(int index)
	{
		// We do not call OnEvent(Event.WheelPrizeAwarded) here because this is not yet awarded the prize.
	}

	void OnWheelPrizeAwarded(PrizeType prizeType, int quantity)
	{
		// Spin the wheel analytic.
		Analytics.STWSpinPrize analyticPrize = Analytics.STWSpinPrize.Unknown;

		if(prizeType == PrizeType.dollars)
		{	analyticPrize = Analytics.STWSpinPrize.Dollar;
		}
		if(prizeType == PrizeType.token)
		{	analyticPrize = Analytics.STWSpinPrize.Token;
		}
		if(prizeType == PrizeType.nuts)
		{	analyticPrize = Analytics.STWSpinPrize.Nut;
		}
		if(prizeType == PrizeType.permits)
		{	analyticPrize = Analytics.STWSpinPrize.Permit;
		}
		if(prizeType == PrizeType.spins)
		{	analyticPrize = Analytics.STWSpinPrize.FreeSpin;
		}
		if(prizeType == PrizeType.hire_the_stig)
		{	analyticPrize = Analytics.STWSpinPrize.HireTheStig;
		}
		
		if (analyticPrize != Analytics.STWSpinPrize.Unknown)
		{	Analytics.instance.SpinTheWheel(m_STWData.spinCost, analyticPrize, quantity);
		}
	}

	/// <summary>
	/// Advancing the index before FindValidTokenPrize matters: the search starts at the stored
	/// index, so without it the same prize would be offered again.
	/// </summary>
	void OnTokenPrizeAwarded(STWData.TokenPrize tokenPrize)
	{
		// Move onto the next token prize.
		int whichPrize = PlayerProgress.GetSpinTheWheelWhichPrizeOn();
		whichPrize++;
		PlayerProgress.SetSpinTheWheelWhichPrizeOn(whichPrize);

		m_STWPrizePanel.tokenPrize = FindValidTokenPrize();

		// Tokens reset to zero after any token prize win, so the next prize starts from an empty
		// count.
		PlayerProgress.SetSpinTheWheelNumberOfTokens(0);
		m_STWPrizePanel.numTokens = 0;

		// Spin the wheel win analytic.
		if (tokenPrize.prize.StartsWith("ID_"))
		{	Analytics.instance.SpinTheWheelWinCarPart(tokenPrize.prize, tokenPrize.level, tokenPrize.tokens);
		}
		else
		{	// We have won the mystery box.
			Analytics.STWMysteryBoxPrize analyticPrize = Analytics.STWMysteryBoxPrize.Unknown;
			
			if(tokenPrize.prizeType == PrizeType.dollars)
			{	analyticPrize = Analytics.STWMysteryBoxPrize.Dollar;
			}
			if(tokenPrize.prizeType == PrizeType.nuts)
			{	analyticPrize = Analytics.STWMysteryBoxPrize.Nut;
			}
			if(tokenPrize.prizeType == PrizeType.permits)
			{	analyticPrize = Analytics.STWMysteryBoxPrize.Permit;
			}
			if(tokenPrize.prizeType == PrizeType.spins)
			{	analyticPrize = Analytics.STWMysteryBoxPrize.FreeSpin;
			}
			if(tokenPrize.prizeType == PrizeType.hire_the_stig)
			{	analyticPrize = Analytics.STWMysteryBoxPrize.HireTheStig;
			}
			
			if (analyticPrize != Analytics.STWMysteryBoxPrize.Unknown)
			{	Analytics.instance.SpinTheWheelWinMysteryBox(analyticPrize, tokenPrize.tokens, tokenPrize.quantity);
			}
		}
	}

	/// <summary>
	/// The state check guards against a second spin starting while the wheel is still turning.
	/// </summary>
	void OnSpinButton(float power)
	{
		Dev.Assert(m_STWWheel.state == STWWheel.State.Ready);
		if (m_STWWheel.state == STWWheel.State.Ready)
		{	StartCoroutine("StartSpinCR", power);
		}
	}

	System.Collections.IEnumerator StartSpinCR(float power)
	{
		// Wait for any active popup boxes.
		yield return StartCoroutine(PopupBox.WaitUntilNoActivePopupBox());

		bool canSpin = true;
		// Confirmation only applies to paid spins; free spins skip it, and canSpin is set by the
		// popup callback before the wait ends.
		if (m_STWSpin.numSpins == 0 && m_ShowSpinCostPopupOnNextPaySpin)
		{
			m_STWSpin.buttonLocked = true;
			m_STWSpin.animatePower = false;

			m_STWSpinCostPopup.Open(m_STWData.spinCost, delegate(bool result) {

					if (result)
					{	m_ShowSpinCostPopupOnNextPaySpin = false;
						canSpin = true;
					}
					else
					{	m_ShowSpinCostPopupOnNextPaySpin = true;
						canSpin = false;
					}
				});

			// Wait for popup to close
			yield return StartCoroutine(PopupBox.WaitUntilNoActivePopupBox());

			m_STWSpin.buttonLocked = false;
			m_STWSpin.animatePower = true;
		}

		if (canSpin)
		{
			StartSpin(power);
		}
	}

	/// <summary>
	/// A free spin is spent before the spin starts; a paid spin deducts spinCost nuts or, if the
	/// player cannot afford it, opens the store instead.
	/// </summary>
	void StartSpin(float power)
	{
		// Should we try spinning?
		bool spin = true;
		
		if (m_STWSpin.numSpins == 0)
		{	// Are we allowed to perform this action?
			int stigCoins = PlayerProgress.GetStigCoins();
			if (stigCoins < m_STWData.spinCost)
			{	spin = false;
			}
			else
			{	PlayerProgress.SetStigCoins(stigCoins - m_STWData.spinCost);
				
				// The first two paid spins land on fixed segments 19 then 0; the counter stops
				// rising at 2, so later paid spins are random.
				if (PlayerProgress.GetHasPaidForASpin() == 0)
				{	m_ForceSegment = true;
					m_ForcedSegment = 19; // The lucky number.
					
					PlayerProgress.SetHasPaidForASpin(PlayerProgress.GetHasPaidForASpin()+1);
				}
				else if (PlayerProgress.GetHasPaidForASpin() == 1)
				{	m_ForceSegment = true;
					m_ForcedSegment = 0; // The lucky number.
					
					PlayerProgress.SetHasPaidForASpin(PlayerProgress.GetHasPaidForASpin()+1);
				}
				else
				{	m_ForceSegment = false;
				}
			}
		}
		else
		{	m_STWSpin.numSpins = m_STWSpin.numSpins - 1;
			m_ForceSegment = false;
		}
		
		if (spin)
		{	m_STWSpin.animatePower = false;
			m_STWSpin.buttonLocked = true;
			m_STWWheel.power = power;
			m_STWWheel.spin = true;
	
			if (m_ForceSegment)
			{	// Find the segment based on the force.
				int forced = m_ForcedSegment;
				// Indexing the segment checks the forced index is in range before the wheel
				// targets it.
				STWData.Segment segment = m_STWData.segments[forced];
				Dev.Log("FORCED: segment={0}", segment);
	
				m_STWWheel.target = forced;
			}
			else
			{	// Find the segment based on a random value.
				// Range is 0..999 inclusive, matching segment min/max bands that should cover 1000
				// in total; a gap would make FindSegment return null here.
				int r = UnityEngine.Random.Range(0, 1000);
				STWData.Segment segment = m_STWData.FindSegment(r);
				int target = segment.index;
				Dev.Log("random={0} segment={1}", r, segment);

				m_STWWheel.target = target;
			}

			SFX.instance.Play("stw_spin_start");
		}
		else
		{	StartCoroutine("CallToActionCR");
		}
	}

	System.Collections.IEnumerator CallToActionCR()
	{
		//Show some popup.
		yield return new WaitForSeconds(0.5f);
		Store.comp.OpenNutsPopup(true);
	}

	/// <summary>
	/// Data must load before Create since the panels read segments and prizes; the screen starts
	/// hidden.
	/// </summary>
	void Start()
	{
		// Load the data
		m_STWData.Load();

		// Create the instance
		Create();

		// Create the broadcast listeners
		m_BroadcastListenerHelper = new BroadcastListenerHelper(BroadcastManager.comp, this,
																new string[]{"PopupBoxBroadcast",
																			 "WidgetBarBroadcast"});
		m_BroadcastListenerHelper.Attach();

		// hide
		m_Root.hiddenRecursive = true;
		gameObject.active = false;
	}

	void Create()
	{	// root
		m_Root = NuiRoot.Create("root", Vector2.zero, transform);

		CreateBackground();
		m_STWWheel.Create();
		m_STWPrizePanel.Create();
		m_STWSpin.Create();
		m_STWClacker.Create();
	}

	void CreateBackground()
	{	// background
		m_Background = NuiPicture.Create("background", m_SolidRenderer, Vector2.zero, "STW_Background_Normal.png", Dravevia.UIDEPTH.M8);
		m_Background.parent = m_Root;
		m_Background.scale = new Vector2(4f, 4f);

		NuiText title = NuiText.Create("title", m_FontRenderer, new Vector2(-331f, 290f), SPIN_THE_WHEEL, 0.55f, Dravevia.UIColours.STW_TEXT_LIGHTYELLOW, Dravevia.UIDEPTH.M2);
		title.parent = m_Background;
	}

	/// <summary>
	/// Walks token prizes from the stored index, skipping car parts the player already owns at or
	/// above the prize level, and stores the chosen index.
	/// </summary>
	STWData.TokenPrize	FindValidTokenPrize()
	{	// Should we display a valid prize?
		int numPrizes = m_STWData.tokenPrizes.Count;
		int whichPrizeOn = PlayerProgress.GetSpinTheWheelWhichPrizeOn();

		STWData.TokenPrize tokenPrize = null;

		Dev.Log("STW.FindValidTokenPrize");

		while (whichPrizeOn < numPrizes)
		{
			tokenPrize = m_STWData.tokenPrizes[whichPrizeOn];
			Dev.Log("{0} {1}", whichPrizeOn, tokenPrize);

			if (tokenPrize.prize.StartsWith("ID_"))
			{	// Check if player owns it.
				bool playerOwns = PlayerProgress.DoesPlayerOwnCarPart(tokenPrize.prize);
				if (!playerOwns)
				{	// player doesnt own that part so create that part.
					PlayerProgress.SetSpinTheWheelWhichPrizeOn(tokenPrize.index);
					// Found a valid token prize.
					return tokenPrize;
				}
				else
				{	// Player owns the part, see at what level.
					// Adds 1 because prize levels count from 1; owning level 0 gives 1, so a level
					// 2 prize is still valid.
					int level = PlayerProgress.AtWhatLevelDoesPlayerOwnCarPart(tokenPrize.prize)+1; // server index starts at 1 and not zero.
					int tokenPrizeLevel = tokenPrize.level;
					if (level < tokenPrizeLevel)
					{	// Player doesnt own the part at the level so need to create the part so they can build it.
						// We need to start at the current level the player has and all the upgrades on top of that up to 
						// the current level of the token reward.
						PlayerProgress.SetSpinTheWheelWhichPrizeOn(tokenPrize.index);
						// Found a valid token prize.
						return tokenPrize;
					}
				}
			}
			else
			{	PlayerProgress.SetSpinTheWheelWhichPrizeOn(tokenPrize.index);
				// Found a valid token prize.
				return tokenPrize;
			}

			whichPrizeOn++;
			// Skipping a prize also discards any tokens collected toward it.
			PlayerProgress.SetSpinTheWheelNumberOfTokens(0);
			Dev.Log("SKIPPING");
		}

		Dev.Log("LIST EXHAUSTED");
		// When every prize is skipped the last one is offered again; Last throws if the list is
		// empty.
		tokenPrize = m_STWData.tokenPrizes.Last();
		PlayerProgress.SetSpinTheWheelWhichPrizeOn(tokenPrize.index);
		// List exhausted just return the last one.
		return tokenPrize;
	}

	/// <summary>
	/// Waits for the loading screen and other popups so the daily bonus popup is not hidden behind
	/// them.
	/// </summary>
	System.Collections.IEnumerator	ShowFreeSpinPopup()
	{
		while(LoadingScreen.comp.gameObject.active == true)
		{
			yield return null;
		}

		yield return new WaitForSeconds(0.1f);

		// Wait for any active popup boxes.
		yield return StartCoroutine(PopupBox.WaitUntilNoActivePopupBox());

		// Unsubscribed in DailyBonusPopupOnOk so repeated opens do not stack handlers.
		m_STWDailyBonusPopup.onOk += DailyBonusPopupOnOk;
		m_STWDailyBonusPopup.Open(m_STWSpin.numSpins);

		// We cannot spin until this popup has gone.
		AddSavedSpins();
	}

	void DailyBonusPopupOnOk()
	{
		m_STWDailyBonusPopup.Close();

		//Player can now spin.
		m_STWDailyBonusPopup.onOk -= DailyBonusPopupOnOk;
		m_STWSpin.buttonLocked = false;
	}

	/// <summary>
	/// Moves saved free spins onto the spin counter and clears the store so they count only once.
	/// </summary>
	void AddSavedSpins()
	{
		int freeSpins = PlayerProgress.GetFreeSpins();
		int spins	  = m_STWSpin.numSpins;
		m_STWSpin.numSpins = spins+freeSpins;
		PlayerProgress.SetFreeSpins(0);
	}

	public bool Show(int numSpins = 0)
	{	Dev.Assert(m_Root.hidden);
		if (m_Root.hidden)
		{	gameObject.active = true;
			m_Root.hiddenRecursive = false;
			OnEvent(Event.Show);

			// Set up the prize panel
			m_STWPrizePanel.tokenPrize = FindValidTokenPrize();

			// Update the token panel
			int numTokens = PlayerProgress.GetSpinTheWheelNumberOfTokens();
			m_STWPrizePanel.numTokens = numTokens;

			// Update the number of spins
			m_STWSpin.numSpins = numSpins;

			// Spins passed in lock the button until the bonus popup is dismissed; saved spins are
			// added after the popup shows the passed count.
			if (numSpins > 0)
			{
				m_ShowSpinCostPopupOnNextPaySpin = true;

				// Player cant click SPIN.
				m_STWSpin.buttonLocked = true;

				StartCoroutine("ShowFreeSpinPopup");
			}
			else
			{	AddSavedSpins();

				m_ShowSpinCostPopupOnNextPaySpin = true;

				m_STWSpin.buttonLocked = false;
				//Player can spin.
			}

			return true;
		}
		return false;
	}

	public bool Hide()
	{	Dev.Assert(!m_Root.hidden);
		if (!m_Root.hidden)
		{	m_Root.hiddenRecursive = true;
			OnEvent(Event.Hide);
			gameObject.active = false;
			return true;
		}
		return false;
	}

	public IEnumerator WaitUntilHidden()
	{	while (!m_Root.hidden) yield return null;
	}

// IBroadcastListener
	public bool	Listen(IBroadcast broadcast)
	{	
		if (m_Root.hidden == false)
		{
			if (broadcast.name == "PopupBoxBroadcast")
			{
				PopupBoxBroadcast.Content p = (PopupBoxBroadcast.Content)broadcast.content;
				if (p.action == PopupBoxBroadcast.Action.Opened)
				{	m_Root.disabledRecursive = true;
				}
				else if (p.action == PopupBoxBroadcast.Action.Closed)
				{	m_Root.disabledRecursive = false;
				}
			}
		}
		
		return false;
	}
}
