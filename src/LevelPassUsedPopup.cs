/*
 * Builds a popup with a title, a message and an OK button under m_Root, and raises onOk when the
 * button is tapped. Start builds the controls once and then calls the base Start, so the message
 * control exists before any Open. Each successful Open rewrites the message, whose text depends on
 * whether a goal is being played; the title is fixed when it is created.
 */
using UnityEngine;
using Dravevia;

public class LevelPassUsedPopup : PopupBox
{
	public NuiControlRenderer  					m_GothicFontRenderer;
	public NuiControlRenderer					m_StencilFontRenderer;
	public NuiControlRenderer					m_Renderer;	

	private NuiFlowingText							m_Title;
	private NuiFlowingText							m_Message;
	private NuiButton								m_Button;

	/// <summary>
	/// Starts as an empty delegate so the button handler can invoke onOk with no null check, even
	/// when nobody has subscribed.
	/// </summary>
	public event EventHandler onOk = delegate {};

	void Create()
	{
		NuiContainer container = NuiContainer.Create("container",new Vector2( 0,0 ));
		container.parent = m_Root;

		string str;

		// Title
		str = TextHandler.GetString("levelpassUsedMess");
		m_Title = NuiFlowingText.Create("title",m_StencilFontRenderer,new Vector2( 0,200 ),400,str,0.55f,Color.white,UIDEPTH.F);
		m_Title.horizontalAnchor = Nui.HorizontalAnchor.CENTRE;
		m_Title.characterSpacing = -3;
		m_Title.lineSpacingScale = 0.8f;
		m_Title.parent = container;



		// Message
		m_Message = NuiFlowingText.Create("message",m_GothicFontRenderer,new Vector2( 0,130 ),450,string.Empty,0.5f,Color.white,UIDEPTH.F);
		m_Message.horizontalAnchor = Nui.HorizontalAnchor.CENTRE;
		m_Message.characterSpacing = -3;
		m_Message.lineSpacingScale = 0.8f;
		m_Message.parent = container;


		// Button
		m_Button = NuiButton.Create("button",m_Renderer,new Vector2( 0,-160 ),"GreenButton_Normal.png","GreenButton_Pressed.png",UIDEPTH.G);
		m_Button.parent = container;
		m_Button.onTouchEnded += delegate( NuiButton sender, CustomTouch touch ) {
			UIAudio.comp.Play(UIAudio.Clip.DefaultSelect);

			onOk();
		};

		str = TextHandler.GetString("okMess").ToUpper();
		NuiText buttonLabel = NuiText.Create("label",m_StencilFontRenderer,new Vector2( 0,30 ),str,0.5f,Color.white,UIDEPTH.F);
		buttonLabel.parent = m_Button;
		buttonLabel.spacing = -2;
	}

	void Refresh()
	{
		// The message key comes from the current game mode: goal play gets the goal text and any
		// other mode gets the gold text.
		if(Game.comp.IsPlayingGoal())
		{
			m_Message.text = TextHandler.GetString("beatengoallevelpassMess");
		}
		else
		{
			m_Message.text = TextHandler.GetString("beatengoldlevelpassMess");
		}
	}
	
	// Use this for initialization
	protected override void Start () 
	{
		Create();

		base.Start();
	}

	public override bool Open()
	{
		if(base.Open())
		{
			Refresh();

			return true;
		}

		return false;
	}
}
