/*
 * Drives the spin controls: a power bar that oscillates every frame, a message with the spin cost
 * or the remaining free spins, and a spin button. A touch only sets buttonPressed. ButtonCR picks
 * the flag up on a later frame and passes the power last sampled by PowerCR to onButton. Both
 * coroutines run as Jobs created in Awake, resumed in OnEnable and paused in OnDisable. Setting
 * buttonLocked or numSpins marks the display dirty, and Update then reapplies the lock, the texts,
 * the nut icons, the back-button visibility and the message pulse.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(STW))]
[RequireComponent(typeof(STWData))]

public class STWSpin : MonoBehaviour
{
	/// <summary>
	/// Receives the power as it stood when the press was handled, between 0 and 1.
	/// </summary>
	public System.Action<float> onButton;

	public NuiControlRenderer m_BlendRenderer;
	public NuiControlRenderer m_FontRenderer;

	public float m_BarSpeed = 1.0f;
	/// <summary>
	/// While this is false, PowerCR leaves the bar alone and m_Power keeps its last value, so a
	/// press reports that frozen power.
	/// </summary>
	public bool animatePower = true;

	/// <summary>
	/// Set by the button's touch handler and cleared by ButtonCR after the callback, so any presses
	/// within one frame fire onButton once.
	/// </summary>
	public bool buttonPressed = false;

	NuiContainer m_Container;
	NuiButton m_Button;
	NuiPicture m_Bar;
	NuiPicture m_Nut;
	NuiText m_Message;
	NuiText m_ButtonInfo;
	NuiPicture m_ButtonNut;

	STW m_STW;
	STWData m_STWData;

	float m_Power;
	Job m_PowerJob;
	Job m_ButtonJob;

	bool m_Refresh = false;

	/// <summary>
	/// Starts true, so the first Update after Create locks the button until a caller sets
	/// buttonLocked to false.
	/// </summary>
	bool m_ButtonLocked = true;
	int m_NumSpins = 0;

	string SPIN = "SPIN";
	string SPIN_COST = "SPIN_COST";
	string FREE_SPIN = "FREE_SPIN";
	string FREE_SPINS = "FREE_SPINS";
	string FREE = "FREE";

	public bool buttonLocked { set { m_ButtonLocked = value; Refresh(); } }
	public int numSpins { get { return m_NumSpins; } set { m_NumSpins = value; Refresh(); } }

	void Awake()
	{
		m_STW = GetComponent<STW>();
		m_STWData = GetComponent<STWData>();

		// Localized strings load only if the text handler is ready at Awake; otherwise the
		// placeholder keys stay as the displayed text.
		if(Dravevia.TextHandler.isReady)
		{
			SPIN = Dravevia.TextHandler.GetString("spinMess");
			SPIN_COST = Dravevia.TextHandler.GetString("spincostMess");
			FREE_SPIN = Dravevia.TextHandler.GetString("freespinMess");
			FREE_SPINS = Dravevia.TextHandler.GetString("freespinsMess");
			FREE = Dravevia.TextHandler.GetString("freeMess");
		}

		// Created here but started in OnEnable, so disabling the component pauses the bar and
		// press handling, and enabling it continues them.
		m_PowerJob = Job.Create(PowerCR());
		m_ButtonJob = Job.Create(ButtonCR());
	}

	void OnEnable()
	{
		m_PowerJob.RunOrResume();
		m_ButtonJob.RunOrResume();
	}
	
	void OnDisable()
	{
		m_PowerJob.Pause();
		m_ButtonJob.Pause();
	}

	public void Create()
	{
		m_Container = NuiContainer.Create("spin", new Vector2(-345.0f, -175.0f));
		m_Container.parent = m_STW.root;

		NuiPicture back = NuiPicture.Create("back", m_BlendRenderer, new Vector2(0.0f, 0.0f), "STW_PowerBarBack_Normal.png", Dravevia.UIDEPTH.M6);
		back.parent = m_Container;


		m_Bar = NuiPicture.Create("power", m_BlendRenderer, new Vector2(152.0f, 0.0f), "STW_PowerBarFront_Normal.png", Dravevia.UIDEPTH.M5);
		m_Bar.parent = back;
		m_Bar.horizontalAnchor = Nui.HorizontalAnchor.RIGHT;


		m_Message = NuiText.Create("message", m_FontRenderer, new Vector2(83.0f, -38.0f), string.Empty, 0.45f, Color.white, Dravevia.UIDEPTH.M6);
		m_Message.parent = m_Container;
		m_Message.horizontalAnchor = Nui.HorizontalAnchor.RIGHT;
		
		m_Nut = NuiPicture.Create("nut", m_BlendRenderer, new Vector2(3.0f, -21.0f), "Icon_GoldNutMedium_Normal.png", Dravevia.UIDEPTH.M6);
		m_Nut.parent = m_Message;
		m_Nut.horizontalAnchor = Nui.HorizontalAnchor.LEFT;


		m_Button = NuiButton.Create("button", m_BlendRenderer, new Vector2(-5.0f, -127.0f), "STW_ButtonA_Normal.png", "STW_ButtonA_Pressed.png", "STW_ButtonA_Pressed.png", Dravevia.UIDEPTH.M6);
		m_Button.parent = m_Container;
		
		// Only plays the select sound and records the press; onButton runs from ButtonCR.
		m_Button.onTouchBegan += delegate(NuiButton b, CustomTouch t)
			{
				UIAudio.comp.Play(UIAudio.Clip.DefaultSelect);
				buttonPressed = true;
			};
		
		NuiText label = NuiText.Create("label", m_FontRenderer, new Vector2(51.0f, 45.0f), SPIN, 0.55f, Color.white, Dravevia.UIDEPTH.M5);
		label.parent = m_Button;

		m_ButtonInfo = NuiText.Create("info", m_FontRenderer, new Vector2(51.0f, 3.0f), string.Empty, 0.45f, Color.white, Dravevia.UIDEPTH.M5);
		m_ButtonInfo.parent = m_Button;
		m_ButtonInfo.horizontalAnchor = Nui.HorizontalAnchor.RIGHT;
		m_ButtonInfo.spacing = -3.0f;
		
		m_ButtonNut = NuiPicture.Create("nut", m_BlendRenderer, new Vector2(5.0f, -21.0f), "Icon_GoldNutMedium_Normal.png", Dravevia.UIDEPTH.M5);
		m_ButtonNut.parent = m_ButtonInfo;
		m_ButtonNut.horizontalAnchor = Nui.HorizontalAnchor.LEFT;

		Refresh();
	}

	void Refresh()
	{
		m_Refresh = true;
	}

	void Update()
	{
		if(m_Refresh)
		{
			m_Refresh = false;
			
			m_Button.lockedRecursive = m_ButtonLocked;


			// For example, 0 spins shows the cost text followed by the cost, 1 shows "1 " plus the
			// singular free-spin text, and 5 shows "5 " plus the plural text.
			if(m_NumSpins == 0)
				m_Message.text = string.Format("{0} {1}", SPIN_COST, m_STWData.spinCost);
			else if(m_NumSpins == 1)
				m_Message.text = string.Format("1 {0}", FREE_SPIN);
			else
				m_Message.text = string.Format("{0} {1}", m_NumSpins, FREE_SPINS);


			// A paid spin shows the cost right-anchored beside a nut icon; with free spins the
			// centred free text replaces it and the nut is hidden.
			if(m_NumSpins == 0)
			{
				m_ButtonInfo.text = string.Format("{0}", m_STWData.spinCost);
				
				m_ButtonInfo.horizontalAnchor = Nui.HorizontalAnchor.RIGHT;
				m_ButtonNut.hidden = false;
			}
			else
			{
				m_ButtonInfo.text = string.Format("{0}", FREE);
				
				m_ButtonInfo.horizontalAnchor = Nui.HorizontalAnchor.CENTRE;
				m_ButtonNut.hidden = true;
			}

			m_Nut.hidden = m_NumSpins > 0;

			// The back button is hidden while free spins remain.
			WidgetBar.comp.backButtonHidden = m_NumSpins > 0;

			// ANIM //
			if(m_NumSpins == 0)
			{
				// The pulse restarts on every paid-spin refresh. Both calls pass the name because
				// StopCoroutine with a string only stops coroutines started by that name.
				StopCoroutine("AnimateMessageColourCR");
				StartCoroutine("AnimateMessageColourCR");
			}
			else
			{
				m_Message.colour = Color.white;
				StopCoroutine("AnimateMessageColourCR");
			}
		}
	}

	/// <summary>
	/// Pulses the message between white and a pale yellow. Blue follows a ping-pong of time over 0
	/// to 1, starting at 1 (white), and time advances 3 units per second, so a full cycle takes
	/// about two-thirds of a second.
	/// </summary>
	IEnumerator AnimateMessageColourCR()
	{
		float time = 1.0f;

		while(true)
		{
			float t = Mathf.PingPong(time, 1.0f);
			float blue = Mathf.Lerp(0.5f, 1.0f, t);
			Color colour = new Color(1.0f, 1.0f, blue);

			m_Message.colour = colour;

			time += 3.0f * Time.deltaTime;

			yield return null;
		}
	}

	/// <summary>
	/// The bar width ping-pongs between 0 and 1, using Time.time, so its phase doesn't depend on
	/// when the job started. m_Power is the inverse of the width: a full bar means power 0 and an
	/// empty bar power 1. With m_BarSpeed 1, each sweep takes one second.
	/// </summary>
	IEnumerator PowerCR()
	{
		while(true)
		{
			if(animatePower)
			{
				float sx = Mathf.PingPong(Time.time * m_BarSpeed, 1.0f);
				m_Bar.scale = new Vector2(sx, 1.0f);
				
				m_Power = 1.0f - sx;
			}

			yield return null;
		}
	}

	IEnumerator ButtonCR()
	{
		while(true)
		{
			if(buttonPressed)
			{

				// With no listener, the press is dropped but still cleared.
				if(onButton != null)
					onButton(m_Power);

				buttonPressed = false;
			}

			yield return null;
		}
	}
}
