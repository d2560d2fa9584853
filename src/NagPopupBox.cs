/*
 * Shows an update prompt with a picture, a title, two message paragraphs and a button that opens a
 * store page. Start reads the title text first, because Create passes TITLE into the title
 * control. Create then builds everything under m_Root, and the base Start runs last. Each
 * successful Open reloads both messages and reflows the first one for Japanese and Chinese.
 */
using UnityEngine;

using System.IO;
using Dravevia;	

public class NagPopupBox : PopupBox 
{
	public NuiControlRenderer  					m_GothicFontRenderer;
	public NuiControlRenderer					m_StencilFontRenderer;
	public NuiControlRenderer					m_Renderer;	
	public NuiControlRenderer					m_ButtonRenderer;	

	/// <summary>
	/// Localised title; Start fills it before Create reads it.
	/// </summary>
	string						TITLE;

	private NuiFlowingText							m_Title;
	private NuiFlowingText							m_Message1;
	private NuiFlowingText							m_Message2;

	void Create()
	{
		NuiContainer container = NuiContainer.Create("container",new Vector2( 0,0 ));
		container.parent = m_Root;

		// Stig
		NuiPicture stig = NuiPicture.Create("stig",m_Renderer, new Vector2( -265, -50 ),"TheStig_A_Normal.png",UIDEPTH.G);
		stig.parent = container;

		NuiContainer textContainer = NuiContainer.Create("text",new Vector2( 0,210 ));
		textContainer.parent = container;

		// Title
		m_Title = NuiFlowingText.Create("title",m_StencilFontRenderer,new Vector2( 0,0 ),400,TITLE,0.55f,Color.white,UIDEPTH.F);
		m_Title.horizontalAnchor = Nui.HorizontalAnchor.CENTRE;
		m_Title.characterSpacing = -3;
		m_Title.lineSpacingScale = 0.8f;
		m_Title.parent = textContainer;

		// Message 1
		m_Message1 = NuiFlowingText.Create("msg1",m_GothicFontRenderer,new Vector2( 0,-130 ),400,string.Empty,0.45f,Color.white,UIDEPTH.F);
		m_Message1.horizontalAnchor = Nui.HorizontalAnchor.CENTRE;
		m_Message1.characterSpacing = -3;
		m_Message1.lineSpacingScale = 0.8f;
		m_Message1.parent = textContainer;

		// Japanese, Korean and Chinese get full line spacing on the first message instead of 0.8;
		// the second message keeps 0.8.
		if (Game.isJapanese || Game.isKorean || Game.isChinese)
		{
			m_Message1.lineSpacingScale = 1.0f;
		}

		// Message 2
		m_Message2 = NuiFlowingText.Create("msg2",m_GothicFontRenderer,new Vector2( 0,-240 ),400,string.Empty,0.45f,Color.white,UIDEPTH.F);
		m_Message2.horizontalAnchor = Nui.HorizontalAnchor.CENTRE;
		m_Message2.characterSpacing = -3;
		m_Message2.lineSpacingScale = 0.8f;
		m_Message2.parent = textContainer;

		// Button
		NuiButton button = NuiButton.Create("button",m_ButtonRenderer,new Vector2( 0,-160 ),"GreenButton_Normal.png","GreenButton_Pressed.png",UIDEPTH.G);
		button.parent = container;
		button.onTouchEnded += delegate( NuiButton sender, CustomTouch touch ) {
			UIAudio.comp.Play(UIAudio.Clip.DefaultSelect);

			// Pro and free builds read their store URL from different config keys.
			string storeID = (Game.isPro) ? "iTunesURL.Pro" : "iTunesURL.Free";
			string url = ConfigHandler.GetString(storeID);

			Dev.Log(url);
			// If the configured URL is empty, the tap does nothing beyond the sound and the log.
			if( url.Length > 0 )
			{
				Application.OpenURL(url);
			}
		};

		string str = TextHandler.GetString("updatenowMess").ToUpper();
		NuiText buttonLabel = NuiText.Create("label",m_StencilFontRenderer,new Vector2( 0,30 ),str,0.5f,Color.white,UIDEPTH.F);
		buttonLabel.parent = button;
		buttonLabel.spacing = -2;
	}

	void Refresh()
	{
		m_Message1.text = TextHandler.GetString("update1Mess");

		// Only Japanese and Chinese text is rewrapped to the control width; Korean keeps the
		// default wrapping here.
		if(Game.isJapanese || Game.isChinese)
		{
			float width = m_Message1.width;

			m_Message1.text = Game.FixEasternWrappingText(m_Message1.text, width);
		}

		// The second message is not rewrapped for any language.
		m_Message2.text = TextHandler.GetString("update2Mess");
	}
	
	// Use this for initialization
	protected override void Start () 
	{
		TITLE = TextHandler.GetString("newupdateavailableMess");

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
