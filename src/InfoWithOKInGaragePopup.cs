/*
 * Shows one or two pages of text with a single OK button that steps through them. Open stores the
 * texts and resets the page. Each tap advances m_ScreenOn and either refreshes the text or closes
 * once the count reaches m_NumScreens.
 */
using Dravevia;
using UnityEngine;

public class InfoWithOKInGaragePopup : PopupBox
{
	public NuiControlRenderer m_GothicFontRenderer;
	public NuiControlRenderer m_StencilFontRenderer;
	public NuiControlRenderer m_Renderer;
	public NuiControlRenderer m_ButtonRenderer;

	NuiButton m_Button;
	NuiFlowingText m_Info;
	int m_ScreenOn;
	int m_NumScreens = 1;
	string m_Text1 = string.Empty;
	string m_Text2 = string.Empty;

	void Create ()
	{
		NuiContainer container = NuiContainer.Create("container", new Vector2(0,0));
		container.parent = m_Root;
		
		float scale = 0.55f;
		
		if(Game.isKorean)
		{
			scale = 0.5f;
		}

		m_Info = NuiFlowingText.Create("info",
		                               m_GothicFontRenderer, new Vector2(0,180), 480,
		                               "", 
		                               scale, Color.white, UIDEPTH.G);
		m_Info.horizontalAnchor = Nui.HorizontalAnchor.MIDDLE;
		m_Info.alignment = Nui.Alignment.FIRST_LINE_CENTER;
		m_Info.lineSpacingScale = 0.8f;
		m_Info.characterSpacing = 0;
		m_Info.parent = container;

		if(Game.isJapanese || Game.isKorean || Game.isChinese)
		{
			m_Info.lineSpacingScale = 1f;
		}
		
		m_Button = NuiButton.Create("button", m_ButtonRenderer, new Vector2(0, -160), "GreenButton_Normal.png", "GreenButton_Pressed.png", UIDEPTH.G);
		
		m_Button.parent = container;
		
		m_Button.onTouchEnded += delegate(NuiButton a, CustomTouch b)
		{
			UIAudio.comp.Play(UIAudio.Clip.DefaultSelect);
			
			// Example with two screens: the first tap moves to page 1 and shows text2, and the
			// second reaches 2 and closes. With one screen the first tap closes.
			++m_ScreenOn;
			
			if(m_ScreenOn == m_NumScreens)
			{
				Close();
			}
			else
			{
				Refresh();
			}
		};
		
		string str = TextHandler.GetString("okMess").ToUpper();
		NuiText label = NuiText.Create("label", m_StencilFontRenderer, new Vector2(0,30), str, 0.5f, Color.white, UIDEPTH.F);
		label.parent = m_Button;
		label.spacing = -2;
	}

	/// <summary>
	/// Only pages 0 and 1 have text. Any later page keeps the text already shown, rewrapped again
	/// for Japanese and Chinese.
	/// </summary>
	void Refresh ()
	{
		if(m_ScreenOn == 0)
		{
			m_Info.text = m_Text1;
		}
		
		if(m_ScreenOn == 1)
		{
			m_Info.text = m_Text2;
		}
		
		if(Game.isJapanese || Game.isChinese)
		{
			float width  = m_Info.width;
			
			m_Info.text = Game.FixEasternWrappingText(m_Info.text, width);
		}
	}

	protected override void Start ()
	{
		Create();
		base.Start();
	}
	
	/// <summary>
	/// The page is reset after base.Open, so each opening starts on text1.
	/// </summary>
	public void Open (int numscreens, string text1, string text2)
	{
		m_NumScreens = numscreens;
		m_Text1 = text1;
		m_Text2 = text2;
		
		base.Open();
		
		m_ScreenOn = 0;
		Refresh();
	}
	
	public override void Close()
	{
		base.Close();
	}

}
