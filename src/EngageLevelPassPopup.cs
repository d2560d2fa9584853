/*
 * Shows a title, a message and an OK button that raises onOk. Registers with Engage on start and
 * unregisters on destroy. Create sets the title from a localized string when the component starts.
 * Each successful Open copies the current title and message texts into the controls, so text
 * changes must be made before Open to appear.
 */
using System.Text;
using UnityEngine;
using Dravevia;

public class EngageLevelPassPopup : PopupBox {
	public event EventHandler onOk = delegate { };

	public NuiControlRenderer m_GothicFontRenderer;
	public NuiControlRenderer m_StencilFontRenderer;

	public NuiControlRenderer m_Renderer;
	public NuiControlRenderer m_ButtonRenderer;

	private string m_TitleText;
	private string m_MessageText;
	private NuiFlowingText m_Title;
	private NuiFlowingText m_Message;
	private NuiButton m_Button;
	
	public string titleText {
		get { return m_TitleText; }
		set { m_TitleText = value; }
	}
	
	public string messageText {
		get { return m_MessageText; }
		set { m_MessageText = value; }
	}
	
	private void Create() {
		// Overwrites any titleText set before Start.
		m_TitleText = TextHandler.GetString("levelPassMess");
		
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
	}
	
	/// <summary>
	/// Pushes the stored strings into the controls; the text properties only store strings and have
	/// no effect until this runs.
	/// </summary>
	private void Refresh()
	{
		m_Title.text = m_TitleText;
		m_Message.text = m_MessageText;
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
