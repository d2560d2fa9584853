using UnityEngine;

/// <summary>
/// The garage's column of part locations, chassis to sides: location n edits part type n
/// (GarageHelper). One icon button per location, the selected one highlighted and the recommended
/// part's location marked with the hint. A type not open at the player's XP level shows a lock, and
/// a tap explains which level opens it.
/// </summary>
public class LocationBar : CustomMonoBehaviour
{
	public delegate void OnSelectedLocationChanged(int location);
	public event OnSelectedLocationChanged onSelectedLocationChanged = delegate(int a) { };

	public NuiControlRenderer m_BlendRenderer;
	public LockedCarPartsInfoPopup m_LockedCarPartsInfoPopup;

	private class Element
	{
		public NuiMultiButton button;
		public NuiPicture lockIcon;
		public NuiPicture stigHint;
	}

	// Icon names in carpartType order.
	private static readonly string[] ICONS = { "Chassis", "Engine", "Gearbox", "Tyres", "Brakes", "Roof", "Front", "Rear", "Sides" };
	private static readonly float ELEMENT_STEP = 62.0f;

	private NewTopGarageMenuPage m_MenuPage;
	private NuiContainer m_Container;
	private Element[] m_Elements;
	// The page opens on location 1 (GarageHelper).
	private int m_SelectedLocation = 1;
	private bool m_Locked;
	private bool m_ShowStigHint;
	private CarPartData.carpartType m_StigHintPartType;
	private bool m_RefreshRequired = true;

	/// <summary>
	/// Locks every button, e.g. while the part chooser's buy panel is open.
	/// </summary>
	public bool locked
	{
		get { return m_Locked; }
		set { m_Locked = value; m_RefreshRequired = true; }
	}

	public bool showStigHint
	{
		set { m_ShowStigHint = value; m_RefreshRequired = true; }
	}

	public CarPartData.carpartType stigHintPartType
	{
		set { m_StigHintPartType = value; m_RefreshRequired = true; }
	}

	protected virtual void Start()
	{
		m_MenuPage = GetComponent<NewTopGarageMenuPage>();

		m_Container = NuiContainer.Create("location bar container", new Vector2(585.0f, 290.0f));
		m_Container.parent = m_MenuPage.root;

		m_LockedCarPartsInfoPopup.onBack += delegate { m_LockedCarPartsInfoPopup.Close(); };

		m_Elements = new Element[ICONS.Length];
		for (int i = 0; i < ICONS.Length; ++i)
		{
			// Copied so each handler reports its own location.
			int location = i;
			string normal = "Icon_Garage" + ICONS[i] + "_Normal.png";
			string pressed = "Icon_Garage" + ICONS[i] + "_Pressed.png";
			Element e = new Element();

			// Row 1 is the selected location: it keeps the pressed icon.
			e.button = NuiMultiButton.Create("location " + i, m_BlendRenderer, new Vector2(0.0f, -ELEMENT_STEP * i), new string[,] { { normal, pressed, normal }, { pressed, pressed, pressed } }, Dravevia.UIDEPTH.W);
			e.button.parent = m_Container;
			e.button.lockedColour = MainMenu.lockedButtonColour;
			e.button.downTouchOffset = e.button.upTouchOffset = new Nui.TouchOffset(5.0f);
			e.button.onTouchEnded += delegate(NuiButton a, CustomTouch b) { ButtonClicked(location); };

			e.lockIcon = NuiPicture.Create("lock", m_BlendRenderer, new Vector2(0.0f, 0.0f), "Icon_LockedLarge_Normal.png", Dravevia.UIDEPTH.V);
			e.lockIcon.parent = e.button;
			e.lockIcon.scale = new Vector2(0.5f, 0.5f);

			e.stigHint = NuiPicture.Create("hint", m_BlendRenderer, new Vector2(-45.0f, 0.0f), "Icon_StigHint_B_Normal.png", Dravevia.UIDEPTH.V);
			e.stigHint.parent = e.button;

			m_Elements[i] = e;
		}
	}

	public virtual void Enable()
	{
		// The XP level may have risen since the page was last shown.
		m_RefreshRequired = true;
	}

	protected virtual void Update()
	{
		if (m_RefreshRequired && (m_Elements != null))
		{
			Refresh();
			m_RefreshRequired = false;
		}
	}

	private bool IsLocationOpen(int location)
	{
		return PlayerProgress.GetXPLevel() >= PlayerProgress.GetOpenedOnLevel(GarageHelper.GetPartType(location));
	}

	private void Refresh()
	{
		for (int i = 0; i < m_Elements.Length; ++i)
		{
			Element e = m_Elements[i];
			e.button.index = (i == m_SelectedLocation) ? 1 : 0;
			e.button.locked = m_Locked;
			e.lockIcon.hidden = IsLocationOpen(i);
			e.stigHint.hidden = !m_ShowStigHint || (GarageHelper.GetPartType(i) != m_StigHintPartType);
		}
	}

	private void ButtonClicked(int location)
	{
		if (!IsLocationOpen(location))
		{
			UIAudio.comp.Play(UIAudio.Clip.DefaultLocked);
			m_LockedCarPartsInfoPopup.Open(GarageHelper.GetPartType(location));
			return;
		}

		UIAudio.comp.Play(UIAudio.Clip.DefaultSelect);
		if (location != m_SelectedLocation)
		{
			m_SelectedLocation = location;
			m_RefreshRequired = true;
			onSelectedLocationChanged(location);
		}
	}
}
