using UnityEngine;
using Dravevia;

/// <summary>
/// Tells the player a feature is not there yet; OK is the only way out (the owner closes it).
/// </summary>
public class ComingSoonPopupBox : PopupBox
{
	public NuiControlRenderer					m_GothicFontRenderer;
	public NuiControlRenderer					m_StencilFontRenderer;
	public NuiControlRenderer					m_Renderer;

	public event EventHandler onOk = delegate {};

	void Create()
	{
		NuiContainer container = NuiContainer.Create("container",new Vector2( 0,0 ));
		container.parent = m_Root;

		// Title
		NuiText title = NuiText.Create("title",m_StencilFontRenderer,new Vector2( 0,180 ),TextHandler.GetString("comingsoonMess").ToUpper(),0.6f,Color.white,UIDEPTH.F);
		title.parent = container;

		// Message
		NuiFlowingText message = NuiFlowingText.Create("message",m_GothicFontRenderer,new Vector2( 0,110 ),450,TextHandler.GetString("comingsoondescMess"),0.5f,Color.white,UIDEPTH.F);
		message.horizontalAnchor = Nui.HorizontalAnchor.CENTRE;
		message.characterSpacing = -3;
		message.lineSpacingScale = 0.8f;
		message.parent = container;

		// Button
		NuiButton button = NuiButton.Create("button",m_Renderer,new Vector2( 0,-160 ),"GreenButton_Normal.png","GreenButton_Pressed.png",UIDEPTH.G);
		button.parent = container;
		button.onTouchEnded += delegate( NuiButton sender, CustomTouch touch ) {
			UIAudio.comp.Play(UIAudio.Clip.DefaultSelect);

			onOk();
		};

		NuiText buttonLabel = NuiText.Create("label",m_StencilFontRenderer,new Vector2( 0,30 ),TextHandler.GetString("okMess").ToUpper(),0.5f,Color.white,UIDEPTH.F);
		buttonLabel.parent = button;
		buttonLabel.spacing = -2;
	}

	protected override void Start()
	{
		Create();
		// Nobody listens to onBack here, so the back button would do nothing
		backButtonHidden = true;

		base.Start();
	}
}
