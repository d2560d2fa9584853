/*
 * Shows a reward with a title, a message, an icon picked by reward type, an "xN" amount label and
 * an OK button that raises onOk. Callers set rewardType, rewardAmount and the texts. The setters
 * only store values, and Open's Refresh applies them. Like the other Engage popups, it registers
 * with Engage on start and unregisters on destroy.
 */
using System.Text;
using UnityEngine;
using Dravevia;

public class EngageRewardPopup : PopupBox {
	public event EventHandler onOk = delegate { };

	public enum RewardType {
		None,
		Permits,
		Nuts,
		Dollars,
		Spins,
	}

	public NuiControlRenderer m_GothicFontRenderer;
	public NuiControlRenderer m_StencilFontRenderer;

	public NuiControlRenderer m_Renderer;
	public NuiControlRenderer m_ButtonRenderer;

	private RewardType m_RewardType;
	private int m_RewardAmount;
	private string m_TitleText;
	private string m_MessageText;
	private NuiFlowingText m_Title;
	private NuiFlowingText m_Message;
	private NuiButton m_Button;
	private NuiMultiPicture m_Icon;
	private NuiText m_Amount;

	public RewardType rewardType {
		get { return m_RewardType; }
		set { m_RewardType = value; }
	}

	public int rewardAmount {
		get { return m_RewardAmount; }
		set { m_RewardAmount = value; }
	}
	
	public string titleText {
		get { return m_TitleText; }
		set { m_TitleText = value; }
	}
	
	public string messageText {
		get { return m_MessageText; }
		set { m_MessageText = value; }
	}
	
	private void Create() {
		// Replaces any titleText set before Start with the localized reward title.
		m_TitleText = TextHandler.GetString("viprewardMess");
		
		NuiContainer container	= NuiContainer.Create("container", new Vector2(0, 0));
		container.parent		= m_Root;

		m_Title = NuiFlowingText.Create("title", m_StencilFontRenderer, new Vector2(0, 200),
			400, string.Empty, 0.55f, Color.white, UIDEPTH.F);
		m_Title.horizontalAnchor = Nui.HorizontalAnchor.Center;
		m_Title.lineSpacingScale = 0.8f;
		m_Title.parent = container;

		m_Message = NuiFlowingText.Create("message", m_GothicFontRenderer, new Vector2(0, 130),
			400, string.Empty, 0.45f, Color.white, UIDEPTH.F);
		m_Message.horizontalAnchor = Nui.HorizontalAnchor.Center;
		m_Message.characterSpacing = -3;
		m_Message.lineSpacingScale = 0.8f;
		m_Message.parent = container;


		// ok button
		m_Button = NuiButton.Create("button", m_ButtonRenderer, new Vector2(0, -160), "GreenButton_Normal.png", "GreenButton_Pressed.png", UIDEPTH.G);
		m_Button.parent = container;
		m_Button.onTouchEnded += (a,b)=> {
			UIAudio.comp.Play (UIAudio.Clip.DefaultSelect);
			onOk();
		};
		string labelText = TextHandler.GetString("okMess").ToUpper();
		NuiText label = NuiText.Create("label", m_StencilFontRenderer, new Vector2(0, 30), labelText, 0.5f, Color.white, UIDEPTH.F);
		label.parent = m_Button;
		label.spacing = -2;

		// reward icon
		string[] rewards = {
			"Icon_PermitLarge_Normal.png",
			"Icon_GoldNutLarge_Normal.png",
			"Icon_StigDollarLarge_Normal.png",
			"STW_FreeSpinIcon_Normal.png",
		};
		m_Icon = NuiMultiPicture.Create("icon", m_Renderer, new Vector2(0, -25), rewards, UIDEPTH.F);
		m_Icon.parent = container;

		// reward amount
		m_Amount = NuiText.Create("amount", m_GothicFontRenderer, new Vector2(0, -35), "x", 0.4f, Color.white, UIDEPTH.F);
		m_Amount.spacing = -4;
		// Parented to the icon, so the amount label follows the icon.
		m_Amount.parent = m_Icon;
	}
	
	private void Refresh() {
		m_Title.text = m_TitleText;
		m_Message.text = m_MessageText;

		// Resets the scale every time so the smaller spins scale does not stick when the same
		// popup later shows another reward type.
		m_Icon.scale = Vector2.one;
		// RewardType.None matches no branch, so the icon keeps whatever texture it showed last.
		if(m_RewardType == RewardType.Permits)
			m_Icon.textureIndex = 0;
		else if(m_RewardType == RewardType.Nuts)
			m_Icon.textureIndex = 1;
		else if(m_RewardType == RewardType.Dollars)
			m_Icon.textureIndex = 2;
		else if(m_RewardType == RewardType.Spins) {
			m_Icon.textureIndex = 3;
			m_Icon.scale = new Vector2(0.75f, 0.75f);
		} // else

		// For example, a rewardAmount of 5 shows "x5"; the amount is shown for every type,
		// including None.
		m_Amount.text = string.Format("x{0}", m_RewardAmount);
	}
	
	protected override void Start() {
		Create();
		
		base.Start();
		
		Engage.instance.AddPopup(this);
	}
	
	protected override void OnDestroy() {
		Engage.instance.RemovePopup(this);
		
		base.OnDestroy();
	}
	
	public override bool Open() {
		if (base.Open()) {
			Refresh();
			return true;
		}
		
		return false;
	}
}
