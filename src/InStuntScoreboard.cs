/*
 * A Unity HUD scoreboard that builds a tree of Nui widgets once in Start and then updates it
 * lazily. Public property setters store state and, when the value changes, raise a dirty flag;
 * Update checks that flag each frame and calls Refresh, which applies visibility, stacks the bars
 * into position, sets trophy textures, fills the wins/losses counts and packs the non-zero rewards
 * into a column. After each refresh, Update fits the big-box message by shrinking it or by handing
 * it to a flowing-text widget. Update also rotates the big-box text through four strings on a
 * timer and flashes one wins/losses amount. The text setters write straight into widgets created
 * in Start, so they throw a NullReferenceException if used before Start has run.
 */
using System;
using UnityEngine;

public class InStuntScoreboard : MonoBehaviour
{
	public NuiControlRenderer m_SolidRenderer;

	public NuiControlRenderer m_BlendRenderer;

	public NuiControlRenderer m_StencilTextRenderer;

	public NuiControlRenderer m_GothicTextRenderer;

	/// <summary>
	/// Trophy flags; when trophies are shown, a true flag selects texture 1 (the pressed box) for
	/// that trophy box, and false selects texture 0.
	/// </summary>
	private bool m_Gold;

	private bool m_Silver;

	private bool m_Bronze;

	/// <summary>
	/// Section toggles read by Refresh; the bar toggles also decide which stacking slot each lower
	/// bar takes.
	/// </summary>
	private bool m_ExtraBar1On;

	private bool m_ExtraBar2On;

	private bool m_BestBarOn;

	private bool m_ScoreBarOn;

	private bool m_Trophies;

	private bool m_Rewards;

	private bool m_FCWinsLosses;

	private bool m_BigBoxOn;

	/// <summary>
	/// Reward amounts, in the same order as the icon files in Start, so a reward's index in this
	/// order is also its icon's texture index.
	/// </summary>
	private int m_Permits;

	private int m_Nuts;

	private int m_Dollars;

	private int m_Viewers;

	private int m_Xp;

	private NuiRoot m_Root;

	private NuiContainer m_MainContainer;

	private NuiText m_LocationText;

	private NuiText m_StuntText;

	private NuiPicture m_TitleBar;

	private NuiText m_TitleText;

	private NuiPicture m_BestBar;

	private NuiText m_BestLabel;

	private NuiText m_BestText;

	private NuiPicture m_ExtraBar1;

	private NuiText m_ExtraText1L;

	private NuiText m_ExtraText1R;

	private NuiPicture m_ExtraBar2;

	private NuiText m_ExtraText2L;

	private NuiText m_ExtraText2R;

	private NuiPicture m_ScoreBar;

	private NuiText m_ScoreLabel;

	private NuiText m_ScoreText;

	private NuiContainer m_TrophyContainer;

	private NuiMultiPicture m_BronzeTrophyBox;

	private NuiMultiPicture m_SilverTrophyBox;

	private NuiMultiPicture m_GoldTrophyBox;

	private NuiPicture m_BronzeTrophy;

	private NuiPicture m_SilverTrophy;

	private NuiPicture m_GoldTrophy;

	private NuiFlowingText m_BronzeTrophyText;

	private NuiFlowingText m_SilverTrophyText;

	private NuiFlowingText m_GoldTrophyText;

	private NuiPicture m_BigBox;

	private NuiText m_BigBoxText;

	private NuiFlowingText m_BigBoxFlowText;

	public string bigboxstring;

	public string bigboxstring2;

	public string bigboxstring3;

	public string bigboxstring4;

	public float localtime;

	private NuiContainer m_RewardsContainer;

	/// <summary>
	/// Five boxes, one per reward kind, so Refresh can never run out of boxes.
	/// </summary>
	private static readonly int NUM_REWARD_BOXES = 5;

	private NuiPicture[] m_RewardBoxes;

	private NuiMultiPicture[] m_RewardIcons;

	private NuiText[] m_RewardAmounts;

	private NuiContainer m_FCWinsLossesContainer;

	private static readonly int NUM_FCWINSLOSSES_BOXES = 2;

	private NuiPicture[] m_FCWinsLossesBoxes;

	private NuiText[] m_FCWinsLossesHeadings;

	private NuiText[] m_FCWinsLossesAmounts;

	/// <summary>
	/// Vertical slots for the stacked bars, ordered from lowest to highest; a bar takes a higher
	/// slot for each visible bar above it.
	/// </summary>
	private Vector2[] m_ExtraBar1Positions;

	private Vector2[] m_ExtraBar2Positions;

	private Vector2[] m_ScoreBarPositions;

	/// <summary>
	/// Big-box offsets under the score bar: index 0 leaves room for the trophy row, index 1 sits
	/// closer.
	/// </summary>
	private Vector2[] m_BigBoxPositions;

	/// <summary>
	/// Localised labels, loaded at the top of Start because the best and score labels are created
	/// with them.
	/// </summary>
	private string SCORE;

	private string BEST;

	/// <summary>
	/// Starts hidden and dirty, so the first Update runs Refresh and keeps the root hidden until
	/// something sets hidden to false.
	/// </summary>
	private bool m_Hidden = true;

	private bool m_RefreshRequired = true;

	/// <summary>
	/// Which of the four big-box strings is showing. Because it starts at 0, the first window of
	/// the cycle does not copy bigboxstring; the text stays as set through bigBoxText until the
	/// cycle moves on and back.
	/// </summary>
	private int m_mtype;

	public string locationText
	{
		set { m_LocationText.text = value; }
	}

	public string stuntText
	{
		set { m_StuntText.text = value; }
	}

	public string titleText
	{
		set { m_TitleText.text = value; }
	}

	/// <summary>
	/// Unlike the flag setters, this does not mark a refresh, so the width fitting in Update only
	/// sees the new text after the next refresh.
	/// </summary>
	public string bigBoxText
	{
		set { m_BigBoxText.text = value; }
	}

	public string bronzeText
	{
		set { m_BronzeTrophyText.text = value; }
	}

	public string silverText
	{
		set { m_SilverTrophyText.text = value; }
	}

	public string goldText
	{
		set { m_GoldTrophyText.text = value; }
	}

	public string scoreText
	{
		set { m_ScoreText.text = value; }
	}

	public string bestText
	{
		set { m_BestText.text = value; }
	}

	public string extraText1L
	{
		set { m_ExtraText1L.text = value; }
	}

	public string extraText1R
	{
		set { m_ExtraText1R.text = value; }
	}

	public string extraText2L
	{
		set { m_ExtraText2L.text = value; }
	}

	public string extraText2R
	{
		set { m_ExtraText2R.text = value; }
	}

	public bool hidden
	{
		get { return m_Hidden; }
		set
		{
			// Each setter below only marks a refresh when the value really changes, so assigning
			// the same value every frame costs no relayout.
			if (m_Hidden != value)
			{
				m_Hidden = value;
				RefreshRequired();
			}
		}
	}

	public bool gold
	{
		get { return m_Gold; }
		set
		{
			if (m_Gold != value)
			{
				m_Gold = value;
				RefreshRequired();
			}
		}
	}

	public bool silver
	{
		get { return m_Silver; }
		set
		{
			if (m_Silver != value)
			{
				m_Silver = value;
				RefreshRequired();
			}
		}
	}

	public bool bronze
	{
		get { return m_Bronze; }
		set
		{
			if (m_Bronze != value)
			{
				m_Bronze = value;
				RefreshRequired();
			}
		}
	}

	public bool extraBar1
	{
		get { return m_ExtraBar1On; }
		set
		{
			if (m_ExtraBar1On != value)
			{
				m_ExtraBar1On = value;
				RefreshRequired();
			}
		}
	}

	public bool extraBar2
	{
		get { return m_ExtraBar2On; }
		set
		{
			if (m_ExtraBar2On != value)
			{
				m_ExtraBar2On = value;
				RefreshRequired();
			}
		}
	}

	public bool bestBar
	{
		get { return m_BestBarOn; }
		set
		{
			if (m_BestBarOn != value)
			{
				m_BestBarOn = value;
				RefreshRequired();
			}
		}
	}

	public bool scoreBar
	{
		get { return m_ScoreBarOn; }
		set
		{
			if (m_ScoreBarOn != value)
			{
				m_ScoreBarOn = value;
				RefreshRequired();
			}
		}
	}

	public bool trophies
	{
		get { return m_Trophies; }
		set
		{
			if (m_Trophies != value)
			{
				m_Trophies = value;
				RefreshRequired();
			}
		}
	}

	public bool rewards
	{
		get { return m_Rewards; }
		set
		{
			if (m_Rewards != value)
			{
				m_Rewards = value;
				RefreshRequired();
			}
		}
	}

	public bool FCWinsLosses
	{
		get { return m_FCWinsLosses; }
		set
		{
			if (m_FCWinsLosses != value)
			{
				m_FCWinsLosses = value;
				RefreshRequired();
			}
		}
	}

	public bool bigBox
	{
		get { return m_BigBoxOn; }
		set
		{
			if (m_BigBoxOn != value)
			{
				m_BigBoxOn = value;
				RefreshRequired();
			}
		}
	}

	public int permits
	{
		get { return m_Permits; }
		set
		{
			if (m_Permits != value)
			{
				m_Permits = value;
				RefreshRequired();
			}
		}
	}

	public int nuts
	{
		get { return m_Nuts; }
		set
		{
			if (m_Nuts != value)
			{
				m_Nuts = value;
				RefreshRequired();
			}
		}
	}

	public int dollars
	{
		get { return m_Dollars; }
		set
		{
			if (m_Dollars != value)
			{
				m_Dollars = value;
				RefreshRequired();
			}
		}
	}

	public int viewers
	{
		get { return m_Viewers; }
		set
		{
			if (m_Viewers != value)
			{
				m_Viewers = value;
				RefreshRequired();
			}
		}
	}

	public int xp
	{
		get { return m_Xp; }
		set
		{
			if (m_Xp != value)
			{
				m_Xp = value;
				RefreshRequired();
			}
		}
	}

	/// <summary>
	/// Sets the dirty flag that Update consumes; it never calls Refresh directly, so any number of
	/// changes in a frame lead to a single refresh.
	/// </summary>
	private void RefreshRequired()
	{
		m_RefreshRequired = true;
	}

	/// <summary>
	/// Builds every widget once. Positions are local to each widget's parent, so texts move with
	/// their bar, and the trophy row and big box move with the score bar.
	/// </summary>
	private void Start()
	{
		SCORE = Dravevia.TextHandler.GetString("scoreMess");
		BEST = Dravevia.TextHandler.GetString("bestMess");
		m_Root = NuiRoot.Create("in stunt scoreboard",
			this.transform);
		float anchor_x = 0f;
		float anchor_y;
		// The whole panel sits 15 units higher when this ads flag is set.
		if (Flurry.m_FlurryAdsFlag)
		{
			anchor_y = 275f;
		}
		else
		{
			anchor_y = 260f;
		}
		m_MainContainer = NuiContainer.Create("main container",
			new Vector2(anchor_x, anchor_y));
		m_MainContainer.parent = m_Root;
		anchor_x = -305f;
		anchor_y = 0f;
		m_LocationText = NuiText.Create("location", m_StencilTextRenderer,
			new Vector2(anchor_x, anchor_y), "LOCATION NAME HERE", 0.5f,
			Color.yellow, Dravevia.UIDEPTH.T);
		m_LocationText.parent = m_MainContainer;
		m_LocationText.horizontalAnchor = Nui.HorizontalAnchor.Left;
		m_LocationText.spacing = -2f;
		anchor_x = 305f;
		anchor_y = 0f;
		m_StuntText = NuiText.Create("stunt", m_GothicTextRenderer,
			new Vector2(anchor_x, anchor_y), "STUNT NAME HERE", 0.45f,
			Color.white, Dravevia.UIDEPTH.T);
		m_StuntText.parent = m_MainContainer;
		m_StuntText.horizontalAnchor = Nui.HorizontalAnchor.Right;
		m_StuntText.spacing = -3f;
		anchor_x = 0f;
		anchor_y = -40f;
		m_TitleBar = NuiPicture.Create("title bar", m_SolidRenderer,
			new Vector2(anchor_x, anchor_y), "HUD_TargetBar_Normal.png",
			Dravevia.UIDEPTH.W);
		m_TitleBar.parent = m_MainContainer;
		m_TitleBar.verticalAnchor = Nui.VerticalAnchor.Bottom;
		anchor_x = 0f;
		anchor_y = 0f;
		m_TitleText = NuiText.Create("text", m_StencilTextRenderer,
			new Vector2(anchor_x, anchor_y), "YOUR AIM IS HERE", 0.425f,
			Color.white, Dravevia.UIDEPTH.T);
		m_TitleText.parent = m_TitleBar;
		m_TitleText.spacing = -3f;
		anchor_x = 0f;
		anchor_y = -90f;
		m_BestBar = NuiPicture.Create("best bar", m_BlendRenderer,
			new Vector2(anchor_x, anchor_y), "HUD_ScoreBarA_Normal.png",
			Dravevia.UIDEPTH.W);
		m_BestBar.parent = m_MainContainer;
		m_BestBar.verticalAnchor = Nui.VerticalAnchor.Bottom;
		anchor_x = 300f;
		anchor_y = 6f;
		m_BestText = NuiText.Create("text", m_GothicTextRenderer,
			new Vector2(anchor_x, anchor_y), "????", 0.45f, Color.white,
			Dravevia.UIDEPTH.T);
		m_BestText.parent = m_BestBar;
		m_BestText.horizontalAnchor = Nui.HorizontalAnchor.Right;
		m_BestText.spacing = -3f;
		anchor_x = -300f;
		anchor_y = 6f;
		float scale = 0.45f;
		m_BestLabel = NuiText.Create("label", m_GothicTextRenderer,
			new Vector2(anchor_x, anchor_y), BEST, scale, Color.white,
			Dravevia.UIDEPTH.T);
		m_BestLabel.parent = m_BestBar;
		m_BestLabel.horizontalAnchor = Nui.HorizontalAnchor.Left;
		m_BestLabel.spacing = -3f;
		// The extra and score bars start in their lowest slot; Refresh moves them up to match the
		// bars shown above.
		m_ExtraBar1Positions = new Vector2[]
		{
			new Vector2(0f, -130f),
			new Vector2(0f, -90f)
		};
		m_ExtraBar1 = NuiPicture.Create("extra bar 1", m_BlendRenderer,
			m_ExtraBar1Positions[0], "HUD_ScoreBarA_Normal.png",
			Dravevia.UIDEPTH.W);
		m_ExtraBar1.parent = m_MainContainer;
		m_ExtraBar1.verticalAnchor = Nui.VerticalAnchor.Bottom;
		anchor_x = -300f;
		anchor_y = 3f;
		m_ExtraText1L = NuiText.Create("text left", m_GothicTextRenderer,
			new Vector2(anchor_x, anchor_y), "?????", 0.4f, Color.white,
			Dravevia.UIDEPTH.T);
		m_ExtraText1L.parent = m_ExtraBar1;
		m_ExtraText1L.horizontalAnchor = Nui.HorizontalAnchor.Left;
		m_ExtraText1L.spacing = -3f;
		anchor_x = 300f;
		anchor_y = 3f;
		m_ExtraText1R = NuiText.Create("text right", m_GothicTextRenderer,
			new Vector2(anchor_x, anchor_y), "?????", 0.4f, Color.white,
			Dravevia.UIDEPTH.T);
		m_ExtraText1R.parent = m_ExtraBar1;
		m_ExtraText1R.horizontalAnchor = Nui.HorizontalAnchor.Right;
		m_ExtraText1R.spacing = -3f;
		m_ExtraBar2Positions = new Vector2[]
		{
			new Vector2(0f, -170f),
			new Vector2(0f, -130f),
			new Vector2(0f, -90f)
		};
		m_ExtraBar2 = NuiPicture.Create("extra bar 2", m_BlendRenderer,
			m_ExtraBar2Positions[0], "HUD_ScoreBarA_Normal.png",
			Dravevia.UIDEPTH.W);
		m_ExtraBar2.parent = m_MainContainer;
		m_ExtraBar2.verticalAnchor = Nui.VerticalAnchor.Bottom;
		anchor_x = -300f;
		anchor_y = 3f;
		m_ExtraText2L = NuiText.Create("text left", m_GothicTextRenderer,
			new Vector2(anchor_x, anchor_y), "?????", 0.4f, Color.white,
			Dravevia.UIDEPTH.T);
		m_ExtraText2L.parent = m_ExtraBar2;
		m_ExtraText2L.horizontalAnchor = Nui.HorizontalAnchor.Left;
		m_ExtraText2L.spacing = -3f;
		anchor_x = 300f;
		anchor_y = 3f;
		m_ExtraText2R = NuiText.Create("text right", m_GothicTextRenderer,
			new Vector2(anchor_x, anchor_y), "?????", 0.4f, Color.white,
			Dravevia.UIDEPTH.T);
		m_ExtraText2R.parent = m_ExtraBar2;
		m_ExtraText2R.horizontalAnchor = Nui.HorizontalAnchor.Right;
		m_ExtraText2R.spacing = -3f;
		m_ScoreBarPositions = new Vector2[]
		{
			new Vector2(0f, -210f),
			new Vector2(0f, -170f),
			new Vector2(0f, -130f),
			new Vector2(0f, -90f)
		};
		m_ScoreBar = NuiPicture.Create("score bar", m_BlendRenderer,
			m_ScoreBarPositions[0], "HUD_ScoreBarB_Normal.png",
			Dravevia.UIDEPTH.W);
		m_ScoreBar.parent = m_MainContainer;
		m_ScoreBar.verticalAnchor = Nui.VerticalAnchor.Bottom;
		anchor_x = 300f;
		anchor_y = 0f;
		m_ScoreText = NuiText.Create("text", m_GothicTextRenderer,
			new Vector2(anchor_x, anchor_y), "?????", 0.5f, Color.white,
			Dravevia.UIDEPTH.T);
		m_ScoreText.parent = m_ScoreBar;
		m_ScoreText.horizontalAnchor = Nui.HorizontalAnchor.Right;
		m_ScoreText.spacing = -3f;
		anchor_x = -300f;
		anchor_y = 0f;
		m_ScoreLabel = NuiText.Create("label", m_GothicTextRenderer,
			new Vector2(anchor_x, anchor_y), SCORE, 0.5f, Color.white,
			Dravevia.UIDEPTH.T);
		m_ScoreLabel.parent = m_ScoreBar;
		m_ScoreLabel.horizontalAnchor = Nui.HorizontalAnchor.Left;
		m_ScoreLabel.spacing = -3f;
		anchor_x = 0f;
		anchor_y = -60f;
		m_TrophyContainer = NuiContainer.Create("trophy container",
			new Vector2(anchor_x, anchor_y));
		m_TrophyContainer.parent = m_ScoreBar;
		// Each trophy box can switch between these two textures; Refresh picks index 1 for an
		// earned trophy.
		string[] trophy_files = new string[]
		{
			"HUD_TrophyBox_Normal.png",
			"HUD_TrophyBox_Pressed.png"
		};
		// The three boxes sit at x -204, 0 and 204, evenly spread under the score bar.
		anchor_x = -204f;
		anchor_y = 0f;
		m_BronzeTrophyBox = NuiMultiPicture.Create("bronze box",
			m_SolidRenderer, new Vector2(anchor_x, anchor_y), trophy_files,
			Dravevia.UIDEPTH.W);
		m_BronzeTrophyBox.parent = m_TrophyContainer;
		m_BronzeTrophyBox.verticalAnchor = Nui.VerticalAnchor.Bottom;
		anchor_x = -50f;
		anchor_y = -45f;
		m_BronzeTrophy = NuiPicture.Create("trophy", m_BlendRenderer,
			new Vector2(anchor_x, anchor_y), "TrophyBronze_Normal.png",
			Dravevia.UIDEPTH.V);
		m_BronzeTrophy.parent = m_BronzeTrophyBox;
		float width = 120f;
		anchor_x = -12f;
		anchor_y = -2f;
		m_BronzeTrophyText = NuiFlowingText.Create("text", m_GothicTextRenderer,
			new Vector2(anchor_x, anchor_y), width, "?????", 0.475f,
			Color.white, Dravevia.UIDEPTH.T);
		m_BronzeTrophyText.parent = m_BronzeTrophyBox;
		m_BronzeTrophyText.horizontalAnchor = Nui.HorizontalAnchor.Left;
		m_BronzeTrophyText.characterSpacing = -3f;
		m_BronzeTrophyText.lineSpacingScale = 0.8f;
		m_BronzeTrophyText.alignment = Nui.Alignment.Center;
		anchor_x = 0f;
		anchor_y = 0f;
		m_SilverTrophyBox = NuiMultiPicture.Create("silver box",
			m_SolidRenderer, new Vector2(anchor_x, anchor_y), trophy_files,
			Dravevia.UIDEPTH.W);
		m_SilverTrophyBox.parent = m_TrophyContainer;
		m_SilverTrophyBox.verticalAnchor = Nui.VerticalAnchor.Bottom;
		anchor_x = -50f;
		anchor_y = -45f;
		m_SilverTrophy = NuiPicture.Create("trophy", m_BlendRenderer,
			new Vector2(anchor_x, anchor_y), "TrophySilver_Normal.png",
			Dravevia.UIDEPTH.V);
		m_SilverTrophy.parent = m_SilverTrophyBox;
		anchor_x = -12f;
		anchor_y = -2f;
		m_SilverTrophyText = NuiFlowingText.Create("text", m_GothicTextRenderer,
			new Vector2(anchor_x, anchor_y), width, "?????", 0.475f,
			Color.white, Dravevia.UIDEPTH.T);
		m_SilverTrophyText.parent = m_SilverTrophyBox;
		m_SilverTrophyText.horizontalAnchor = Nui.HorizontalAnchor.Left;
		m_SilverTrophyText.characterSpacing = -3f;
		m_SilverTrophyText.lineSpacingScale = 0.8f;
		m_SilverTrophyText.alignment = Nui.Alignment.Center;
		anchor_x = 204f;
		anchor_y = 0f;
		m_GoldTrophyBox = NuiMultiPicture.Create("gold box",
			m_SolidRenderer, new Vector2(anchor_x, anchor_y), trophy_files,
			Dravevia.UIDEPTH.W);
		m_GoldTrophyBox.parent = m_TrophyContainer;
		m_GoldTrophyBox.verticalAnchor = Nui.VerticalAnchor.Bottom;
		anchor_x = -50f;
		anchor_y = -45f;
		m_GoldTrophy = NuiPicture.Create("trophy", m_BlendRenderer,
			new Vector2(anchor_x, anchor_y), "TrophyGold_Normal.png",
			Dravevia.UIDEPTH.V);
		m_GoldTrophy.parent = m_GoldTrophyBox;
		anchor_x = -12f;
		anchor_y = -2f;
		m_GoldTrophyText = NuiFlowingText.Create("text", m_GothicTextRenderer,
			new Vector2(anchor_x, anchor_y), width, "?????", 0.475f,
			Color.white, Dravevia.UIDEPTH.T);
		m_GoldTrophyText.parent = m_GoldTrophyBox;
		m_GoldTrophyText.horizontalAnchor = Nui.HorizontalAnchor.Left;
		m_GoldTrophyText.characterSpacing = -3f;
		m_GoldTrophyText.lineSpacingScale = 0.8f;
		m_GoldTrophyText.alignment = Nui.Alignment.Center;
		m_BigBoxPositions = new Vector2[]
		{
			new Vector2(0f, -160f),
			new Vector2(0f, -60f)
		};
		m_BigBox = NuiPicture.Create("big box", m_SolidRenderer,
			m_BigBoxPositions[0], "HUD_WellDoneBox_Normal.png",
			Dravevia.UIDEPTH.W);
		m_BigBox.parent = m_ScoreBar;
		m_BigBox.verticalAnchor = Nui.VerticalAnchor.Bottom;
		anchor_x = 0f;
		anchor_y = -20f;
		m_BigBoxText = NuiText.Create("text", m_StencilTextRenderer,
			new Vector2(anchor_x, anchor_y), "????????????", 0.8f,
			Color.white, Dravevia.UIDEPTH.T);
		m_BigBoxText.parent = m_BigBox;
		m_BigBoxText.spacing = 0f;
		// A wrapped fallback for the big-box message, created empty and filled in Update only when
		// the single-line text would be too small. It sits 16 units above the single-line text.
		m_BigBoxFlowText = NuiFlowingText.Create("bigboxflow",
			m_StencilTextRenderer, new Vector2(anchor_x, anchor_y + 16f),
			570f, string.Empty, 0.6f, Color.white, Dravevia.UIDEPTH.T);
		m_BigBoxFlowText.parent = m_BigBox;
		m_BigBoxFlowText.horizontalAnchor = Nui.HorizontalAnchor.Center;
		m_BigBoxFlowText.characterSpacing = -3f;
		m_BigBoxFlowText.lineSpacingScale = 0.8f;
		m_BigBoxFlowText.alignment = Nui.Alignment.Left;
		anchor_x = 410f;
		anchor_y = -70f;
		m_RewardsContainer = NuiContainer.Create("rewards container",
			new Vector2(anchor_x, anchor_y));
		m_RewardsContainer.parent = m_MainContainer;
		m_RewardBoxes = new NuiPicture[NUM_REWARD_BOXES];
		m_RewardIcons = new NuiMultiPicture[NUM_REWARD_BOXES];
		m_RewardAmounts = new NuiText[NUM_REWARD_BOXES];
		// Order matches the reward fields and the rewards array built in Refresh: permits, nuts,
		// dollars, viewers, xp.
		string[] rewards_files = new string[]
		{
			"Icon_PermitLarge_Normal.png",
			"Icon_GoldNutLarge_Normal.png",
			"Icon_StigDollarLarge_Normal.png",
			"Icon_ViewersLarge_Normal.png",
			"Icon_XPLarge_Normal.png"
		};
		for (int i = 0; i < NUM_REWARD_BOXES; i++)
		{
			anchor_x = 0f;
			anchor_y = 0f;
			// All boxes are created at the origin; Refresh places each one it uses.
			m_RewardBoxes[i] = NuiPicture.Create("box " + i, m_SolidRenderer,
				new Vector2(anchor_x, anchor_y), "HUD_RewardBox_Normal.png",
				Dravevia.UIDEPTH.W);
			m_RewardBoxes[i].parent = m_RewardsContainer;
			anchor_x = -50f;
			anchor_y = 0f;
			m_RewardIcons[i] = NuiMultiPicture.Create("icon", m_BlendRenderer,
				new Vector2(anchor_x, anchor_y), rewards_files,
				Dravevia.UIDEPTH.V);
			m_RewardIcons[i].parent = m_RewardBoxes[i];
			anchor_x = 36f;
			anchor_y = 20f;
			m_RewardAmounts[i] = NuiText.Create("text", m_GothicTextRenderer,
				new Vector2(anchor_x, anchor_y), "+???", 0.42f, Color.white,
				Dravevia.UIDEPTH.T);
			m_RewardAmounts[i].parent = m_RewardIcons[i];
			m_RewardAmounts[i].horizontalAnchor = Nui.HorizontalAnchor.Left;
			m_RewardAmounts[i].spacing = -3f;
		}
		anchor_x = 0f;
		anchor_y = -350f;
		m_FCWinsLossesContainer = NuiContainer.Create("FCWinsLosses container",
			new Vector2(anchor_x, anchor_y));
		m_FCWinsLossesContainer.parent = m_MainContainer;
		m_FCWinsLossesBoxes = new NuiPicture[NUM_FCWINSLOSSES_BOXES];
		m_FCWinsLossesHeadings = new NuiText[NUM_FCWINSLOSSES_BOXES];
		m_FCWinsLossesAmounts = new NuiText[NUM_FCWINSLOSSES_BOXES];
		// The two boxes are placed at x -100 and 100; index 0 holds wins and index 1 holds losses.
		float FCanchor_x = -100;
		for (int i = 0; i < NUM_FCWINSLOSSES_BOXES; i++)
		{
			anchor_x = FCanchor_x + (i * 200);
			anchor_y = 0f;
			m_FCWinsLossesBoxes[i] = NuiPicture.Create("FCbox " + i, m_SolidRenderer,
				new Vector2(anchor_x, anchor_y), "HUD_RewardBox_Normal.png",
				Dravevia.UIDEPTH.W);
			m_FCWinsLossesBoxes[i].parent = m_FCWinsLossesContainer;
			anchor_x = 0f;
			anchor_y = 0f;
			m_FCWinsLossesHeadings[i] = NuiText.Create("FCtextheadings", m_GothicTextRenderer,
				new Vector2(anchor_x, anchor_y + 40f), string.Empty, 0.42f, Color.white,
				Dravevia.UIDEPTH.T);
			m_FCWinsLossesHeadings[i].parent = m_FCWinsLossesBoxes[i];
			m_FCWinsLossesHeadings[i].spacing = -3f;
			m_FCWinsLossesAmounts[i] = NuiText.Create("FCtext", m_GothicTextRenderer,
				new Vector2(anchor_x, anchor_y + 10f), "123", 0.5f, Color.white,
				Dravevia.UIDEPTH.T);
			m_FCWinsLossesAmounts[i].parent = m_FCWinsLossesBoxes[i];
			m_FCWinsLossesAmounts[i].spacing = -3f;
		}

		m_FCWinsLossesHeadings[0].text = Dravevia.TextHandler.GetString("winsMess").ToUpper();
		m_FCWinsLossesHeadings[1].text = Dravevia.TextHandler.GetString("lossesMess").ToUpper();
		// Everything starts hidden; the first refresh applies m_Hidden.
		m_Root.hiddenRecursive = true;

	}

	private void Update()
	{
		// localtime only grows; it sets the phase of the big-box text cycle.
		this.localtime += Time.deltaTime;
		int loctype;
		// Two-second steps taken mod 5 give a ten-second cycle. For example, localtime 5.3 gives
		// 2.65, truncated to 2, so bigboxstring2 shows; steps 0 and 1 both map to the first
		// string, so it shows for four seconds and each other string for two.
		loctype = (int)(this.localtime / 2.0f);
		loctype %= 5;
		if (loctype < 2)
		{
			if (m_mtype != 0)
			{
				m_BigBoxText.text = bigboxstring;
				// Changing the text requires a refresh so the width fitting below runs again for
				// the new string.
				m_RefreshRequired = true;
			}
			m_mtype = 0;
		}
		if (loctype == 2)
		{
			if (m_mtype != 1)
			{
				m_BigBoxText.text = bigboxstring2;
				m_RefreshRequired = true;
			}
			m_mtype = 1;
		}
		if (loctype == 3)
		{
			if (m_mtype != 2)
			{
				m_BigBoxText.text = bigboxstring3;
				m_RefreshRequired = true;
			}
			m_mtype = 2;
		}
		if (loctype == 4)
		{
			if (m_mtype != 3)
			{
				m_BigBoxText.text = bigboxstring4;
				m_RefreshRequired = true;
			}
			m_mtype = 3;
		}
		// Blinks the amount for the outcome of the last reward: wins if it was a beaten friend
		// challenge, otherwise losses.
		if (m_FCWinsLosses)
		{
			// frameCount & 12 is zero only when bits 2 and 3 are both clear, so the amount is
			// hidden for 4 frames out of every 16.
			bool flash = (((Time.frameCount & 12) == 0));
			if (RewardHandler.GetLastReward() == RewardHandler.rewardFlags.R_BEATENFC)
			{
				m_FCWinsLossesAmounts[0].hidden = flash;
			}
			else
			{
				m_FCWinsLossesAmounts[1].hidden = flash;
			}
		}

		// Refresh runs first so layout and visibility are current, then the big-box text is
		// fitted.
		if (m_RefreshRequired)
		{
			Refresh();
			m_RefreshRequired = false;

			bool shrink;
			FontSheet fs;
			int pass;
			float width;
			float scale;

			shrink = true;				// try to get it to fit
			pass = 0;

			// Starts from the full 0.8 scale each time, so an earlier shrink does not carry over
			// to a shorter string.
			this.m_BigBoxText.scale = new Vector2(0.8f, 0.8f);
			// Up to five passes, each scaling by 590 divided by the measured width. For example, a
			// width of 700 at 0.8 scales by about 0.843 to about 0.674, and the next pass measures
			// again.
			while (shrink && pass < 5)
			{
				fs = m_StencilTextRenderer.fontSheet;
				width = NuiText.TextWidth(m_BigBoxText.text, fs,
					this.m_BigBoxText.scale.x, m_BigBoxText.spacing);
				if (width > 590f)
				{					// it's too wide, shrink to compensate
					scale = 590f / width;
					this.m_BigBoxText.scale *= scale;
				}
				else
				{
					shrink = false;
				}
				pass++;
			}

			// Below 0.55 the single line would be too small, so the message moves to the wrapped
			// widget, which starts at a scale of 0.6.
			if (this.m_BigBoxText.scale.x < 0.55f)
			{					// too small or too long - leave it to flowing text
				m_BigBoxFlowText.text = m_BigBoxText.text;
				// The single-line text is hidden so that only one of the two boxes shows the
				// message.
				this.m_BigBoxText.hidden = true;
				Vector2 temp;
				temp.x = temp.y = 0.6f;
				// Messages longer than 32 characters are drawn at 0.45 so the wrapped lines fit
				// the box.
				if (m_BigBoxFlowText.text.Length > 32)
				{
					temp.x = temp.y = 0.45f;
				}
				this.m_BigBoxFlowText.scale = temp;

			}
			else
			{
				// Clearing the flowing text keeps it from showing an older message under the
				// single-line text.
				m_BigBoxFlowText.text = string.Empty;
			}


		}
	}

	/// <summary>
	/// Extra bar 1 moves up one slot when the best bar is shown: -90 without it, -130 with it.
	/// </summary>
	private void RepositionExtraBar1()
	{
		int index = 1;		// by default use second position
		if (m_BestBarOn)
		{
			index--;		// best (first) bar shown
		}
		this.m_ExtraBar1.localPosition =
			m_ExtraBar1Positions[index];
	}

	/// <summary>
	/// Starts in the highest of three slots and drops one for each visible bar above it; with both
	/// above shown it takes index 0 at -170.
	/// </summary>
	private void RepositionExtraBar2()
	{
		int index = 2;		// by default use third position
		if (m_BestBarOn)
		{
			index--;		// best (first) bar shown
		}
		if (m_ExtraBar1On)
		{
			index--;		// extra bar 1 shown
		}
		this.m_ExtraBar2.localPosition =
			m_ExtraBar2Positions[index];
	}

	/// <summary>
	/// Same rule with four slots. For example, best and extra 1 on and extra 2 off give 3 - 1 - 1 =
	/// 2, so the score bar sits at -130.
	/// </summary>
	private void RepositionScoreBar()
	{
		int index = 3;		// by default use fourth position
		if (m_BestBarOn)
		{
			index--;		// best (first) bar shown
		}
		if (m_ExtraBar1On)
		{
			index--;		// extra bar 1 shown
		}
		if (m_ExtraBar2On)
		{
			index--;		// extra bar 2 shown
		}
		this.m_ScoreBar.localPosition =
			m_ScoreBarPositions[index];
	}

	/// <summary>
	/// The big box is a child of the score bar, so these offsets are relative to wherever that bar
	/// was placed.
	/// </summary>
	private void RepositionBigBox()
	{
		if (m_Trophies)
		{
			this.m_BigBox.localPosition =
				m_BigBoxPositions[0];
		}
		else
		{
			this.m_BigBox.localPosition =
				m_BigBoxPositions[1];
		}
	}

	/// <summary>
	/// Applies all state to the widgets. When hidden it stops after hiding the root, so positions
	/// and amounts are brought up to date on the first refresh after becoming visible.
	/// </summary>
	private void Refresh()
	{
		this.m_Root.hiddenRecursive = m_Hidden;
		if (m_Hidden == false)
		{
			// Bars are only repositioned while shown; a hidden bar keeps its last position.
			if (m_ExtraBar1On)
			{
				RepositionExtraBar1();
			}

			if (m_ExtraBar2On)
			{
				RepositionExtraBar2();
			}

			if (m_ScoreBarOn)
			{
				RepositionScoreBar();
			}

			if (m_BigBoxOn)
			{
				RepositionBigBox();
			}
			// The label and value texts are hidden one by one along with each bar, not
			// recursively.
			this.m_ScoreBar.hidden = m_ScoreBarOn == false;
			this.m_ScoreLabel.hidden = m_ScoreBarOn == false;
			this.m_ScoreText.hidden = m_ScoreBarOn == false;

			this.m_BestBar.hidden = m_BestBarOn == false;
			this.m_BestLabel.hidden = m_BestBarOn == false;
			this.m_BestText.hidden = m_BestBarOn == false;

			this.m_ExtraBar1.hidden = m_ExtraBar1On == false;
			this.m_ExtraText1L.hidden = m_ExtraBar1On == false;
			this.m_ExtraText1R.hidden = m_ExtraBar1On == false;

			this.m_ExtraBar2.hidden = m_ExtraBar2On == false;
			this.m_ExtraText2L.hidden = m_ExtraBar2On == false;
			this.m_ExtraText2R.hidden = m_ExtraBar2On == false;

			this.m_TrophyContainer.hiddenRecursive =
				m_Trophies == false;
			if (m_Trophies)
			{
				m_BronzeTrophyBox.textureIndex = m_Bronze ? 1 : 0;
				m_SilverTrophyBox.textureIndex = m_Silver ? 1 : 0;
				m_GoldTrophyBox.textureIndex = m_Gold ? 1 : 0;
			}

			this.m_BigBox.hiddenRecursive = m_BigBoxOn == false;
			this.m_FCWinsLossesContainer.hiddenRecursive = m_FCWinsLosses == false;
			if (m_FCWinsLosses)
			{
				// Counts are read again on each refresh, not each frame, so they only change when
				// a refresh is marked.
				m_FCWinsLossesAmounts[0].text = string.Empty + FriendChallengesMenuPage.GetFCWins();
				m_FCWinsLossesAmounts[1].text = string.Empty + FriendChallengesMenuPage.GetFCLosses();
			}

			this.m_RewardsContainer.hiddenRecursive =
				m_Rewards == false;
			if (m_Rewards)
			{
				// Values in icon order, so the position i in this array is also the icon texture
				// index.
				int[] rewards = new int[]
				{
					m_Permits,
					m_Nuts,
					m_Dollars,
					m_Viewers,
					m_Xp
				};
				int index = 0;
				float x = 0f;
				float y = 0f;
				float deltaY = -100f;
				// All boxes are hidden first, then the loop shows one per positive reward, so
				// boxes left over from an earlier refresh do not linger.
				for (int i = 0; i < NUM_REWARD_BOXES; i++)
				{
					this.m_RewardBoxes[i].hiddenRecursive = true;
				}
				// Rewards of zero or less are skipped and the rest are packed upward with no gaps,
				// each 100 units below the last. For example, nuts 10 and dollars 5 with the
				// others 0 give box 0 with the nut icon at y 0 and box 1 with the dollar icon at y
				// -100.
				for (int i = 0; i < rewards.Length; ++i)
				{
					int reward = rewards[i];
					if (reward > 0 && index < NUM_REWARD_BOXES)
					{
						this.m_RewardBoxes[index].hiddenRecursive =
							false;
						this.m_RewardBoxes[index].localPosition =
							new Vector2(x, y);
						m_RewardIcons[index].textureIndex = i;
						if (PlayerProgress.GetStigDoubleOwned())
						{
							// When the double is owned, nuts and dollars show half the amount with
							// "x2"; this is integer division, so 10 shows "+5x2" and 7 shows
							// "+3x2".
							if (i == 1 || i == 2)
							{
								m_RewardAmounts[index].text = "+" + reward/2 + "x2";
							}
							else
							{
								m_RewardAmounts[index].text = "+" + reward;
							}
						}
						else
						{
							m_RewardAmounts[index].text = "+" + reward;
						}

						y += deltaY;
						index++;
					}
				}
			}
		}
	}
}
