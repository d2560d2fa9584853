/*
 * Explains one vehicle property with an icon and a localised paragraph under a fixed title. Start
 * loads the title text before Create uses it. Create builds the controls, including a
 * multi-picture whose seven textures are chosen by index. Open(index, isSpecial) clears the
 * attention flag for vehicle properties, stores the choice and opens the base popup, and then
 * Refresh fills the paragraph and picks the icon.
 */
using UnityEngine;
using Dravevia;

public class PartPropertiesInfoPopup : PopupBox
{
	public NuiControlRenderer  					m_GothicFontRenderer;
	public NuiControlRenderer					m_StencilFontRenderer;
	public NuiControlRenderer					m_Renderer;	
	
	string								TITLE;
	
	private NuiFlowingText							m_Title;
	private NuiFlowingText							m_Info;
	private NuiMultiPicture							m_Icon;

	/// <summary>
	/// Property index from 0 to 6; it selects both the info text and the icon texture, so the key
	/// switch and the icon list must keep the same order.
	/// </summary>
	private int											m_Index;
	/// <summary>
	/// When true, Refresh ignores m_Index and shows the special text and icon.
	/// </summary>
	private bool										m_IsSpecial;

	void Create()
	{
		NuiContainer container = NuiContainer.Create("container",new Vector2( 0,0 ));
		container.parent = m_Root;
		
		// Title
		m_Title = NuiFlowingText.Create("title",m_StencilFontRenderer,new Vector2( 0,220 ),480,TITLE,0.52f,Color.white,UIDEPTH.G);
		m_Title.horizontalAnchor = Nui.HorizontalAnchor.CENTRE;
		m_Title.alignment 		= Nui.Alignment.CENTRE;
		m_Title.lineSpacingScale = 0.8f;
		m_Title.characterSpacing = 0f;
		m_Title.parent = container;
		
		// Info
		float textScale = 0.45f;
		// Alternate fonts get a slightly smaller info text scale, 0.425 instead of 0.45.
		if ( Game.UsingAlternateFont() )
		{
			textScale = 0.425f;
		}

		m_Info = NuiFlowingText.Create("info",m_GothicFontRenderer,new Vector2( 0,80 ),480,string.Empty,textScale,Color.white,UIDEPTH.G);
		m_Info.horizontalAnchor = Nui.HorizontalAnchor.CENTRE;
		m_Info.alignment = Nui.Alignment.CENTRE;
		m_Info.lineSpacingScale = 0.8f;

		// Line spacing is widened to 1.1 for Japanese and Chinese and to 1.0 for Korean; other
		// languages keep 0.8.
		if(Game.isJapanese)
		{
			m_Info.lineSpacingScale = 1.1f;
		}
		
		if(Game.isChinese)
		{
			m_Info.lineSpacingScale = 1.1f;
		}

		if(Game.isKorean)
		{
			m_Info.lineSpacingScale = 1.0f;
		}

		m_Info.characterSpacing = 0f;
		m_Info.parent = container;

		// Icon
		string[] 	icons = new string[]{										
												"Icon_GaragePower_Normal.png",
												"Icon_GarageGrip_Normal.png",
												"Icon_GarageAerodynamics_Normal.png",											
												"Icon_GarageBrakes_Normal.png",										 
												"Icon_GarageWeight_Normal.png",	
												"Icon_GarageViewerAppeal_Normal.png",															
												"Icon_ActivationButton_Normal.png"};
		
		m_Icon = NuiMultiPicture.Create("icon",m_Renderer, new Vector2( 0,110 ), icons ,UIDEPTH.F );
		m_Icon.horizontalAnchor = Nui.HorizontalAnchor.CENTRE;
		m_Icon.parent = container;
	}
	
	void Refresh()
	{
		if(m_IsSpecial)
		{
			m_Info.text = TextHandler.GetString("specialinfoMess");
			// Special entries always show the activation icon at index 6.
			m_Icon.textureIndex = 6;
		}
		else
		{
			// An index outside 0 to 6 matches no case and keeps the previous info text.
			switch ( m_Index )
			{
			case 0:	m_Info.text = TextHandler.GetString("powerinfoMess");break;
			case 1:	m_Info.text = TextHandler.GetString("gripinfoMess");break;
			case 2:	m_Info.text = TextHandler.GetString("draginfoMess");break;
			case 3:	m_Info.text = TextHandler.GetString("brakeinfoMess");break;
			case 4:	m_Info.text = TextHandler.GetString("weightinfoMess");break;
			case 5:	m_Info.text = TextHandler.GetString("viewerappealinfoMess");break;
			case 6:	m_Info.text = TextHandler.GetString("specialinfoMess");break;
			}

			// Rewrapping happens only on this non-special path, so the special text is not
			// rewrapped for Japanese or Chinese.
			if(Game.isJapanese || Game.isChinese)
			{
				m_Info.text = Game.FixEasternWrappingText(m_Info.text, m_Info.width);
			}

			m_Icon.textureIndex = m_Index;
		}
	}
	
	// Use this for initialization
	protected override void Start () 
	{
		TITLE = TextHandler.GetString("vehiclepropertiesMess");
		
		Create();
		
		base.Start();
	}
	
	public void Open ( int index, bool isSpecial ) 
	{
		
		PlayerProgress.SetDrawAttentionToVehicleProperties(false);

		m_Index = index;
		m_IsSpecial = isSpecial;

		base.Open();
		
		Refresh();
	}
	
	
	
	public override void Close ()
	{
		
		base.Close();
	}
	
	
}
