/*
 * Shows a result popup with up to three centred lines of text and a trophy picture chosen from the
 * latest outcome. Create builds the text controls and both trophies once. Each successful Open
 * runs Refresh, which hides both trophies, fills the lines for the first case that applies and
 * reveals at most one trophy.
 */
using UnityEngine;
using Dravevia;
using Nui;

public class WonAMedalPopupBox : PopupBox
{
	public NuiControlRenderer m_GothicFontRenderer;
	public NuiControlRenderer m_StencilFontRenderer;
	public NuiControlRenderer m_Renderer;
	NuiPicture m_SilverIcon;
	NuiPicture m_GoldIcon;
	NuiFlowingText m_mess1;
	NuiFlowingText m_mess2;
	NuiFlowingText m_mess3;

	void Create()
	{
		NuiContainer container = NuiContainer.Create("container", new Vector2(0, 0));
		container.parent = m_Root;
		
		// The lines start empty; Refresh sets their text on every open.
		m_mess1 = NuiFlowingText.Create("mess1", m_GothicFontRenderer, new Vector2(0, 120), 450, string.Empty, 0.55f, Color.white, UIDEPTH.F);
		m_mess1.horizontalAnchor = Nui.HorizontalAnchor.CENTER;
		m_mess1.characterSpacing = -3;
		m_mess1.lineSpacingScale = 0.8f;
		m_mess1.parent = container;
		
		m_mess2 = NuiFlowingText.Create("mess2", m_GothicFontRenderer, new Vector2(0, 20), 450, string.Empty, 0.55f, Color.white, UIDEPTH.F);
		m_mess2.horizontalAnchor = Nui.HorizontalAnchor.CENTER;
		m_mess2.characterSpacing = -3;
		m_mess2.lineSpacingScale = 0.8f;
		m_mess2.parent = container;		

		m_mess3 = NuiFlowingText.Create("mess3", m_GothicFontRenderer, new Vector2(0, -80),450, string.Empty, 0.55f, Color.white, UIDEPTH.F);
		m_mess3.horizontalAnchor = Nui.HorizontalAnchor.CENTER;
		m_mess3.characterSpacing = -3;
		m_mess3.lineSpacingScale = 0.8f;
		m_mess3.parent = container;
		
		// Both trophies share one position, and Refresh keeps at most one of them visible.
		m_SilverIcon = NuiPicture.Create("silvericon", m_Renderer, new Vector2(0, 240), "TrophySilverLarge_Normal.png", UIDEPTH.G);
		m_SilverIcon.parent = container;
		m_GoldIcon = NuiPicture.Create("goldicon", m_Renderer, new Vector2(0, 240), "TrophyGoldLarge_Normal.png", UIDEPTH.G);
		m_GoldIcon.parent = container;
	}
	
	void Refresh()
	{
		m_SilverIcon.hidden = true;
		m_GoldIcon.hidden = true;
		// Cases are checked in order: goal mode, then gold, then silver, otherwise a plain success
		// line. A gold result therefore wins over silver when both flags are set.
		if(Game.comp.IsPlayingGoal())
		{
			m_mess1.text = string.Empty;
			m_mess2.text = Dravevia.TextHandler.GetString("goalbeatenMess");
			m_mess3.text = string.Empty;
		}
		else if(StuntRewards.haveyoujustBeatenGold)
		{
			m_mess1.text = Dravevia.TextHandler.GetString("goldreward1Mess");
			m_mess2.text = Dravevia.TextHandler.GetString("goldreward2Mess");
			m_mess3.text = Dravevia.TextHandler.GetString("goldreward3Mess");
			m_GoldIcon.hidden = false;
		}
		else if(StuntRewards.haveyoujustBeatenSilver)
		{
			m_mess1.text = Dravevia.TextHandler.GetString("silverreward1Mess");
			m_mess2.text = Dravevia.TextHandler.GetString("silverreward2Mess");
			m_mess3.text = Dravevia.TextHandler.GetString("silverreward3Mess");
			m_SilverIcon.hidden = false;
		}
		else
		{
			m_mess1.text = string.Empty;
			m_mess2.text = Dravevia.TextHandler.GetString("successMess");
			m_mess3.text = string.Empty;
		}
		
		// Wrapping is applied after this open's texts are set, including lines that are empty.
		if(Game.isJapanese || Game.isChinese)
		{ 
			var lengthNeeded = m_mess1.width ;
			m_mess1.text = Game.FixEasternWrappingText(m_mess1.text,lengthNeeded);
			lengthNeeded = m_mess2.width ;
			m_mess2.text = Game.FixEasternWrappingText(m_mess2.text,lengthNeeded);
			lengthNeeded = m_mess3.width ;
			m_mess3.text = Game.FixEasternWrappingText(m_mess3.text,lengthNeeded);
		}
		if((Game.isJapanese || Game.isKorean || Game.isChinese))
		{
			// Nothing resets the spacing to 0.8, so it stays at 1.0 on later opens.
			m_mess1.lineSpacingScale = 1.0f;
			m_mess2.lineSpacingScale = 1.0f;
			m_mess3.lineSpacingScale = 1.0f;
		}
	}
	protected override void Start()
	{
		Create();
		base.Start();
	}

	public override bool Open()
	{
		if (base.Open())
		{
			Refresh();
			return true;
		}
		return false;
	}
	//for results banners, remove add
	private void Update()
	{
		// Runs every frame while this component is enabled, repeating the call for as long as the
		// popup object is active.
		Flurry.removeAdd("results_banner");
	}
}
