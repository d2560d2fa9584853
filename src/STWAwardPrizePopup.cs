/*
 * Shows a reward popup in one of two modes: a chassis award (thumbnail, part name, and five stars
 * at level 5) or a prize award (boxed icon plus quantity line). Start loads the localized strings,
 * then Create builds the control tree once. Each Open stores the state for its mode, and Refresh
 * re-lays the shared text, box and thumbnail controls from that state. Pressing OK plays a select
 * sound and calls onOk if the caller has set it.
 */
using UnityEngine;
using System.Globalization;

public class STWAwardPrizePopup : PopupBox {
	
	private CollectionImageMap m_CollectionImageMap = null;
	
	public System.Action onOk = null;
	
	public NuiControlRenderer m_GothicFontRenderer = null;
	public NuiControlRenderer m_StencilFontRenderer = null;
	public NuiControlRenderer m_BlendRenderer = null;
	public NuiControlRenderer m_SolidRenderer = null;
	public NuiControlRenderer m_ChassisRenderer = null;
	
	private NuiContainer m_Container = null;
	private NuiText [] m_Text = null;
	private NuiPicture m_Box = null;
	private NuiMultiPicture m_Icon = null;
	private NuiPicture m_FiveStars = null;
	private NuiPicture m_ChassisThumbnail = null;
	
	/// <summary>
	/// State for the current Open. Open fills either the chassis pair or the prize pair and resets
	/// the other, so Refresh can branch on m_ChassisId == null.
	/// </summary>
	private STW.PrizeType m_PrizeType = STW.PrizeType.unknown;
	private int m_Quantity = 0;
	private string m_ChassisId = null;
	private int m_ChassisLevel = 0;
	/// <summary>
	/// These are indexes into the textures array built in Create, so they must follow its order:
	/// FreeSpin is 0 because the free-spin icon comes first, and Dollar is 5 because it comes last.
	/// </summary>
	private static readonly int Token = 1;
	private static readonly int Stig = 2;
	private static readonly int Permit = 3;
	private static readonly int Nut = 4;
	private static readonly int Dollar = 5;
	private static readonly int FreeSpin = 0;

	private string YOU_WON = "YOU_WON";
	private	string CONGRATULATIONS = "CONGRATULATIONS!";
	private string FULLY_UPGRADED = "FULLY_UPGRADED";
	private	string FREE_SPIN = "FREE_SPIN";
	private	string HIRE_THE_STIG = "HIRE_THE_STIG";
	private	string TOKEN = "TOKEN";

	private void Create() {
		// Slot 0 is the heading, slot 1 the chassis name and slot 2 the prize or status line;
		// Refresh positions the last two on each Open.
		m_Text = new NuiText [3];

		m_Container = NuiContainer.Create("container", new Vector2(0, 0));
		m_Container.parent = m_Root;
		
		for (int i = 0; i < 3; i++) {
			NuiControlRenderer cr = i == 0 ? m_StencilFontRenderer : m_GothicFontRenderer;
			string text = i == 0 ? YOU_WON : string.Empty;
			m_Text[i] = NuiText.Create("text "+i, cr, new Vector2(0, 0), text, 0.55f, Color.white, Dravevia.UIDEPTH.F);
			m_Text[i].parent = m_Container;
		}
		
		m_Box = NuiPicture.Create("box", m_SolidRenderer, Vector2.zero, "STW_PrizeBoxIcon_Normal.png", Dravevia.UIDEPTH.G);
		m_Box.parent = m_Container;
		
		m_ChassisThumbnail = NuiPicture.Create("chassis thumbnail", m_ChassisRenderer, new Vector2(0, 50), "Collection_Chassis_Compact_Roadster_Normal.png", Dravevia.UIDEPTH.G);
		m_ChassisThumbnail.parent = m_Container;
		
		m_FiveStars = NuiPicture.Create("5 stars", m_BlendRenderer, new Vector2(0, -100), "STW_5Stars_Normal.png", Dravevia.UIDEPTH.G);
		m_FiveStars.parent = m_Container;
		
		string [] textures = new string [] {
			"STW_FreeSpinIcon_Normal.png",
			"Icon_TokenALarge_Normal.png",
			"StigStoreIcon_Normal.png",
			"Icon_PermitLarge_Normal.png",
			"Icon_GoldNutLarge_Normal.png",
			"Icon_StigDollarLarge_Normal.png",
		};
		
		// The icon shown is chosen later through textureIndex. The icon is a child of the box, so
		// hiding the box recursively hides it too.
		m_Icon = NuiMultiPicture.Create("icon", m_BlendRenderer, Vector2.zero, textures, Dravevia.UIDEPTH.F);
		m_Icon.parent = m_Box;
		
		NuiButton ok = NuiButton.Create("ok", m_BlendRenderer, new Vector2(0, -175), "ButtonGreen_480x160_Normal.png", "ButtonGreen_480x160_Pressed.png", Dravevia.UIDEPTH.G);
		ok.onTouchEnded += (button, touch) => {
			UIAudio.comp.Play(UIAudio.Clip.DefaultSelect);
			if (onOk != null) {
				onOk();
			}
		};
		ok.parent = m_Container;
		
		NuiText label = NuiText.Create("label", m_StencilFontRenderer, new Vector2(0, 30), Dravevia.TextHandler.GetString("okMess").ToUpper(), 0.6f, Color.white, Dravevia.UIDEPTH.F);
		label.parent = ok;
	}
	
	private void Refresh() {
		if (m_ChassisId == null) {
			m_ChassisThumbnail.hidden = true;
		}
		else {
			string name = m_CollectionImageMap.GetImage(m_ChassisId);
			m_ChassisThumbnail.Modify(name);
			m_ChassisThumbnail.hidden = false;
		}

		// Slots 1 and 2 are reset to defaults first, because the same controls are reused across
		// Opens and each mode sets only what it needs.
		m_Text[0].localPositionY = 223f;
		m_Text[1].localPositionY = 0f;
		m_Text[2].localPositionY = 0f;
		m_Text[1].colour = Color.red;
		m_Text[2].colour = Color.red;
		m_Text[1].scale = Vector2.one;
		m_Text[2].scale = Vector2.one;
		m_Text[1].text = string.Empty;
		m_Text[2].text = string.Empty;
		
		if (m_ChassisId != null) {
			string name = CarPartData.FindNameStringfromIDString(m_ChassisId);
			m_Text[1].text = name.ToUpper();
			m_Text[1].colour = Color.white;
			m_Text[1].scale = new Vector2(0.45f, 0.45f);
			m_Text[1].localPositionY = 175f;
			m_Text[1].hidden = false;
		}
		else {
			m_Text[1].hidden = true;
		}

		// An unknown prize type, which Open forces in chassis mode, hides the box and its icon.
		// The branch below is gated on the box's hidden state just set here.
		m_Box.hiddenRecursive = m_PrizeType == STW.PrizeType.unknown;
		if (!m_Box.hidden) {			
			// This starts at FreeSpin's index, so a prize type not listed in the switch shows the
			// free-spin icon.
			int textureIndex = 0;
			switch (m_PrizeType) {
				case STW.PrizeType.dollars:
					textureIndex = Dollar;
					break;
				case STW.PrizeType.hire_the_stig:
					textureIndex = Stig;
					break;
				case STW.PrizeType.nuts:
					textureIndex = Nut;
					break;
				case STW.PrizeType.permits:
					textureIndex = Permit;
					break;
				case STW.PrizeType.spins:
					textureIndex = FreeSpin;
					break;
				case STW.PrizeType.token:
					textureIndex = Token;
					break;
			}
			
			m_Icon.textureIndex = textureIndex;
			
			m_Text[2].colour = Color.white;
			m_Text[2].scale = new Vector2(0.6f, 0.6f);
			m_Text[2].localPositionY = -30f;

			if (m_PrizeType == STW.PrizeType.hire_the_stig) {
				m_Text[2].text = string.Format("{0}", HIRE_THE_STIG);
			}
			else if (m_PrizeType == STW.PrizeType.spins) {
				m_Text[2].text = string.Format("{0} x{1}", FREE_SPIN, m_Quantity);
			}
			else if (m_PrizeType == STW.PrizeType.token) {
				m_Text[2].text = string.Format("{0} x{1}", TOKEN, m_Quantity);
			}
			else {
				// Other prizes show a grouped count in invariant culture, e.g. 1234500 becomes "x
				// 1,234,500" whatever the device locale.
				string q = m_Quantity.ToString ("#,#", CultureInfo.InvariantCulture);
				m_Text[2].text = string.Format("x {0}", q);
			}

			m_Box.localPositionY = 50f;
		}
				
		// Chassis mode overrides slot 2 with a yellow status line: level 5 shows the five stars
		// and the fully-upgraded text, and any other level shows the congratulations text.
		if (m_ChassisId != null) {
			m_FiveStars.hidden = m_ChassisLevel != 5;
			if (m_ChassisLevel == 5) {
				m_Text[2].text = FULLY_UPGRADED;
			}
			else {
				m_Text[2].text = CONGRATULATIONS;
			}
			m_Text[2].colour = Dravevia.UIColours.STW_TEXT_YELLOW;
			m_Text[2].scale = new Vector2(0.5f, 0.5f);
			m_Text[2].localPositionY = -30f;
		}
		else {
			m_FiveStars.hidden = true;
		}
	}

	protected override void Start() {
		m_CollectionImageMap = GetComponent<CollectionImageMap>();
		
		// Strings must load before Create, which writes YOU_WON into the heading; the others are
		// read on each Refresh.
		YOU_WON = Dravevia.TextHandler.GetString("youwonMess").ToUpper();
		CONGRATULATIONS = Dravevia.TextHandler.GetString("congratulationsMess");
		FULLY_UPGRADED = Dravevia.TextHandler.GetString("fullyupgradedMess");
		FREE_SPIN = Dravevia.TextHandler.GetString("freespinMess");
		HIRE_THE_STIG = Dravevia.TextHandler.GetString("hirethestigMess").ToUpper();
		TOKEN = Dravevia.TextHandler.GetString("tokenMess");

		Create();
		base.Start();
	}
	
	public bool Open(string chassisId, int chassisLevel) {
		return Open(chassisId, chassisLevel, STW.PrizeType.unknown, 0);
	}
	
	public bool Open(STW.PrizeType prizeType, int quantity) {
		return Open(null, 0, prizeType, quantity);
	}
	
	/// <summary>
	/// A non-null chassisId selects chassis mode and discards prizeType and quantity; otherwise the
	/// prize fields are used and chassisLevel is ignored. State changes and Refresh runs only when
	/// base.Open succeeds, and false means the popup did not open.
	/// </summary>
	public bool Open(string chassisId, int chassisLevel, STW.PrizeType prizeType, int quantity) {
		if (base.Open()) {
			if (chassisId == null) {
				m_ChassisId = null;
				m_ChassisLevel = 0;
				m_PrizeType = prizeType;
				m_Quantity = quantity;
			}
			else {
				m_ChassisId = chassisId;
				m_ChassisLevel = chassisLevel;
				m_PrizeType = STW.PrizeType.unknown;
				m_Quantity = 0;
			}
			
			Refresh();
			return true;
		}
		return false;
	}
	
	public override void Close() {
		base.Close();
	}

}
