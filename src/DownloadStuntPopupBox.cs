using UnityEngine;
using Dravevia;

/// <summary>
/// Notice shown while a stunt is downloading: a title, a please-wait line and a spinner. It has no
/// back button; the owner closes it when the download ends.
/// </summary>
public class DownloadStuntPopupBox : PopupBox
{
	public NuiControlRenderer m_GothicFontRenderer;
	public NuiControlRenderer m_StencilFontRenderer;
	public NuiControlRenderer m_Renderer;

	private NuiPicture m_Spinner;

	void Create()
	{
		NuiContainer container = NuiContainer.Create("container", new Vector2(0, 0));
		container.parent = m_Root;

		NuiText title = NuiText.Create("title", m_StencilFontRenderer, new Vector2(0, 200), TextHandler.GetString("loadingMess").ToUpper(), 0.6f, Color.white, UIDEPTH.F);
		title.horizontalAnchor = Nui.HorizontalAnchor.CENTRE;
		title.spacing = -2;
		title.parent = container;

		NuiFlowingText message = NuiFlowingText.Create("message", m_GothicFontRenderer, new Vector2(0, 110), 450, TextHandler.GetString("pleasewaitMess"), 0.5f, Color.white, UIDEPTH.F);
		message.horizontalAnchor = Nui.HorizontalAnchor.CENTRE;
		message.alignment = Nui.Alignment.CENTRE;
		message.characterSpacing = -3;
		message.parent = container;

		m_Spinner = NuiPicture.Create("spinner", m_Renderer, new Vector2(0, -90), "ActivitySpiner_Normal.png", UIDEPTH.F);
		m_Spinner.parent = container;
	}

	protected override void Start()
	{
		backButtonHidden = true;
		Create();
		base.Start();
	}

	void Update()
	{
		// Turns in 30 degree steps, as the other spinners do.
		if (!m_Root.hidden)
		{
			m_Spinner.localRotation = m_Spinner.localRotation - 30f;
		}
	}
}
