/*
 * Shows which player level unlocks a locked car part type, with a title naming the part and an
 * info line built from localised pieces around the level number. Create builds both text controls
 * under m_Root at Start. Open(type) stores the part type, opens the base popup and then calls
 * Refresh, which rewrites both texts from that stored type.
 */
using UnityEngine;
using Dravevia;

public class LockedCarPartsInfoPopup : PopupBox
{
	public NuiControlRenderer  					m_GothicFontRenderer;
	public NuiControlRenderer					m_StencilFontRenderer;
	public NuiControlRenderer					m_Renderer;	
	
	private NuiFlowingText							m_Title;
	private NuiFlowingText							m_Info;
	
	/// <summary>
	/// Part type on show; Open sets it before Refresh reads it.
	/// </summary>
	CarPartData.carpartType						m_Type;
	
	void Create()
	{
		NuiContainer container = NuiContainer.Create("container",new Vector2( 0,0 ));
		container.parent = m_Root;
		
	
		// Title
		m_Title = NuiFlowingText.Create("title",m_StencilFontRenderer,new Vector2( 0,200 ),480,string.Empty,0.65f,Color.white,UIDEPTH.G);
		m_Title.horizontalAnchor = Nui.HorizontalAnchor.CENTRE;
		m_Title.alignment 		= Nui.Alignment.CENTRE;
		m_Title.lineSpacingScale = 0.8f;
		m_Title.characterSpacing = 0f;
		m_Title.parent = container;
		
		// Info
		m_Info = NuiFlowingText.Create("info",m_GothicFontRenderer,new Vector2( 0,80 ),480,string.Empty,0.55f,Color.white,UIDEPTH.G);
		m_Info.horizontalAnchor = Nui.HorizontalAnchor.CENTRE;
		m_Info.alignment = Nui.Alignment.CENTRE;
		m_Info.lineSpacingScale = 0.8f;
		m_Info.characterSpacing = 0f;
		m_Info.parent = container;
	}
	
	void Refresh()
	{
		// A type not listed in this switch leaves the title with whatever text it held before.
		switch ( m_Type )
		{
		case CarPartData.carpartType.T_Chassis:
			m_Title.text = TextHandler.GetString("chassisMess").ToUpper();;
			break;
		case CarPartData.carpartType.T_Engine:
			m_Title.text = TextHandler.GetString("engineMess").ToUpper();
			break;
		case CarPartData.carpartType.T_Tyres:
			m_Title.text = TextHandler.GetString("wheelsMess").ToUpper();
			break;
		case CarPartData.carpartType.T_Brakes:
			m_Title.text = TextHandler .GetString("brakesMess").ToUpper();
			break;
		case CarPartData.carpartType.T_Roof:
			m_Title.text = TextHandler.GetString("roofMess").ToUpper();
			break;
		case CarPartData.carpartType.T_Rear:
			m_Title.text = TextHandler.GetString("rearMess").ToUpper();
			break;
		case CarPartData.carpartType.T_Front:
			m_Title.text = TextHandler.GetString("frontMess").ToUpper();
			break;
		case CarPartData.carpartType.T_Sides:
			m_Title.text = TextHandler.GetString("sidesMess").ToUpper();
			break;
		}
		
		string info = TextHandler.GetString("reachxplevelMess");
		
		// The stored opening level is shown plus one; for example, a stored 4 shows as level 5
		// between the two localised phrases.
		int level = PlayerProgress.GetOpenedOnLevel(m_Type) + 1;
		
		info += " "+level+" ";
		
		info += TextHandler.GetString("toopenthisoptionMess");
		
		// The whole assembled sentence, number included, is upper-cased in one step, so the two
		// fragments need no casing of their own.
		m_Info.text = info.ToUpper();
		
	}
	
	// Use this for initialization
	protected override void Start () 
	{
		Create();
		
		base.Start();
	}
	
	public void Open ( CarPartData.carpartType type ) 
	{
		m_Type = type;
		
		base.Open();
		
		Refresh();
	}
		
	public override void Close ()
	{		
		base.Close();
	}
	
	
}
