/*
 * Builds a settings page with two overlapping sets of text lines, credit lines and notice lines,
 * under a NuiRoot attached to this object's transform, and keeps it hidden until Open. Open shows
 * the root and sets m_RefreshRequired; the next Update then fills one set from localized strings
 * and blanks the other, choosing credits when SettingsMenu.m_CurrentSubMenu equals 3 and notices
 * otherwise. Close only hides the root, so the texts stay until the next refresh. Start must have
 * run before Open or Close, since both use m_Root.
 */
using UnityEngine;

public class SettingsSubMenuCredits : MonoBehaviour, ISettingsSubMenu
{
	//Called as this class is attached to the view prefab
	private void Start()
	{		
		// Passing base.transform ties the root to this GameObject; every control built later hangs
		// off the container, not directly off the root.
		m_Root = NuiRoot.Create("credits sub menu", base.transform);
		// All control positions in Create are offsets inside this container, which sits at (-180,
		// 140), so moving the container moves the whole page.
		m_Container = NuiContainer.Create("container", new Vector2(-180, 140));
		m_Container.parent = m_Root;
		// Create parents every control to m_Container, so it must run after the container exists
		// and is attached to the root.
		Create();
		
		// Hiding recursively after Create keeps every control just built out of view until Open
		// clears the flag.
		m_Root.hiddenRecursive = true;
	}
	
	//called every frame as we are not derived off of nui control
	private void Update()
	{
		// m_RefreshRequired starts true, so this also runs on the first frame after Start, while
		// the page is still hidden, using whatever SettingsMenu.m_CurrentSubMenu holds then.
		if (m_RefreshRequired == true)
		{
			Refresh();
			m_RefreshRequired = false;
			// Credits and notices share the same container and overlap in place (creditline0 and
			// noticeline1 both sit at y 60, for example), so each branch clears the other set
			// before filling its own.
			if(SettingsMenu.m_CurrentSubMenu == 3)
			{
				m_noticeline1.text = string.Empty;
				m_noticeline2.text = string.Empty;
				m_noticeline3.text = string.Empty;
				m_noticeline4.text = string.Empty;
				m_noticeline5.text = string.Empty;
				m_noticeline6.text = string.Empty;
				m_noticeline7.text = string.Empty;
				m_noticeline8.text = string.Empty;
				m_noticeline9.text = string.Empty;
				m_noticeline10.text = string.Empty;
				
				// The title is a NuiText on the stencil renderer; the body lines below are flowing
				// text on the gothic renderer, each filled from a TextHandler key.
				m_Title.text = Dravevia.TextHandler.GetString("creditsMess");
				m_creditline0.text = Dravevia.TextHandler.GetString("credit0Mess");
				m_creditline1.text = Dravevia.TextHandler.GetString("credit1Mess");
				m_creditline2.text = Dravevia.TextHandler.GetString("credit2Mess");
				m_creditline3.text = Dravevia.TextHandler.GetString("credit3Mess");
				m_creditline4.text = Dravevia.TextHandler.GetString("credit4Mess");
				
				if(Game.isChinese == true)
				{
					float width = m_creditline0.width;//Real credits are wider than the rest so use this as the scale
					// Only for Chinese are credit lines passed through Game.FixEasternWrappingText
					// with the width read from creditline0; Japanese and Korean credits are left
					// as TextHandler returns them.
					m_creditline0.text = Game.FixEasternWrappingText(m_creditline0.text, width);
					m_creditline1.text = Game.FixEasternWrappingText(m_creditline1.text, width);
					m_creditline2.text = Game.FixEasternWrappingText(m_creditline2.text, width);
					m_creditline3.text = Game.FixEasternWrappingText(m_creditline3.text, width);
					m_creditline4.text = Game.FixEasternWrappingText(m_creditline4.text, width);
				}
			}
			else
			{
				m_creditline0.text = string.Empty;
				m_creditline1.text = string.Empty;
				m_creditline2.text = string.Empty;
				m_creditline3.text = string.Empty;
				m_creditline4.text = string.Empty;
				
				
				m_Title.text = Dravevia.TextHandler.GetString("noticesMess");
				m_noticeline1.text = Dravevia.TextHandler.GetString("notices1Mess");
				m_noticeline2.text = Dravevia.TextHandler.GetString("notices2Mess");
				m_noticeline3.text = Dravevia.TextHandler.GetString("notices3Mess");
				m_noticeline4.text = Dravevia.TextHandler.GetString("notices4Mess");
				m_noticeline8.text = Dravevia.TextHandler.GetString("infobar9mess");

				if(Game.isJapanese == true || Game.isChinese == true)
				{
					m_noticeline8.text = string.Empty;
					float width  = m_noticeline1.width;
					m_noticeline1.text = Game.FixEasternWrappingText(m_noticeline1.text, width);
					m_noticeline2.text = Game.FixEasternWrappingText(m_noticeline2.text, width);
					m_noticeline3.text = Game.FixEasternWrappingText(m_noticeline3.text, width);
					m_noticeline4.text = Game.FixEasternWrappingText(m_noticeline4.text, width);
					m_noticeline8.text = Game.FixEasternWrappingText(m_noticeline8.text, width);
				}
							
				// The data version is shown with a "D" prefix, so a dataVersion of 12 displays as
				// "D12".
				m_noticeline7.text = "D" + Game.comp.textFiles.dataVersion;
                string userId = Analytics.instance.userId;
				// A null userId is replaced by an empty string before being assigned to the line.
				m_noticeline10.text = (userId != null) ? userId : string.Empty;
			}
		}
	}
	
	//from ISettingsSubMenu
	public void Open()
	{
		// Showing happens at once, but the text fill waits for the next Update, so for one frame
		// the page can show the texts from the previous refresh.
		m_Root.hiddenRecursive = false;
		m_RefreshRequired = true;
	}
	
	//from ISettingsSubMenu
	public void Close()
	{
		// Only hides the page; the texts filled by the last refresh stay in the controls.
		m_Root.hiddenRecursive = true;
	}
	
	private void Create()
	{		
		// 675 is the wrap width given to every flowing-text line, both credits and notices.
		float stencilwidths = 675.0f;
	
		// The title is centered through the middle anchor at y 114, above the body lines, with a
		// tighter letter spacing of -4.
		m_Title = NuiText.Create("title", m_StencilTextRenderer, new Vector2(0.0f, 114.0f), string.Empty, 0.6f, Color.white, Dravevia.UIDEPTH.G);
		m_Title.parent = m_Container;
		m_Title.spacing = -4.0f;
		m_Title.horizontalAnchor = Nui.HorizontalAnchor.Middle;
		
		// lineSpacingMult becomes 1.0 for Japanese, Korean or Chinese, but only noticeline1 and
		// noticeline4 use it; every other line keeps 0.8.
		float lineSpacingMult = 0.8f;
		if(Game.isJapanese == true || Game.isKorean == true || Game.isChinese == true)
		{
			lineSpacingMult = 1.0f;
		}
		
		//credits screen
		m_creditline0 = NuiFlowingText.Create("creditline0", m_GothicTextRenderer, new Vector2(0.0f, 60.0f), stencilwidths, string.Empty, 0.525f, Color.white, Dravevia.UIDEPTH.G);
		// Credit lines run from y 60 down to y -248 within the container; creditline2 and
		// creditline4 use the smaller 0.45 scale, the rest use 0.525.
		m_creditline0.parent = m_Container;
		m_creditline0.characterSpacing = -3.0f;
		m_creditline0.horizontalAnchor = Nui.HorizontalAnchor.Middle;
		m_creditline0.lineSpacingScale = 0.8f;
		m_creditline0.alignment = Nui.Alignment.Left;
		m_creditline1 = NuiFlowingText.Create("creditline1", m_GothicTextRenderer, new Vector2(0.0f, 0.0f), stencilwidths, string.Empty, 0.525f, Color.white, Dravevia.UIDEPTH.G);
		m_creditline1.parent = m_Container;
		m_creditline1.characterSpacing = -3.0f;
		m_creditline1.horizontalAnchor = Nui.HorizontalAnchor.Middle;
		m_creditline1.lineSpacingScale = 0.8f;
		m_creditline1.alignment = Nui.Alignment.Left;
		m_creditline2 = NuiFlowingText.Create("creditline2", m_GothicTextRenderer, new Vector2(0.0f, -88.0f), stencilwidths, string.Empty, 0.45f, Color.white, Dravevia.UIDEPTH.G);
		m_creditline2.parent = m_Container;
		m_creditline2.characterSpacing = -3.0f;
		m_creditline2.horizontalAnchor = Nui.HorizontalAnchor.Middle;
		m_creditline2.lineSpacingScale = 0.8f;
		m_creditline2.alignment = Nui.Alignment.Left;
		m_creditline3 = NuiFlowingText.Create("creditline3", m_GothicTextRenderer, new Vector2(0.0f, -208.0f), stencilwidths, string.Empty, 0.525f, Color.white, Dravevia.UIDEPTH.G);
		m_creditline3.parent = m_Container;
		m_creditline3.characterSpacing = -3.0f;
		m_creditline3.horizontalAnchor = Nui.HorizontalAnchor.Middle;
		m_creditline3.lineSpacingScale = 0.8f;
		m_creditline3.alignment = Nui.Alignment.Left;
		m_creditline4 = NuiFlowingText.Create("creditline4", m_GothicTextRenderer, new Vector2(0.0f, -248.0f), stencilwidths, string.Empty, 0.45f, Color.white, Dravevia.UIDEPTH.G);
		m_creditline4.parent = m_Container;
		m_creditline4.characterSpacing = -3.0f;
		m_creditline4.horizontalAnchor = Nui.HorizontalAnchor.Middle;
		m_creditline4.lineSpacingScale = 0.8f;
		m_creditline4.alignment = Nui.Alignment.Left;
		
		
		//notices screen
		float fontsize = 0.525f;
		// With the alternate font the main notice lines drop from 0.525 to 0.475 scale; the footer
		// lines below get the same 0.05 reduction, from 0.475 to 0.425.
		if(Game.UsingAlternateFont() == true)
		{
			fontsize = 0.475f;
		}
		m_noticeline1 = NuiFlowingText.Create("noticeline1", m_GothicTextRenderer, new Vector2(0.0f, 60.0f), stencilwidths, string.Empty, fontsize, Color.white, Dravevia.UIDEPTH.G);
		m_noticeline1.parent = m_Container;
		m_noticeline1.characterSpacing = -3.0f;
		m_noticeline1.horizontalAnchor = Nui.HorizontalAnchor.Middle;
		m_noticeline1.lineSpacingScale = lineSpacingMult;
		m_noticeline1.alignment = Nui.Alignment.Left;
		m_noticeline2 = NuiFlowingText.Create("noticeline2", m_GothicTextRenderer, new Vector2(0.0f, -85.0f), stencilwidths, string.Empty, fontsize, Color.white, Dravevia.UIDEPTH.G);
		m_noticeline2.parent = m_Container;
		m_noticeline2.characterSpacing = -3.0f;
		m_noticeline2.horizontalAnchor = Nui.HorizontalAnchor.Middle;
		m_noticeline2.lineSpacingScale = 0.8f;
		m_noticeline2.alignment = Nui.Alignment.Left;
		m_noticeline3 = NuiFlowingText.Create("noticeline3", m_GothicTextRenderer, new Vector2(0.0f, -140.0f), stencilwidths, string.Empty, fontsize, Color.white, Dravevia.UIDEPTH.G);
		m_noticeline3.parent = m_Container;
		m_noticeline3.characterSpacing = -3.0f;
		m_noticeline3.horizontalAnchor = Nui.HorizontalAnchor.Middle;
		m_noticeline3.lineSpacingScale = 0.8f;
		m_noticeline3.alignment = Nui.Alignment.Left;
		m_noticeline4 = NuiFlowingText.Create("noticeline4", m_GothicTextRenderer, new Vector2(0.0f, -195.0f), stencilwidths, string.Empty, fontsize, Color.white, Dravevia.UIDEPTH.G);
		m_noticeline4.parent = m_Container;
		m_noticeline4.characterSpacing = -3.0f;
		m_noticeline4.horizontalAnchor = Nui.HorizontalAnchor.Middle;
		m_noticeline4.lineSpacingScale = lineSpacingMult;
		m_noticeline4.alignment = Nui.Alignment.Left;
		m_noticeline8 = NuiFlowingText.Create("noticeline8", m_GothicTextRenderer, new Vector2(0.0f, -285.0f), stencilwidths, string.Empty, fontsize, Color.white, Dravevia.UIDEPTH.G);
		m_noticeline8.parent = m_Container;
		m_noticeline8.characterSpacing = -2.0f;
		m_noticeline8.horizontalAnchor = Nui.HorizontalAnchor.Middle;
		m_noticeline8.lineSpacingScale = 0.8f;
		m_noticeline8.alignment = Nui.Alignment.Left;
		
		// The footer lines form a grid starting at (0, -400), with columns at x 0 and x 200 and
		// rows stepping down by 34: noticeline5 sits at (0, -400), noticeline6 at (200, -400),
		// noticeline7 at (200, -434) and noticeline9 at (0, -434).
		float xPosition3Pos = 0.0f;
		float xPosition2Pos = 200.0f;
		float yPosition = -400.0f;
		float yPositionDelta = -34.0f;
		fontsize = 0.475f;
		if(Game.UsingAlternateFont() == true)
		{
			fontsize = 0.425f;
		}
		m_noticeline5 = NuiFlowingText.Create("noticeline5", m_GothicTextRenderer, new Vector2(xPosition3Pos, yPosition), stencilwidths, string.Empty, fontsize, Color.white, Dravevia.UIDEPTH.G);
		m_noticeline5.parent = m_Container;
		m_noticeline5.characterSpacing = -3.0f;
		m_noticeline5.horizontalAnchor = Nui.HorizontalAnchor.Middle;
		m_noticeline5.lineSpacingScale = 0.8f;
		m_noticeline5.alignment = Nui.Alignment.Left;
		m_noticeline6 = NuiFlowingText.Create("noticeline6", m_GothicTextRenderer, new Vector2((xPosition3Pos + xPosition2Pos), yPosition), stencilwidths, string.Empty, fontsize, Color.white, Dravevia.UIDEPTH.G);
		m_noticeline6.parent = m_Container;
		m_noticeline6.characterSpacing = -3.0f;
		m_noticeline6.horizontalAnchor = Nui.HorizontalAnchor.Middle;
		m_noticeline6.lineSpacingScale = 0.8f;
		m_noticeline6.alignment = Nui.Alignment.Left;		
		m_noticeline7 = NuiFlowingText.Create("noticeline7", m_GothicTextRenderer, new Vector2((xPosition3Pos + xPosition2Pos), (yPosition + yPositionDelta)), stencilwidths, string.Empty, fontsize, Color.white, Dravevia.UIDEPTH.G);
		m_noticeline7.parent = m_Container;
		m_noticeline7.characterSpacing = -3.0f;
		m_noticeline7.horizontalAnchor = Nui.HorizontalAnchor.Middle;
		m_noticeline7.lineSpacingScale = 0.8f;
		m_noticeline7.alignment = Nui.Alignment.Left;		
		m_noticeline9 = NuiFlowingText.Create("noticeline9", m_GothicTextRenderer, new Vector2(xPosition3Pos, (yPosition + yPositionDelta)), stencilwidths, string.Empty, fontsize, Color.white, Dravevia.UIDEPTH.G);
		m_noticeline9.parent = m_Container;
		m_noticeline9.characterSpacing = -3.0f;
		m_noticeline9.horizontalAnchor = Nui.HorizontalAnchor.Middle;
		m_noticeline9.lineSpacingScale = 0.8f;
		m_noticeline9.alignment = Nui.Alignment.Left;		
		// Two steps down gives y -468, a third row in the left column under noticeline9.
		m_noticeline10 = NuiFlowingText.Create("m_noticeline10", m_GothicTextRenderer, new Vector2(xPosition3Pos, (yPosition + 2.0f*yPositionDelta)), stencilwidths, string.Empty, fontsize, Color.white, Dravevia.UIDEPTH.G);
		m_noticeline10.parent = m_Container;		
		m_noticeline10.characterSpacing = -3.0f;
		m_noticeline10.horizontalAnchor = Nui.HorizontalAnchor.Middle;
		m_noticeline10.lineSpacingScale = 0.8f;
		m_noticeline10.alignment = Nui.Alignment.Left;		
	}	
	
	private void Refresh()
	{
	}

	private NuiRoot m_Root;
	private NuiContainer m_Container;
	/// <summary>
	/// Both renderers are public so they can be assigned on the component; Create passes them to
	/// every control it builds during Start, the stencil one for the title and the gothic one for
	/// all body lines.
	/// </summary>
	public NuiControlRenderer m_StencilTextRenderer;
	public NuiControlRenderer m_GothicTextRenderer;
	private NuiText m_Title;	
	private NuiFlowingText m_creditline0;
	private NuiFlowingText m_creditline1;
	private NuiFlowingText m_creditline2;
	private NuiFlowingText m_creditline3;
	private NuiFlowingText m_creditline4;
	/// <summary>
	/// Starts true so the first Update fills the page; Open sets it again, and Update clears it
	/// after each fill.
	/// </summary>
	private bool m_RefreshRequired = true;
	private NuiFlowingText m_noticeline1;
	private NuiFlowingText m_noticeline2;
	private NuiFlowingText m_noticeline3;
	private NuiFlowingText m_noticeline4;
	private NuiFlowingText m_noticeline5;
	private NuiFlowingText m_noticeline6;
	private NuiFlowingText m_noticeline7;
	private NuiFlowingText m_noticeline8;
	private NuiFlowingText m_noticeline9;
	private NuiFlowingText m_noticeline10;
}
