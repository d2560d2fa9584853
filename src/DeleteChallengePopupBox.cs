using UnityEngine;
using Dravevia;

/// <summary>
/// Asks before conceding a friend challenge. OK marks the challenge selected by the friend
/// challenges page as pending delete (the friend then accepts the removal); back closes.
/// </summary>
public class DeleteChallengePopupBox : PopupBox
{
	public NuiControlRenderer m_GothicFontRenderer;
	public NuiControlRenderer m_StencilFontRenderer;
	public NuiControlRenderer m_Renderer;

	void Create()
	{
		NuiContainer container = NuiContainer.Create("container", new Vector2(0, 0));
		container.parent = m_Root;

		NuiText title = NuiText.Create("title", m_StencilFontRenderer, new Vector2(0, 180), TextHandler.GetString("concedeMess").ToUpper(), 0.6f, Color.white, UIDEPTH.F);
		title.horizontalAnchor = Nui.HorizontalAnchor.CENTRE;
		title.spacing = -2;
		title.parent = container;

		NuiFlowingText question = NuiFlowingText.Create("question", m_GothicFontRenderer, new Vector2(0, 120), 400, TextHandler.GetString("concedequestionMess").ToUpper(), 0.55f, Color.white, UIDEPTH.F);
		question.horizontalAnchor = Nui.HorizontalAnchor.CENTRE;
		question.alignment = Nui.Alignment.CENTRE;
		question.characterSpacing = -3;
		question.parent = container;

		NuiButton button = NuiButton.Create("button", m_Renderer, new Vector2(0, -40), "GreenButton_Normal.png", "GreenButton_Pressed.png", UIDEPTH.G);
		button.parent = container;
		button.onTouchEnded += delegate(NuiButton sender, CustomTouch touch)
		{
			UIAudio.comp.Play(UIAudio.Clip.DefaultSelect);
			Close();
			FriendChallengesMenuPage.setChallengetoPendingDelete();
		};

		NuiText label = NuiText.Create("label", m_StencilFontRenderer, new Vector2(0, 30), TextHandler.GetString("okMess").ToUpper(), 0.6f, Color.white, UIDEPTH.F);
		label.spacing = -2;
		label.parent = button;
	}

	protected override void Start()
	{
		// The page that opens this popup does not listen for back, so it closes itself.
		onBack += Close;
		Create();
		base.Start();
	}
}
