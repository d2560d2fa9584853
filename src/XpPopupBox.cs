/*
 * Shows the player's experience level, the points still needed for the next level, the total
 * points and a progress bar. Start reads the localised labels, and Create builds the controls
 * once. Each successful Open runs Refresh, which rebuilds the texts and the bar width from current
 * progress.
 */
using UnityEngine;
using Dravevia;
using Nui;

public class XpPopupBox : PopupBox
{
	public NuiControlRenderer m_GothicFontRenderer;
	public NuiControlRenderer m_StencilFontRenderer;
	public NuiControlRenderer m_Renderer;
	string LEVEL;
	string MORE_XP_TO_REACH;
	string TOTAL_XP;
	NuiText m_LevelText;
	NuiFlowingText m_MoreText;
	NuiText m_TotalText;
	NuiFlowingText m_InfoText;
	NuiPicture m_Icon;
	NuiPicture m_BarBack;
	NuiPicture m_Bar;

	void Create()
	{
		NuiContainer container = NuiContainer.Create("container", new Vector2(0, 0));
		container.parent = m_Root;
			
		// Refresh replaces this sample text on each open.
		m_LevelText = NuiText.Create("level", m_StencilFontRenderer, new Vector2(0, 115), "LEVEL 123", 0.55f, Color.white, UIDEPTH.G);
		m_LevelText.horizontalAnchor = Nui.HorizontalAnchor.CENTER;
		m_LevelText.spacing = 0f;
		m_LevelText.parent = container;

		float textScale = 0.55f;
		// Text scales drop slightly when the alternate font is in use: 0.55 to 0.5 here, and 0.425
		// to 0.4 for the info line.
		if( Game.UsingAlternateFont() )textScale = 0.5f;
		m_MoreText = NuiFlowingText.Create( "more", m_GothicFontRenderer, new Vector2( 0, 70 ), 480, string.Empty, textScale, Color.white, UIDEPTH.G );
		m_MoreText.horizontalAnchor = Nui.HorizontalAnchor.CENTER;
		m_MoreText.characterSpacing = -3;
		m_MoreText.lineSpacingScale = 0.7f;
		m_MoreText.alignment = Nui.Alignment.MIDDLE;
		m_MoreText.parent = container;

		m_TotalText = NuiText.Create("total", m_GothicFontRenderer, new Vector2(0, -50), string.Empty, 0.5f, Color.white, UIDEPTH.G);
		m_TotalText.horizontalAnchor = Nui.HorizontalAnchor.CENTER;
		m_TotalText.spacing = -3;
		m_TotalText.parent = container;
		

		m_Icon = NuiPicture.Create("icon", m_Renderer, new Vector2(0, 240), "PlayerInfoStig_Normal.png", UIDEPTH.G);
		m_Icon.parent = container;
		
		m_BarBack = NuiPicture.Create("bar back", m_Renderer, new Vector2(0, -36), "PlayerInfoXpBarBack_Normal.png", UIDEPTH.G);
		m_BarBack.horizontalAnchor = Nui.HorizontalAnchor.CENTER;
		m_BarBack.parent = container;

		// Left-anchored and parented to the back, so the horizontal scale set in Refresh decides
		// how far the bar reaches across the back.
		m_Bar = NuiPicture.Create("bar", m_Renderer, new Vector2(-184, 0), "PlayerInfoXpBar_Normal.png", UIDEPTH.F);
		m_Bar.horizontalAnchor = Nui.HorizontalAnchor.LEFT;
		m_Bar.parent = m_BarBack;

		textScale = 0.425f;
		if( Game.UsingAlternateFont() )textScale = 0.4f;
		var infoText = Dravevia.TextHandler.GetString("winxpMess");
		// This line is filled once here rather than in Refresh, so it keeps the text read at
		// creation.
		m_InfoText = NuiFlowingText.Create("info", m_GothicFontRenderer, new Vector2( 0, -93 ), 480, infoText, textScale, Color.white, UIDEPTH.G );
		m_InfoText.horizontalAnchor = Nui.HorizontalAnchor.CENTER;
		m_InfoText.characterSpacing = -3;
		m_InfoText.lineSpacingScale = 0.7f;
		m_InfoText.alignment = Nui.Alignment.MIDDLE;
		m_InfoText.parent = container;


		if((Game.isJapanese || Game.isKorean || Game.isChinese))
		{ 
			m_InfoText.lineSpacingScale = 1.0f;
		}
		if(Game.isJapanese || Game.isChinese)
		{ 
			var lengthNeeded = m_InfoText.width ;
			m_InfoText.text = Game.FixEasternWrappingText(m_InfoText.text,lengthNeeded);
		}
	}

	void Refresh()
	{
		int currLevelNum = PlayerProgress.GetXPLevel();
		int currPoints = PlayerProgress.GetXPPoints();
		int toNext = VFtoXP.GetGapToNextXP(currPoints);
		// The stored level is shown one higher, e.g. a stored level of 4 shows LEVEL 5 with LEVEL
		// 6 as the next target.
		m_LevelText.text = LEVEL + " " + (currLevelNum+1);
		m_MoreText.text = toNext+" "+MORE_XP_TO_REACH+" "+LEVEL+" "+(currLevelNum+2);
		m_TotalText.text = TOTAL_XP + " " + currPoints;
		
		// The percentage becomes a 0 to 1 scale, e.g. 40 gives 0.4 of the bar's full width.
		m_Bar.scale = new Vector2(VFtoXP.GetPercentBetweenXPlevels(currPoints) * 0.01f, 1f);
	}
	protected override void Start()
	{
		// Refresh builds every text from these labels, so they must be set before the first open.
		LEVEL = Dravevia.TextHandler.GetString("levelMess");
		MORE_XP_TO_REACH = Dravevia.TextHandler.GetString("morexptoreachMess");
		TOTAL_XP = Dravevia.TextHandler.GetString("totalxpMess");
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

	public override void Close()
	{
		base.Close();
	}

	public void SetShowingAsReward( bool val )
	{
	}
//for results banners, remove add
	private void Update()
	{
		// Called every frame while this component is enabled.
		Flurry.removeAdd("results_banner");
	}
}
