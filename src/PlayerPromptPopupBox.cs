/*
 * Popup with a title and a centred tip paragraph. Start sets TITLE before Create uses it for the
 * title text, and each successful Open writes the tip text through Refresh.
 */
using UnityEngine;
using Dravevia;

public class PlayerPromptPopupBox : PopupBox
{
	public NuiControlRenderer  					m_GothicFontRenderer;
	public NuiControlRenderer					m_StencilFontRenderer;
	public NuiControlRenderer					m_Renderer;

	string								TITLE;

	/// <summary>
	/// Holds the tip paragraph so Refresh can set its text after Create has run.
	/// </summary>
	NuiFlowingText							savedaily;

	void Create()
	{		
		NuiContainer container = NuiContainer.Create("container",new Vector2( 0,0 ));
		container.parent = m_Root;
		
		// Title
		NuiText prompttitle = NuiText.Create("prompttitle",m_GothicFontRenderer,new Vector2( 0,210 ),TITLE,0.55f,Color.white,UIDEPTH.F);
		prompttitle.horizontalAnchor = Nui.HorizontalAnchor.CENTRE;
		prompttitle.spacing = 0;
		prompttitle.parent = container;

		// Info
		NuiFlowingText prompttip = NuiFlowingText.Create("prompttip",m_GothicFontRenderer,new Vector2( 0,80 ),460,string.Empty,0.55f,Color.white,UIDEPTH.F);
		prompttip.horizontalAnchor = Nui.HorizontalAnchor.CENTRE;
		prompttip.alignment = Nui.Alignment.CENTRE;
		prompttip.lineSpacingScale = 0.8f;
		prompttip.characterSpacing = 0f;
		prompttip.parent = container;
		savedaily = prompttip;
	}

	void Refresh()
	{		
		// Runs on every successful Open and overwrites the tip with the same fixed text.
		savedaily.text = "the tip";
	}

	// Use this for initialization
	protected override void Start () 
	{
		TITLE = "hello";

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
	
	public override void Close ()
	{		
		base.Close();
	}
}
