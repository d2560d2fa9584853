/*
 * Builds and maintains a prize panel under the STW root. The panel is a box holding the prize
 * name, either a car chassis thumbnail or a mystery box, up to three token icons, a message line
 * and a five-star badge. Setting numTokens or tokenPrize only raises a dirty flag, and the next
 * Update rebuilds every element from m_TokenPrize and m_NumTokens in one pass. Create calls
 * Refresh itself and makes the widgets Update writes to, so a prize must be assigned before the
 * first Update after Create, since its prize string is read with StartsWith.
 */
using UnityEngine;

[RequireComponent(typeof(STW))]
[RequireComponent(typeof(CollectionImageMap))]

public class STWPrizePanel : MonoBehaviour
{
	public NuiControlRenderer m_BlendRenderer;
	public NuiControlRenderer m_SolidRenderer;
	public NuiControlRenderer m_FontRenderer;
	public NuiControlRenderer m_ChassisRenderer;

	STW m_STW;
	CollectionImageMap m_CollectionImageMap;
	
	NuiContainer m_Container;
	NuiPicture m_Box;
	NuiText m_Text1;
	NuiFlowingText m_Text2;
	NuiPicture m_ChassisThumbnail;
	NuiPicture m_MysteryBox;

	NuiContainer m_TokenGroup;
	NuiMultiPicture[] m_Tokens;

	NuiPicture m_FiveStars;

	bool m_Refresh = false;
	string m_PrizeId;
	int m_NumTokens = 0;
	STWData.TokenPrize m_TokenPrize;
	
	/// <summary>
	/// Fallback text, replaced in Awake with localized strings. MYSTERY_PRIZE becomes the name
	/// shown for non-car prizes, and FULLY_UPGRADED the message shown for level-5 cars.
	/// </summary>
	string MYSTERY_PRIZE = "MYSTERY_PRIZE";
	string FULLY_UPGRADED = "FULLY_UPGRADED";
	
	/// <summary>
	/// Holds the count of tokens already earned, compared against each icon index in Update to
	/// choose a filled or empty frame. Both setters defer the redraw, so several assignments in one
	/// frame cost one rebuild.
	/// </summary>
	public int numTokens { set { m_NumTokens = value; Refresh(); } }
	public STWData.TokenPrize tokenPrize { get { return m_TokenPrize; } set { m_TokenPrize = value; Refresh(); } }

	void Awake()
	{
		m_STW = GetComponent<STW>();
		m_CollectionImageMap = GetComponent<CollectionImageMap>();

		// Three slots, matching the largest token count Update accepts; the icons themselves are
		// made in Create.
		m_Tokens = new NuiMultiPicture[3];

		MYSTERY_PRIZE = Dravevia.TextHandler.GetString("mysteryprizeMess");
		FULLY_UPGRADED = Dravevia.TextHandler.GetString("fullyupgradedMess");
	}

	public void Create()
	{
		m_Container = NuiContainer.Create("prize panel", new Vector2(-335.0f, 248.0f));
		m_Container.parent = m_STW.root;

		m_Box = NuiPicture.Create("box", m_BlendRenderer, Vector2.zero, "STW_PrizeBox_Normal.png", Dravevia.UIDEPTH.M6);
		m_Box.parent = m_Container;
		m_Box.verticalAnchor = Nui.VerticalAnchor.TOP;

		m_Text1 = NuiText.Create("text 1", m_FontRenderer, new Vector2(0.0f, -20.0f), string.Empty, 0.4f, Color.white, Dravevia.UIDEPTH.M5);
		m_Text1.parent = m_Box;

		m_Text2 = NuiFlowingText.Create("text 2", m_FontRenderer, new Vector2(0.0f, -260.0f), 310.0f, string.Empty, 0.45f, Dravevia.UIColours.STW_TEXT_YELLOW, Dravevia.UIDEPTH.M5);
		
		m_Text2.lineSpacingScale = 0.75f;
		// Chinese, Japanese and Korean text keeps full line spacing; other languages tighten the
		// flowing message lines to 0.75.
		if(Game.isJapanese || Game.isKorean || Game.isChinese)
			m_Text2.lineSpacingScale = 1.0f;
		
		m_Text2.parent = m_Box;

		m_FiveStars = NuiPicture.Create("5 stars", m_BlendRenderer, new Vector2(0.0f, -330.0f), "STW_5Stars_Normal.png", Dravevia.UIDEPTH.M5);
		m_FiveStars.parent = m_Box;

		m_TokenGroup = NuiContainer.Create("tokens", new Vector2(0.0f, -222.0f));
		m_TokenGroup.parent = m_Box;

		for(int i = 0; i < 3; ++i)
		{
			// Frame 0 is the empty token and frame 1 the filled one. All icons start at the group
			// origin, and Update lays them out.
			m_Tokens[i] = NuiMultiPicture.Create("token " + i, m_BlendRenderer, Vector2.zero, new string[] { "Icon_TokenALarge_Empty.png", "Icon_TokenALarge_Normal.png" }, Dravevia.UIDEPTH.M4);
			m_Tokens[i].parent = m_TokenGroup;
		}

		// The mystery box and the chassis thumbnail share a position, and Update shows exactly one
		// of them.
		m_MysteryBox = NuiPicture.Create("mystery box", m_SolidRenderer, new Vector2(0.0f, -150.0f), "STW_MysteryBox_Normal.png", Dravevia.UIDEPTH.M5);
		m_MysteryBox.parent = m_Box;

		// The roadster texture is only an initial image; Modify replaces it whenever a car prize
		// is shown.
		m_ChassisThumbnail = NuiPicture.Create("chassis thumbnail", m_ChassisRenderer, new Vector2(0.0f, -150.0f), "Collection_Chassis_Compact_Roadster_Normal.png", Dravevia.UIDEPTH.M5);
		m_ChassisThumbnail.parent = m_Box;

		Refresh();
	}

	void Refresh()
	{
		m_Refresh = true;
	}

	void Update()
	{
		if(m_Refresh)
		{
			m_Refresh = false;

			// t is the number of tokens the prize needs; it sets how many icons show and which
			// message is picked.
			int t = m_TokenPrize.tokens;
			Dev.Assert(t >= 1 && t <= 3);

			int level = m_TokenPrize.level;
			string prizeString = m_TokenPrize.prize;

			string carID = string.Empty;
			string carName = string.Empty;
			
			string message2 = null;
			int numStars = 0;
			
			// A prize string starting with "ID_" is a car ID. Anything else is shown as a mystery
			// prize and leaves carID empty.
			if (prizeString.StartsWith("ID_")) {
				// full car
				Dev.Assert((level == 1) || (level == 5));
				carID = prizeString;
				string name = CarPartData.FindNameStringfromIDString(carID);
				// Level 5 adds the fully-upgraded message and five stars. Level 1 shows the name
				// only and leaves message2 null, so the token message is chosen below.
				if(level == 5) {
					carName = string.Format("{0}", name);
					message2 = string.Format("{0}", FULLY_UPGRADED);
					numStars = 5;
				} else {
					carName = string.Format("{0}", name);
				}
			} else {
				// mystery prize
				carName = MYSTERY_PRIZE;
			}
			m_Text1.text = carName;

			bool haveAPrizeID = true;
			if(haveAPrizeID)
			{
				m_PrizeId = carID;
				// An empty carID (a mystery prize) shows the box; a car ID looks up its collection
				// image and shows the thumbnail instead.
				if(m_PrizeId.Length == 0)
				{
					m_MysteryBox.hidden = false;
					m_ChassisThumbnail.hidden = true;
				}
				else
				{
					string pngName = m_CollectionImageMap.GetImage(m_PrizeId);
					m_ChassisThumbnail.Modify(pngName);

					m_ChassisThumbnail.hidden = false;
					m_MysteryBox.hidden = true;
				}
			}

			Dev.Assert(m_NumTokens >= 0 && m_NumTokens <= 3);
			for(int i = 0; i < 3; ++i)
			{
				// Icons at index t and above are hidden, so only the first t show.
				m_Tokens[i].hidden = i + 1 > t;
				if(m_Tokens[i].hidden == false)
				{
					float spacing = 72.0f;

					// Shown icons are centred with 72-unit spacing: t=2 gives x = -36 and 36, and
					// t=3 gives -72, 0 and 72.
					if(t == 1)
						m_Tokens[i].localPositionX = 0.0f;
					else if(t == 2)
						m_Tokens[i].localPositionX = ((2 * i) - 1) * spacing * 0.5f;
					else if(t == 3)
						m_Tokens[i].localPositionX = (i - 1) * spacing;

					// Icons up to m_NumTokens use the filled frame. For example, t=3 with
					// m_NumTokens=1 fills index 0 and leaves indices 1 and 2 empty.
					m_Tokens[i].textureIndex = (i + 1) > m_NumTokens ? 0 : 1;
				}
			}
			
			// Prizes without the upgrade message get text keyed on the token count; the
			// single-token string stays for t=1.
			if (message2 == null) {
				message2 = Dravevia.TextHandler.GetString("winatokenMess");
				
				if(t == 2)
					message2 = Dravevia.TextHandler.GetString("win2tokensMess");
				
				if(t == 3)
					message2 = Dravevia.TextHandler.GetString("win3tokensMess");
			}
			if (message2 == null) {
				m_Text2.hidden = true;
			} else {
				m_Text2.hidden = false;
				m_Text2.text = message2;
			}

			// Only the level-5 car branch sets numStars to 5, so only those prizes show the badge.
			m_FiveStars.hidden = numStars != 5;
		}
	}
}
