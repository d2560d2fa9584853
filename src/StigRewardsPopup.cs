/*
 * Shows a popup with a localized title, a Stig image, a message set by the caller and up to two
 * buttons. Callers set message and the two button flags through write-only properties, then call
 * Open, which applies them in Refresh; changes made later have no effect until the next Open.
 * Either button plays a sound and raises onButtonPressed with GoThereNow or DontShowAgain as its
 * id.
 */
using UnityEngine;
using Dravevia;

public class StigRewardsPopup : PopupBox
{
	/// <summary>
	/// Ids passed to onButtonPressed, so handlers can tell the two buttons apart.
	/// </summary>
	public static readonly int GoThereNow = 0;
	public static readonly int DontShowAgain = 1;

	/// <summary>
	/// Both buttons start hidden; the properties store the inverse of the flag they are given.
	/// </summary>
	private bool m_GoThereNowButtonHidden = true;
	private bool m_DontShowAgainButtonHidden = true;
	
	public NuiControlRenderer m_GothicFontRenderer = null;
	public NuiControlRenderer m_StencilFontRenderer = null;
	public NuiControlRenderer m_Renderer = null;
	public NuiControlRenderer m_StigRenderer = null;
	
	private NuiFlowingText m_Title = null;
	private NuiFlowingText m_Message = null;
	private NuiButton m_GoThereNowButton = null;
	private NuiButton m_DontShowAgainButton = null;
	
	/// <summary>
	/// Two layout slots; the Vector2 values widen to Vector3 with a z of 0, and Refresh places the
	/// visible buttons in them.
	/// </summary>
	private Vector3 m_UpperButtonPos = new Vector2(0, -60);
	private Vector3 m_LowerButtonPos = new Vector2(0, -165);
	
	private string m_MessageText = null;
	
	public delegate void ButtonEventHandler(int button);
	public event ButtonEventHandler onButtonPressed = delegate (int a) {};

	private void Create() 
	{
		NuiContainer container = NuiContainer.Create("container", new Vector2(0, 0));
		container.parent = m_Root;
		
		NuiPicture stig = NuiPicture.Create("stig", m_StigRenderer, new Vector2 (-280, -50), "TheStig_A_Normal.png", Dravevia.UIDEPTH.G);
		stig.parent = container;
		
		string titleText = Dravevia.TextHandler.GetString("rewardsnagtitleMess");
		m_Title = NuiFlowingText.Create("title", m_StencilFontRenderer, new Vector2(0, 212), 500, titleText, 0.55f, Color.white, Dravevia.UIDEPTH.F);
		m_Title.parent = container;
		m_Title.horizontalAnchor = Nui.HorizontalAnchor.MIDDLE;
		m_Title.lineSpacingScale = 0.8f;
			
		// Japanese and Chinese messages use a smaller scale, and those two plus Korean use looser
		// line spacing.
		float messageSize = 0.45f;
		if (Game.isJapanese || Game.isChinese)
		{
			messageSize = 0.4f;
		}	

		m_Message = NuiFlowingText.Create("message", m_GothicFontRenderer, new Vector2(0, 168), 420, string.Empty, messageSize, Color.white, Dravevia.UIDEPTH.F);
		m_Message.parent = container;
		m_Message.horizontalAnchor = Nui.HorizontalAnchor.MIDDLE;
		m_Message.lineSpacingScale = 0.775f;
		if (Game.isJapanese || Game.isKorean || Game.isChinese)
		{
			m_Message.lineSpacingScale = 0.9f;
		}
		
		// Both buttons are created at the origin and moved into a slot only by Refresh.
		m_GoThereNowButton = NuiButton.Create("go there now", m_Renderer, new Vector2(0,0), "GreenButton_Normal.png", "GreenButton_Pressed.png", Dravevia.UIDEPTH.G);
		m_GoThereNowButton.parent = container;
		m_GoThereNowButton.onTouchEnded += (button, touch) => {
			UIAudio.comp.Play(UIAudio.Clip.DefaultSelect);
			onButtonPressed(GoThereNow);
		};
		
		titleText = Dravevia.TextHandler.GetString("rewardsnaggotherenowMess").ToUpper();
		NuiText labelText = NuiText.Create("label", m_StencilFontRenderer, new Vector2(0, 20), titleText, 0.45f, Color.white, Dravevia.UIDEPTH.F);
		labelText.parent = m_GoThereNowButton;
		labelText.spacing = -2f;
		
		m_DontShowAgainButton = NuiButton.Create("dont show again", m_Renderer, new Vector2(0,0), "GreenButton_Normal.png", "GreenButton_Pressed.png", Dravevia.UIDEPTH.G);
		m_DontShowAgainButton.parent = container;
		m_DontShowAgainButton.onTouchEnded += (button, touch) => {
			UIAudio.comp.Play(UIAudio.Clip.DefaultSelect);
			onButtonPressed(DontShowAgain);
		};
		
		titleText = Dravevia.TextHandler.GetString("rewardsnagdontshowMess").ToUpper();
		labelText = NuiText.Create("label", m_StencilFontRenderer, new Vector2(0, 20), titleText, 0.45f, Color.white, Dravevia.UIDEPTH.F);
		labelText.parent = m_DontShowAgainButton;
		labelText.spacing = -2f;
	}
	
	private void Refresh() 
	{
		m_Message.text = m_MessageText;
		// Japanese and Chinese text is re-wrapped against the message box width before display.
		if (Game.isJapanese || Game.isChinese)
		{
			float fontSize = m_Message.width;
			m_Message.text = Game.FixEasternWrappingText(m_Message.text, fontSize);
		}
		
		m_GoThereNowButton.hiddenRecursive = m_GoThereNowButtonHidden;
		m_DontShowAgainButton.hiddenRecursive = m_DontShowAgainButtonHidden;
		
		// A single visible button takes the lower slot; with both visible, m_GoThereNowButton sits
		// above m_DontShowAgainButton. With neither visible, positions stay as last set.
		if (!m_GoThereNowButton.hidden && m_DontShowAgainButton.hidden)
		{
			m_GoThereNowButton.localPosition = m_LowerButtonPos;
		}
		else if (m_GoThereNowButton.hidden && !m_DontShowAgainButton.hidden)
		{
			m_DontShowAgainButton.localPosition = m_LowerButtonPos;
		}
		else if (!m_GoThereNowButton.hidden && !m_DontShowAgainButton.hidden)
		{
			m_GoThereNowButton.localPosition = m_UpperButtonPos;
			m_DontShowAgainButton.localPosition = m_LowerButtonPos;
		}
	}
	
	public string message
	{
		set
		{
			m_MessageText = value;
		}
	}
	
	/// <summary>
	/// True shows the button at the next Open; false hides it.
	/// </summary>
	public bool goThereNowButton
	{
		set
		{
			m_GoThereNowButtonHidden = !value;
		}
	}
	
	public bool dontShowAgainButton
	{
		set
		{
			m_DontShowAgainButtonHidden = !value;
		}
	}
	
	protected override void Start() 
	{
		Create();
		base.Start();
	}
	
	/// <summary>
	/// Layout and text are applied only when base.Open succeeds; on false nothing is refreshed.
	/// </summary>
	public override bool Open()
	{
		if (base.Open())
		{
			Refresh();
			return true;
		}
		return false;
	}
}
