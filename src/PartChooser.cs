/*
 * Builds a scrolling list of car part slots for the current part type and vehicle class, plus an
 * info/buy panel that replaces the list when a slot's button is pressed. Public setters and event
 * callbacks only record refresh flags. Update then runs Refresh once and clears the flags, so
 * several changes in one frame coalesce into a single rebuild. Refresh either fills the panel or
 * relabels each slot from GarageBackend ownership and CarPartData availability, then positions a
 * separate scrolling camera that draws the list; swipes drive a coroutine that moves that camera.
 * ButtonClicked decides between using a part, showing info, offering an upgrade or offering a
 * purchase, and raises the matching events. Start must run before Enable or Update, since both
 * read the camera transform and buy panel that Start creates.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PartChooser : CustomMonoBehaviour
{
	/// <summary>
	/// Each event starts with an empty delegate, so it can be raised without a null check even when
	/// nothing has subscribed.
	/// </summary>
	public event EventHandler onUsePart = delegate(CarPartData.carpartType a, int b, int c) { };
	public event EventHandler onBuyPart = delegate(CarPartData.carpartType a, int b, int c) { };
	public event ShowBuyPanelEventHandler onShowBuyPanel = delegate(bool a, CarPartData.carpartType b, int c, int d) { };
	public event HideBuyPanelEventHandler onHideBuyPanel = delegate(CarPartData.carpartType a, int b) { };
	
	/// <summary>
	/// Shared by the use and buy events: index is the slot within the current part type and level
	/// is the upgrade level involved.
	/// </summary>
	public delegate void EventHandler(CarPartData.carpartType partType, int index, int level);
	public delegate void ShowBuyPanelEventHandler(bool buyAllowed, CarPartData.carpartType partType, int index, int level);
	public delegate void HideBuyPanelEventHandler(CarPartData.carpartType partType, int index);
	
	/// <summary>
	/// Opened after a successful purchase when the upgrade lesson conclusion applies and the part
	/// is one of the two IDs checked in the buy handler.
	/// </summary>
	public InfoWithOKInGaragePopup m_InfoWithOKInGaragePopup;
	
	/// <summary>
	/// Widgets for one slot in the list, all rebuilt in place by RefreshElement rather than
	/// recreated.
	/// </summary>
	private class Element
	{
		public NuiContainer container;
		public NuiMultiPicture background;
		public NuiText partLabel;
		public NuiMultiButton button;
		public NuiMultiPicture buttonIcon;
		public NuiText buttonLabel;
		public NuiContainer starContainer;
		public NuiMultiPicture[] stars;
		public NuiPicture overlay;
		public NuiMultiPicture overlayIcon;
		public NuiPicture stigHint;
	}
	
	/// <summary>
	/// Refresh reads isActive to show either this panel or the element list, never both. partIndex
	/// and level identify the part on offer, allowBuy shows the buy button, and isUpgrade picks the
	/// upgrade wording and the star animation.
	/// </summary>
	private class BuyPanel
	{
		public bool isActive;
		public int partIndex;
		public int level;
		public bool allowBuy;
		public bool isUpgrade;
		
		public NuiContainer container;
		public NuiPicture background;
		public NuiText title;
		public NuiFlowingText description;
		public NuiText buttonInfo;
		public NuiButton buyButton;
		public NuiText buyButtonLabel;
		public NuiMultiPicture buyButtonIcon;
		public NuiButton backButton;
		public NuiContainer starContainer;
		public NuiMultiPicture[] stars;
	}
	
	/// <summary>
	/// Each bit records one reason a refresh is pending. Refresh inspects only ComponentEnabled,
	/// PartTypeChanged and CurrentPartChanged to choose camera handling; the others just cause a
	/// refresh. All covers bits 0 to 7.
	/// </summary>
	[System.FlagsAttribute]
	protected enum RefreshFlags
	{
		None					= 0,

		VehicleClassChanged		= 1 << 0,
		PartTypeChanged			= 1 << 1,
		CurrentPartChanged		= 1 << 2,
		ContainerEnabled		= 1 << 3,
		ComponentEnabled		= 1 << 4,
		OnHidePanel				= 1 << 5,
		OnShowPanel				= 1 << 6,
		NutsOrDollarsIncreased	= 1 << 7,

		All	= 0xff
	};
	
	/// <summary>
	/// ELEMENT_STEP is the vertical gap between slots and converts a slot index to a camera Y. Star
	/// s is filled when level &gt;= s, so level 0 shows one star and MAX_PART_LEVEL 4 fills all
	/// five.
	/// </summary>
	private static readonly float ELEMENT_STEP		= 148.0f;
	private static readonly int MAX_PART_LEVEL		= 4;
	private static readonly int NUM_STARS			= 5;

	private CarPartData.vehicleClasses		m_VehicleClass;
	private CarPartData.carpartType			m_PartType;
	private int								m_CurrentPartSelected;
	/// <summary>
	/// The hint appears only on the slot whose type and index both match, and only while
	/// m_ShowStigHint is true. These setters raise no refresh flag, so a change shows at the next
	/// refresh.
	/// </summary>
	private bool							m_ShowStigHint;
	private CarPartData.carpartType			m_StigHintPartType;
	private int								m_StigHintPartIndex;
	
	protected RefreshFlags	m_RefreshFlags	= RefreshFlags.None;
	
	/// <summary>
	/// Element widgets use the Scrolling renderers. Start takes their camera from
	/// m_ScrollingSolidRenderer, and moving that camera scrolls the list. The title and buy panel
	/// use the other renderers.
	/// </summary>
	public NuiControlRenderer m_SolidRenderer;
	public NuiControlRenderer m_BlendRenderer;
	public NuiControlRenderer m_StencilTextRenderer;
	public NuiControlRenderer m_GothicTextRenderer;
	public NuiControlRenderer m_ScrollingSolidRenderer;
	public NuiControlRenderer m_ScrollingBlendRenderer;
	public NuiControlRenderer m_ScrollingStencilTextRenderer;
	public NuiControlRenderer m_ScrollingGothicTextRenderer;
	public NuiControlRenderer m_ScrollingOverlayBlendRenderer;
	public NuiControlRenderer m_BackgroundRenderer;
	
	private NewTopGarageMenuPage 	m_MenuPage;
	private NuiContainer 		m_Container;
	private NuiPicture 			m_Background;
	private NuiText 			m_Title;
	private NuiContainer		m_ElementsContainer;
	/// <summary>
	/// Set by RefreshElement when the selected slot offers an upgrade and PlayerProgress asks for a
	/// flash. Refresh clears it first, and Update pulses the flagged button's up colour.
	/// </summary>
	private Element 			elementtoflash;
	private bool 				flashanelement;
	private BuyPanel 			m_BuyPanel;
	/// <summary>
	/// The list only grows; slots beyond m_PartCount stay allocated but hidden.
	/// </summary>
	private List<Element>		m_Elements;
	private int 				m_PartCount 			= 0;
	private NuiTouchArea 		m_TouchArea;
	
	/// <summary>
	/// m_Factor is the last vertical touch delta times m_SwipeFactor. m_ScrollingCameraDelta is the
	/// camera speed in units per second that PositionScrollingCamera applies each frame.
	/// </summary>
	private float				m_Factor;
	public float m_SwipeFactor		= 90.0f;
	public float m_FactorThreshold= 0.5f;
	private float				m_ScrollingCameraDeltaAmount= 400.0f;
	private float				m_ScrollingCameraDelta;
	private Transform			m_ScrollingCameraTransform;
	
	/// <summary>
	/// Exclusive bounds that PositionScrollingCamera keeps the camera Y within; Refresh recomputes
	/// the minimum from the part count.
	/// </summary>
	private float				m_MaxScrollingCameraY;
	private float				m_MinScrollingCameraY;
	
	/// <summary>
	/// Localised labels loaded once in Start; they are null until then.
	/// </summary>
	private string				USE;
	private string				LEVEL;
	private string				PART_INFO;
	private string				UPGRADE;
	private string				BUY_UPGRADE;
	private string				BUY_PART;
	private string				PART_SELECT;

	/// <summary>
	/// The flag is set only when the value actually changes, so reassigning the same class triggers
	/// no refresh. The same pattern applies to partType and currentPartSelected.
	/// </summary>
	public CarPartData.vehicleClasses vehicleClass
	{
		set
		{
			if (m_VehicleClass !=  value)
			{
				m_VehicleClass = value;
				SetRefreshFlag(RefreshFlags.VehicleClassChanged);
			}
		}
	}
	
	public CarPartData.carpartType partType
	{
		set
		{
			if (m_PartType !=  value)
			{
				m_PartType = value;
				SetRefreshFlag(RefreshFlags.PartTypeChanged);
			}
		}
	}
	
	public int currentPartSelected
	{
		set
		{
			if (m_CurrentPartSelected !=  value)
			{
				m_CurrentPartSelected = value;
				SetRefreshFlag(RefreshFlags.CurrentPartChanged);
			}
		}
	}
	
	public bool showStigHint
	{
		set
		{
			m_ShowStigHint = value;
		}
	}
	
	public CarPartData.carpartType stigHintPartType
	{
		set
		{
			m_StigHintPartType = value;
		}
	}
	
	public int stigHintPartIndex
	{
		set
		{
			m_StigHintPartIndex = value;
		}
	}
	
	/// <summary>
	/// True only when every bit of flag is set, so passing a combined value requires all of its
	/// bits.
	/// </summary>
	protected bool IsRefreshFlagSet(RefreshFlags flag)
	{
		return ((m_RefreshFlags & flag) == flag);
	}
	
	protected bool IsAnyRefreshFlagSet()
	{
		return (m_RefreshFlags != RefreshFlags.None);
	}
	
	private void SetRefreshFlag(RefreshFlags flag)
	{
		m_RefreshFlags |= flag;
	}
	
	private void ClearRefreshFlags()
	{
		m_RefreshFlags = RefreshFlags.None;
	}
	
	/// <summary>
	/// Builds the container under the menu page root, hooks re-enable and store purchase
	/// notifications to refresh flags, then calls Create. The camera transform is cached first
	/// because Enable, the scroll coroutine and IsElementInView all read it.
	/// </summary>
	protected virtual void Start()
	{
		m_MenuPage = GetComponent<NewTopGarageMenuPage>();

		USE			= Dravevia.TextHandler.GetString("useMess");
		LEVEL		= Dravevia.TextHandler.GetString("levelMess");
		PART_INFO	= Dravevia.TextHandler.GetString("partinfoMess");
		PART_SELECT	= Dravevia.TextHandler.GetString("partselectMess");
		BUY_PART	= Dravevia.TextHandler.GetString("buypartMess");
		UPGRADE		= Dravevia.TextHandler.GetString("upgradeMess");
		BUY_UPGRADE = Dravevia.TextHandler.GetString("buyupgradeMess");

		m_ScrollingCameraTransform = m_ScrollingSolidRenderer.m_RenderingCamera.camera.transform;
		
		m_Container = NuiContainer.Create("part chooser container", new Vector2(-355.0f, 172.0f));
		m_Container.parent = m_MenuPage.root;

		// Re-enabling the container schedules a refresh so slots show current ownership; disabling
		// does nothing.
		m_Container.onDisabledChanged += delegate(NuiBaseControl a)
		{
			if (!m_Container.disabled)
			{
				SetRefreshFlag(RefreshFlags.ContainerEnabled);
			}
		};

		// Matched by the removals in OnDestroy, so the static Store events stop calling into a
		// destroyed component.
		Store.onPurchaseNutsSucceeded += PurchaseSucceeded;
		Store.onPurchaseDollarsSucceeded += PurchaseSucceeded;
		
		Create();
	}
	
	void OnDestroy()
	{
		Store.onPurchaseNutsSucceeded -= PurchaseSucceeded;
		Store.onPurchaseDollarsSucceeded -= PurchaseSucceeded;
	}
			

	/// <summary>
	/// A currency purchase only schedules a refresh; the new balance is read by whatever Refresh
	/// calls.
	/// </summary>
	void PurchaseSucceeded(int obj)
	{
		SetRefreshFlag(RefreshFlags.NutsOrDollarsIncreased);
	}
	
	protected virtual void Update()
	{
		// Refresh runs before the flags are cleared because it reads them to decide how to move
		// the camera.
		if (IsAnyRefreshFlagSet())
		{
			Refresh();
			ClearRefreshFlags();
		}

		// Do flashy stuff.
		Color flashColour = Color.white;
		flashColour.a = 1.0f;

		// The counter advances 60 steps per second, wraps every 32 steps, and folds into a 0..15
		// triangle, so brightness ranges 0.5 to about 0.97 over roughly 0.53 s. At Time.time 0.3:
		// 18, fold to 13, 13/32 + 0.5 = 0.906.
		float flashVal = Time.time * 60.0f;

		int flashIterator = (int)flashVal;
		flashIterator &= 31;
		
		if (flashIterator > 15)
		{
			flashIterator = 31 - flashIterator;
		}
		
		flashVal = flashIterator / 32.0f;
		flashVal += 0.5f;
		flashColour.r = flashVal;
		flashColour.g = flashVal;
		flashColour.b = flashVal;
  
		// The buy button pulses only while the panel offers an upgrade or a purchase.
		if (m_BuyPanel.isUpgrade || m_BuyPanel.allowBuy)
		{
			m_BuyPanel.buyButton.upColour = flashColour;
		}
		
		if (flashanelement)
		{
			elementtoflash.button.upColour = flashColour;
		}
	}
	
	/// <summary>
	/// Returns the camera to the top and restarts the scroll coroutine. ComponentEnabled makes the
	/// next Refresh scroll to the selected slot again.
	/// </summary>
	public virtual void Enable()
	{
		ResetScrollingCamera();
		StartCoroutine(PositionScrollingCamera());
		SetRefreshFlag(RefreshFlags.ComponentEnabled);
	}
	
	/// <summary>
	/// Stops every coroutine on this component, including the scroll loop and any upgrade star
	/// animation.
	/// </summary>
	public virtual void Disable()
	{
		StopAllCoroutines();
	}
	
	/// <summary>
	/// Runs until stopped. A step that would reach or pass either bound is skipped entirely rather
	/// than clamped, so the camera stops short of the limit.
	/// </summary>
	private IEnumerator PositionScrollingCamera()
	{
		while (true)
		{
			Vector3 p = m_ScrollingCameraTransform.position;
			float offset = Time.deltaTime * m_ScrollingCameraDelta;
			
			if (((p.y + offset) < m_MaxScrollingCameraY) &&
				((p.y + offset) > m_MinScrollingCameraY))
			{
				p.y += offset;
				m_ScrollingCameraTransform.position = p;
			}
			
			yield return null;
		}
	}

	/// <summary>
	/// In goal or locked garage mode there is one slot whose button acts on the current selection
	/// and no swipe area. Otherwise eight slots are made up front and Refresh adds more if the part
	/// type needs them. m_TouchArea stays null in the locked case, which is why Refresh repeats the
	/// same test before using it.
	/// </summary>
	private void Create()
	{
		m_Background = NuiPicture.Create("background", m_BackgroundRenderer, new Vector2(0.0f, 0.0f), "GaragePartsBackground_Normal.png", Dravevia.UIDEPTH.X);
		m_Background.parent = m_Container;
		m_Background.verticalAnchor = Nui.VerticalAnchor.Top;
		
		m_Title = NuiText.Create("title", m_GothicTextRenderer, new Vector2(9.0f, 3.0f), "LOCATION CUSTOMIZATIONS", 0.4f, Color.white, Dravevia.UIDEPTH.W);
		m_Title.parent = m_Background;
		m_Title.spacing = -4;
		
		m_ElementsContainer = NuiContainer.Create("elements container", new Vector2(9.0f, 20.0f));
		m_ElementsContainer.parent = m_Background;
		
		m_BuyPanel = CreateBuyPanel();
		
		m_Elements = new List<Element>();
		
		if ((Game.comp.IsPlayingGoal()) ||
		    (Game.comp.LockGarageInFC()))	// LockGarageInFC() needed for new beginner/tutorial garage.
		{
			// No customisation allowed (you just use what you've got) while playing a goal.
			Element element = CreateElement(0);
			m_Elements.Add(element);
		}
		else
		{
			// Normal wheelspin; customisation allowed.
			
			// Create some dummy elements for now.
			for (int i = 0; i < 8; ++i)
			{
				Element element = CreateElement (i);
				m_Elements.Add(element);
			}
		}
		
		if (!Game.comp.IsPlayingGoal() && !Game.comp.LockGarageInFC())	// LockGarageInFC() needed for new beginner/tutorial garage.
			CreateSwipeBox();
	}
	
	private void CreateSwipeBox()
	{
		// The touch area sits over the list and takes swipe input for scrolling.
		m_TouchArea = NuiTouchArea.Create("touch area", m_SolidRenderer, new Vector2(10.0f, -290.0f), new Vector2(250.0f, 520.0f));
		m_TouchArea.parent = m_Container;
		m_TouchArea.horizontalAnchor = Nui.HorizontalAnchor.Center;
		m_TouchArea.verticalAnchor = Nui.VerticalAnchor.Center;
		m_TouchArea.onTouchBegan += delegate(NuiTouchArea a, CustomTouch b) { SwipeStarted(); };
		m_TouchArea.onTouchMoved += delegate(NuiTouchArea sender, CustomTouch touch)
		{
			// With m_SwipeFactor 90 and threshold 0.5, a vertical delta above about 0.0056 counts
			// as a swipe. A delta of 0.01 gives a factor of 0.9 and a camera speed of -360, moving
			// the camera down toward later slots, which sit at more negative Y.
			m_Factor = m_SwipeFactor * touch.deltaPosition.y;
			
			if (Mathf.Abs(m_Factor) > m_FactorThreshold)
			{
				// Ignore further touches to the element chooser until we've finished swiping.
				// We have to do this even if the swipe ends, so that we don't trigger the tips.
				// But only do it if this event was a genuine vertical movement.
				
				if (!m_ElementsContainer.disabled)
				{
					m_ElementsContainer.disabledRecursive = true;
				}
				
				m_ScrollingCameraDelta = -m_ScrollingCameraDeltaAmount * m_Factor;
			}
		};
		
		m_TouchArea.onTouchNotMoved += delegate(NuiTouchArea a, CustomTouch b)
		{
			// A stationary touch stops scrolling but leaves the slots disabled until the touch
			// ends.
			m_Factor = 0.0f;
			m_ScrollingCameraDelta = 0.0f;
		};
		
		m_TouchArea.onTouchAborted += delegate(NuiTouchArea a, CustomTouch b) { SwipeEnded(); };
		m_TouchArea.onTouchEnded += delegate(NuiTouchArea a, CustomTouch b) { SwipeEnded(); };
	}
	
	private void SwipeStarted()
	{
		m_Factor = 0.0f;
	}
	
	/// <summary>
	/// Re-enabling the whole container also enables buttons that are off screen, so RefreshButtons
	/// disables them again.
	/// </summary>
	private void SwipeEnded()
	{
		m_Factor = 0.0f;
		m_ScrollingCameraDelta = 0.0f;
		m_ElementsContainer.disabledRecursive = false;
		
		RefreshButtons();
	}
	
	/// <summary>
	/// Labels one slot from ownership and availability. Owned slots show info, upgrade or use.
	/// Unowned slots show a price with icon 0 for nuts, 1 for dollars or 2 for viewers, or a
	/// required level. Stars are hidden for no-part entries, and the locked overlay appears when
	/// the part is not allowed.
	/// </summary>
	private void RefreshElement(PartChooser.Element e, int index)
	{
		string name = CarPartData.FindNameStringforCarPart(m_PartType, m_VehicleClass, index, 0);
		int? ownershipLevel = GarageBackend.comp.GetPartOwnershipLevel(m_PartType, index);
		bool isOwned = (ownershipLevel != null);
		bool allowed = GarageBackend.comp.IsPartAllowed(m_PartType, index);
		bool noPart = GarageBackend.comp.IsPartNoPart(m_PartType, index);
		
		e.partLabel.text = name.ToUpper();
		
		e.background.textureIndex = ((m_CurrentPartSelected == index) ? 1 : 0);
		
		// Resets any flash colour Update applied earlier; the flash is reassigned below only if
		// still wanted.
		e.button.upColour = Color.white;
		
		e.stigHint.hidden = ((m_ShowStigHint == false) ||
							 (m_StigHintPartType != m_PartType) ||
							 (m_StigHintPartIndex != index));
		
		if (isOwned)
		{
			// Owned button.
			e.button.index = 0;
			e.button.locked = false;
			e.buttonLabel.hidden = false;

			if ((Game.comp.IsPlayingGoal()) ||
			    (Game.comp.LockGarageInFC()))		// LockGarageInFC() needed for new beginner/tutorial garage.
			{
				e.buttonLabel.text = PART_INFO;
			}
			else
			{
				if (m_CurrentPartSelected == index)
				{
					if ((noPart == true) ||
					    ((ownershipLevel == MAX_PART_LEVEL) && (ownershipLevel != null)))
					{
						e.buttonLabel.text = PART_INFO;
					}
					else
					{
						e.buttonLabel.text = UPGRADE;
						
						if(PlayerProgress.ShouldWeFlashTheCarUpgradeButton() == true)
						{
							elementtoflash = e;
							flashanelement = true;						
						}
					}
				}
				else
				{
					e.buttonLabel.text = USE;
				}
			}
			
			e.buttonLabel.colour = Color.white;
			e.buttonLabel.horizontalAnchor = Nui.HorizontalAnchor.Center;
			e.buttonIcon.hidden = true;
		}
		else
		{
			CarPartData.availabilityCondition availability = CarPartData.GetCarPartAvailabilityCondition(m_PartType, m_VehicleClass, index, 0);
			int auth = CarPartData.GetCarPartAvailabilityUser1(m_PartType, m_VehicleClass, index, 0);
			
			e.button.index = 0;
			e.buttonIcon.hidden = false;
			e.buttonLabel.hidden = false;
			e.buttonLabel.horizontalAnchor = Nui.HorizontalAnchor.Right;
			e.buttonLabel.colour = Color.white;
				
			if ((Game.comp.IsPlayingGoal()) ||
			    (Game.comp.LockGarageInFC()))	// LockGarageInFC() needed for new beginner/tutorial garage.
			{
				e.buttonIcon.hidden = true;
				e.buttonLabel.text = USE;
				e.button.locked = true;
			}
			else if (availability == CarPartData.availabilityCondition.A_Coins)
			{
				e.buttonLabel.text 		= auth.ToString();
				e.buttonIcon.textureIndex = 0;
				e.button.locked 		= false;
				
				e.buttonLabel.colour = e.button.locked ? Dravevia.UIColours.RED : Color.white;
			}
			else if (availability == CarPartData.availabilityCondition.A_Dollars)
			{
				e.buttonLabel.text 		= auth.ToString();
				e.buttonIcon.textureIndex = 1;
				e.button.locked 		= false;
				
				e.buttonLabel.colour = e.button.locked ? Dravevia.UIColours.RED : Color.white;
			}
			else if (availability == CarPartData.availabilityCondition.A_XPLevel)
			{
				// The number shown is auth + 1, so an auth of 4 displays LEVEL 5.
				e.buttonLabel.text 						= LEVEL + " " + (auth + 1).ToString();
				e.buttonLabel.horizontalAnchor 			= Nui.HorizontalAnchor.Center;
				e.buttonIcon.hidden 					= true;
				e.button.locked 						= false;
			}
			else if (availability == CarPartData.availabilityCondition.A_Viewers)
			{
				e.buttonLabel.text 	= auth.ToString();
				e.buttonIcon.textureIndex 	= 2;
				e.buttonIcon.hidden = false;
				e.button.locked 	= false;
			}
			else
			{
				e.buttonIcon.hidden = true;
				e.buttonLabel.text = "fixme";
				e.button.locked = true;
			}
		}
		
		e.starContainer.hiddenRecursive = noPart;
		
		if (!e.starContainer.hidden)
		{
			for (int s = 0; s < NUM_STARS; ++s)
			{
				NuiMultiPicture star = e.stars[s];
				
				// Stars up to and including the owned level are filled, so level 2 fills stars 0,
				// 1 and 2.
				if (isOwned && (ownershipLevel != null) && ((int)ownershipLevel >= s))
				{
					// Star filled.
					star.textureIndex = 1;
				}
				else
				{
					// Star empty.
					star.textureIndex = 0;
				}
			}
		}
		
		// This runs after the branches above, so a disallowed part ends up locked whatever they
		// set.
		e.overlay.hiddenRecursive = allowed;
		if(! e.overlay.hidden)
		{
			e. button.locked = true;
		}

	}
	
	/// <summary>
	/// Slot index places the slot at Y = -148 * index, so slot 3 sits at -444. The index is
	/// captured by the button handler, so each slot reports its own index unless the garage is
	/// locked.
	/// </summary>
	private Element CreateElement(int index)
	{
		float x = 0.0f;
		float y = -ELEMENT_STEP * index;
		
		Element e = new Element();
		
		e.container = NuiContainer.Create("element " + index, new Vector2(x, y));
		e.container.parent = m_ElementsContainer;
		
		e.background = NuiMultiPicture.Create("background", m_ScrollingSolidRenderer, new Vector2(0.0f, 0.0f), new string[]{"PartBox_Normal.png", "PartBox_Pressed.png"}, Dravevia.UIDEPTH.W);
		e.background.parent = e.container;
		
		float label_scale = 0.475f;

		if (Game.UsingAlternateFont())
			label_scale = 0.425f;
		
		e.partLabel = NuiText.Create("part label", m_ScrollingGothicTextRenderer, new Vector2(0.0f, 70.0f), "PART NAME HERE", label_scale, Color.white, Dravevia.UIDEPTH.V);
		e.partLabel.parent = e.background;
		e.partLabel.spacing = -3;
		e.partLabel.horizontalAnchor = Nui.HorizontalAnchor.Center;

		// Each row lists normal, pressed and gray textures for one button colour.
		string[,] buttonNames = {{ "ButtonGreen_496x128_Normal.png", "ButtonGreen_496x128_Pressed.png", "ButtonGray_496x128_Normal.png" },
								 { "ButtonYellow_496x128_Normal.png", "ButtonYellow_496x128_Pressed.png", "ButtonGray_496x128_Normal.png" }};

		e.button = NuiMultiButton.Create("button", m_ScrollingBlendRenderer, new Vector2(0.0f, -33.0f), buttonNames, Dravevia.UIDEPTH.V);
		e.button.parent = e.background;
		e.button.onTouchEnded += delegate(NuiButton sender, CustomTouch touch)
		{
			if ((Game.comp.IsPlayingGoal()) ||
			    (Game.comp.LockGarageInFC()))	// LockGarageInFC() needed for new beginner/tutorial garage.
			{
				// If playing FC, the part to use is the currently selected part, not the one clicked (because only one button exists).
				ButtonClicked(m_CurrentPartSelected);
			}
			else
			{
				ButtonClicked(index);
			}

			UIAudio.comp.Play(UIAudio.Clip.DefaultSelect);
		};

		label_scale = 0.45f;

		if (Game.UsingAlternateFont())
			label_scale = 0.4f;

		e.buttonLabel = NuiText.Create("label", m_ScrollingStencilTextRenderer, new Vector2(0.0f, 20.0f), "LABEL", label_scale, Color.white, Dravevia.UIDEPTH.U);
		e.buttonLabel.horizontalAnchor = Nui.HorizontalAnchor.Right;
		e.buttonLabel.parent = e.button;
		
		e.buttonIcon = NuiMultiPicture.Create("icon", m_ScrollingBlendRenderer, new Vector2(-4.0f, -18.0f), new string[]{"Icon_GoldNutMedium_Normal.png", "Icon_StigDollarMedium_Normal.png", "Icon_ViewersMedium_Normal.png"}, Dravevia.UIDEPTH.U);
		e.buttonIcon.horizontalAnchor = Nui.HorizontalAnchor.Left;
		e.buttonIcon.parent = e.buttonLabel;
		e.buttonIcon.textureIndex = 0;
		
		e.starContainer = NuiContainer.Create("stars", new Vector2(-80.0f, 15.0f));
		e.starContainer.parent = e.background;
		e.stars = new NuiMultiPicture[NUM_STARS];
		
		// The star container sits at x -80, so dir is 40 and the five stars land at x 0, 40, 80,
		// 120 and 160.
		x = 0.0f;
		y = 0.0f;
		
		float dir = -e.starContainer.localPosition.x * 0.5f;
		
		for (int s = 0; s < NUM_STARS; ++s)
		{
			e.stars[s] = NuiMultiPicture.Create("star " + s, m_ScrollingBlendRenderer, new Vector2(x, y), new string[]{"UpgradeStarEmpty_Normal.png", "UpgradeStar_Normal.png"}, Dravevia.UIDEPTH.V);
			e.stars[s].horizontalAnchor = Nui.HorizontalAnchor.Center;
			e.stars[s].parent = e.starContainer;
			e.stars[s].textureIndex = 0;
			
			x += dir;
		}
		
		e.overlay = NuiPicture.Create("overlay", m_ScrollingOverlayBlendRenderer, new Vector2(0.0f, 0.0f), "PartBoxLockedOverlay_Normal.png", Dravevia.UIDEPTH.T);
		e.overlay.parent = e.background;
		e.overlayIcon =	NuiMultiPicture.Create("overlay icon", m_ScrollingOverlayBlendRenderer, new Vector2(0.0f, -20.0f), new string[]{"Icon_LockedLarge_Normal.png"}, Dravevia.UIDEPTH.S);
		e.overlayIcon.parent = e.overlay;
		
		e.stigHint = NuiPicture.Create("hint", m_ScrollingOverlayBlendRenderer, new Vector2(130.0f, 0.0f), "Icon_StigHint_B_Normal.png", Dravevia.UIDEPTH.U);
		e.stigHint.parent = e.button;
		
		return e;
	}
	
	/// <summary>
	/// Builds the panel widgets and wires them to this component's state. The buy handler spends
	/// through GarageBackend. On success it reports to analytics, raises onBuyPart, closes the
	/// panel and may open the upgrade lesson popup. On failure it opens the nuts store for
	/// coin-priced parts and the dollars store for every other condition.
	/// </summary>
	private BuyPanel CreateBuyPanel()
	{
		BuyPanel b = new BuyPanel();
		
		b.container = NuiContainer.Create("buy panel container", new Vector2(9.0f, -293.0f));
		b.container.parent = m_Background;
		
		b.background = NuiPicture.Create("background", m_SolidRenderer, new Vector2(0.0f, 0.0f), "PartBackground_Normal.png", Dravevia.UIDEPTH.W);
		b.background.parent = b.container;

		float font_scale = 0.475f;

		if (Game.UsingAlternateFont())
			font_scale = 0.425f;

		b.title = NuiText.Create("title", m_GothicTextRenderer, new Vector2(0.0f, 255.0f), "PART TITLE", font_scale, Color.white, Dravevia.UIDEPTH.V);
		b.title.horizontalAnchor = Nui.HorizontalAnchor.Center;
		b.title.parent = b.background;
		b.title.spacing = -3;

		font_scale = 0.45f;

		if (Game.UsingAlternateFont())
			font_scale = 0.435f;

		b.description = NuiFlowingText.Create("description", m_GothicTextRenderer, new Vector2(0.0f, 170.0f), 280.0f, "PART DESCRIPTION HERE", font_scale, Color.white, Dravevia.UIDEPTH.V);
		b.description.parent = b.background;
		b.description.characterSpacing = -3;
		
		if (Game.UsingAlternateFont())
		{
			b.description.lineSpacingScale = 0.9f;
		}
		
		b.description.horizontalAnchor = Nui.HorizontalAnchor.Center;

		if (Game.isJapanese || Game.isKorean || Game.isChinese)
		{
			b.description.lineSpacingScale = 1.0f;
		}

		b.buttonInfo = NuiText.Create("button info", m_GothicTextRenderer, new Vector2(0.0f, -10.0f), "UPGRADE", 0.475f, Color.white, Dravevia.UIDEPTH.V);
		b.buttonInfo.horizontalAnchor = Nui.HorizontalAnchor.Center;
		b.buttonInfo.parent = b.background;
		b.buttonInfo.spacing = -3;
		
		b.buyButton = NuiButton.Create("buy button", m_BlendRenderer, new Vector2(0.0f, -95.0f), "ButtonGreen_496x128_Normal.png", "ButtonGreen_496x128_Pressed.png", "ButtonGray_496x128_Normal.png", Dravevia.UIDEPTH.U);
		b.buyButton.parent = b.background;
		b.buyButton.onTouchEnded += delegate(NuiButton a, CustomTouch touch)
		{
			// Costs are captured before spending and are used only for the analytics report; only
			// the field matching the availability condition is nonzero.
			int partID = CarPartData.CalculatePartID((int)Game.comp.selectedCar, m_PartType, m_BuyPanel.partIndex, m_BuyPanel.level);
			int coinCost = 0;
			int dollarCost = 0;
			
			int auth 		= CarPartData.GetCarPartAvailabilityUser1(m_PartType, m_VehicleClass, m_BuyPanel.partIndex, m_BuyPanel.level);
			CarPartData.availabilityCondition availability = CarPartData.GetCarPartAvailabilityCondition(m_PartType, m_VehicleClass, m_BuyPanel.partIndex, m_BuyPanel.level);
			
			if (availability == CarPartData.availabilityCondition.A_Coins)
			{
				coinCost = auth;
			}
			
			if (availability == CarPartData.availabilityCondition.A_Dollars)
			{
				dollarCost = auth;
			}
			
			bool success = GarageBackend.comp.PlayerSpendOnPart(m_PartType, m_BuyPanel.partIndex, m_BuyPanel.level, true);
			
			if (success)
			{
				// Report a successful part purchase to analytics.
				string partName = CarPartData.FindNameStringforCarPart(m_PartType, m_VehicleClass, m_BuyPanel.partIndex, m_BuyPanel.level);
				Game.comp.analytics.CarPartPurchased(partName, partID, coinCost, dollarCost);
				
				onBuyPart(m_PartType, m_BuyPanel.partIndex, m_BuyPanel.level);
				
				// Closing follows the same path as the back button: clear isActive, raise
				// onHideBuyPanel, then flag a refresh so the list returns.
				m_BuyPanel.isActive = false;
				onHideBuyPanel(m_PartType, m_BuyPanel.partIndex);
				
				SetRefreshFlag(RefreshFlags.OnHidePanel);
				UIAudio.comp.Play(UIAudio.Clip.DefaultSelect);

				// Show the conclusion for the upgrade lesson when the upgraded part is an engine or gearbox.
				if (PlayerProgress.IsItAppropriateToShowUpgradeLessonConclusion())
				{
					string part_id = CarPartData.FindIDforCarPart(m_PartType, m_VehicleClass, m_BuyPanel.partIndex);
					
					if (part_id == "ID_muscleV8" || part_id == "ID_sports400bhp")
					{
						m_InfoWithOKInGaragePopup.Open(2, Dravevia.TextHandler.GetString("justupgradedMess"),
															Dravevia.TextHandler.GetString("vehiclepropertyimportantMess"));
						PlayerProgress.SetDrawAttentionToVehicleProperties(true);
					}
				}
			}
			else
			{
				Dev.Log ("NOT ENOUGH FUNDS");
				
				if (availability == CarPartData.availabilityCondition.A_Coins)
				{
					Store.comp.OpenNutsPopup(true);
				}
				else
				{
					Store.comp.OpenDollarsPopup(true);
				}
			}
		};
		
		b.buyButtonLabel = NuiText.Create("label", m_StencilTextRenderer, new Vector2(-20.0f, 20.0f), "1000", 0.45f, Color.white, Dravevia.UIDEPTH.T);
		b.buyButtonLabel.horizontalAnchor = Nui.HorizontalAnchor.Right;
		b.buyButtonLabel.parent = b.buyButton;
		
		b.buyButtonIcon = NuiMultiPicture.Create("icon", m_BlendRenderer, new Vector2(-4.0f, -18.0f), new string[]{"Icon_GoldNutMedium_Normal.png", "Icon_StigDollarMedium_Normal.png"}, Dravevia.UIDEPTH.T);
		b.buyButtonIcon.horizontalAnchor = Nui.HorizontalAnchor.Left;
		b.buyButtonIcon.parent = b.buyButtonLabel;
		b.buyButtonIcon.textureIndex = 0;
		
		b.backButton = NuiButton.Create("back button", m_BlendRenderer, new Vector2(0.0f, -200.0f), "Button_Back_Normal.png", "Button_Back_Pressed.png", Dravevia.UIDEPTH.U);
		b.backButton.parent = b.background;
		b.backButton.onTouchEnded += delegate(NuiButton a, CustomTouch touch)
		{
			m_BuyPanel.isActive = false;
			onHideBuyPanel(m_PartType, m_BuyPanel.partIndex);
			
			SetRefreshFlag(RefreshFlags.OnHidePanel);
			UIAudio.comp.Play(UIAudio.Clip.DefaultBack);
		};
		
		b.starContainer = NuiContainer.Create("stars", new Vector2(-80.0f, 205.0f));
		b.starContainer.parent = b.background;
		b.stars = new NuiMultiPicture[NUM_STARS];
		
		float x = 0.0f;
		float y = -12.0f;
		
		// The star container is at x -80, so dir is 40, matching the star spacing on each slot.
		float dir = -b.starContainer.localPosition.x * 0.5f;
		
		for (int s = 0; s < NUM_STARS; ++s)
		{
			b.stars[s] = NuiMultiPicture.Create("star " + s, m_BlendRenderer, new Vector2(x, y), new string[]{"UpgradeStarEmpty_Normal.png", "UpgradeStar_Normal.png"}, Dravevia.UIDEPTH.V);
			b.stars[s].horizontalAnchor = Nui.HorizontalAnchor.Center;
			b.stars[s].parent = b.starContainer;
			b.stars[s].textureIndex = 0;
			
			x += dir;
		}
		
		// These handlers start and stop the star animation with the panel. Using the coroutine's
		// name lets StopCoroutine find it.
		onShowBuyPanel +=
			delegate(bool allowed, CarPartData.carpartType partType, int index, int level)
			{
				if (m_BuyPanel.isUpgrade)
				{
					StartCoroutine("AnimateUpgradeStar");
				}
			};
		
		onHideBuyPanel +=
			delegate(CarPartData.carpartType partType, int index)
			{
				if (m_BuyPanel.isUpgrade)
				{
					StopCoroutine("AnimateUpgradeStar");
				}
			};
		
		return b;
	}
	
	/// <summary>
	/// Pulses the star for the offered level between scales 0.75 and 1.25; PingPong at speed 3
	/// completes a cycle every two thirds of a second. Upgrades are offered only below
	/// MAX_PART_LEVEL, so the level is at most 4, a valid star index.
	/// </summary>
	private IEnumerator AnimateUpgradeStar()
	{
		NuiMultiPicture star = m_BuyPanel.stars[m_BuyPanel.level];
		star.scale = Vector2.one;

		while (true)
		{
			float speed = 3.0f;
			float t = Mathf.PingPong(Time.time * speed, 1.00f);
			float s = Mathf.Lerp(0.75f, 1.25f, t);

			star.scale = new Vector2(s, s);
			yield return null;
		}
	}
	
	/// <summary>
	/// Y 0 puts slot 0 at the top of the view.
	/// </summary>
	private void ResetScrollingCamera()
	{
		Vector3 p = m_ScrollingCameraTransform.position;
		p.y = 0.0f;
		m_ScrollingCameraTransform.position = p;
	}
	
	/// <summary>
	/// Targets Y = -148 * selected, limited to the minimum. With 10 parts the minimum is -1006.4,
	/// so selecting slot 9 (-1332) stops the camera at -1006.4.
	/// </summary>
	private void AdjustScrollingCameraForSelectedPart(bool onlyWhenNotInView)
	{
		Vector3 p = m_ScrollingCameraTransform.position;
		
		if (!onlyWhenNotInView || !IsElementInView(m_CurrentPartSelected))
		{
			p.y = Mathf.Max(-ELEMENT_STEP * m_CurrentPartSelected, m_MinScrollingCameraY);
		}
		
		m_ScrollingCameraTransform.position = p;
	}
	
	private void Refresh()
	{
		// RefreshElement sets this again only for the selected slot when it qualifies.
		flashanelement = false;
		// Enable/disable panels - only one can be shown at once.
		m_BuyPanel.container.hiddenRecursive  = !m_BuyPanel.isActive;
		m_ElementsContainer.hiddenRecursive  = m_BuyPanel.isActive;
		
		if (!Game.comp.IsPlayingGoal()
			&& !Game.comp.LockGarageInFC())	// LockGarageInFC() needed for new beginner/tutorial garage.
			m_TouchArea.disabled                 = m_BuyPanel.isActive;
		
		if (m_BuyPanel.isActive)
		{
			RefreshBuyPanel();
			
			m_Title.text = m_BuyPanel.isUpgrade ? UPGRADE :
												 (m_BuyPanel.allowBuy ? BUY_PART
																	  : PART_INFO);
		}
		else
		{
			m_Title.text = PART_SELECT;
			
			if ((Game.comp.IsPlayingGoal()) ||
			    (Game.comp.LockGarageInFC()))		// LockGarageInFC() needed for new beginner/tutorial garage.
			{
				// In locked mode the single slot always shows the currently selected part.
				m_PartCount = 1;
				
				Element element = m_Elements[0];
				int index = m_CurrentPartSelected;
				
				RefreshElement(element, index);
			}
			else
			{
				// Refresh the number of car part slots to show (and use).
				
				m_PartCount = CarPartData.FindNumCarPartsOfType(m_PartType, m_VehicleClass);
				
				int elCount = m_Elements.Count;
				
				// Adds slots when the new type has more parts than exist; extra slots are hidden
				// below instead of removed.
				for (int i = elCount; i < m_PartCount; ++i)
				{
					Element element = CreateElement(i);
					m_Elements.Add(element);
				}
				
				// Refresh the elements.
				
				elCount = m_Elements.Count;
				
				for (int i = 0; i < elCount; ++i)
				{
					Element element = m_Elements[i];
					
					if (i < m_PartCount)
					{
						RefreshElement(element, i);
					}
					else
					{
						element.container.hiddenRecursive = true;
					}
				}
			}
			
			// The minimum lets the camera scroll until the last slot is in view with some margin.
			// With 8 parts: -148 * 4 - 118.4 = -710.4. With three or fewer parts there is no
			// scrolling.
			if (m_PartCount > 3)
			{
				m_MinScrollingCameraY = (-ELEMENT_STEP * (m_PartCount - 4)) - (0.8f * ELEMENT_STEP);
			}
			else
			{
				m_MinScrollingCameraY = 0.0f;
			}
			
			// On first showing or a category change the camera always jumps to the selected slot;
			// a new selection within the same category moves it only if that slot is off screen.
			bool first = IsRefreshFlagSet(RefreshFlags.ComponentEnabled) || IsRefreshFlagSet(RefreshFlags.PartTypeChanged);
			
			if (first)
			{
				ResetScrollingCamera();
				
				// We're showing the category for the first time; or we've switched to a new category.
				
				bool onlyIfCurrentPartNotInView = false;
				AdjustScrollingCameraForSelectedPart(onlyIfCurrentPartNotInView);
			}
			else if (IsRefreshFlagSet(RefreshFlags.CurrentPartChanged))
			{
				bool onlyIfCurrentPartNotInView = true;
				AdjustScrollingCameraForSelectedPart(onlyIfCurrentPartNotInView);
			}
			
			// Update all button disabled states.
			RefreshButtons();
		}
	}
	
	/// <summary>
	/// Fills the panel for m_BuyPanel.partIndex and level. If the action label is wider than 380
	/// units, it is scaled down to fit; a width of 475 gives a factor of 0.8 and a scale of 0.38.
	/// Stars show the panel's level, and the buy button appears only when allowBuy is set.
	/// </summary>
	private void RefreshBuyPanel()
	{
		int index = m_BuyPanel.partIndex;
		int level = m_BuyPanel.level;
		bool noPart = GarageBackend.comp.IsPartNoPart(m_PartType, index);
		
		m_BuyPanel.title.text = CarPartData.FindNameStringforCarPart(m_PartType, m_VehicleClass, index, level).ToUpper();
		m_BuyPanel.description.text = CarPartData.FindDescriptionStringforCarPart(m_PartType, m_VehicleClass, index, level).ToUpper();
		
		if (Game.isJapanese || Game.isChinese)
		{
			float maxWidth = m_BuyPanel.description.width;
			m_BuyPanel.description.text = Game.FixEasternWrappingText(m_BuyPanel.description.text, maxWidth);
		}
		
		m_BuyPanel.buttonInfo.hidden = !(m_BuyPanel.isUpgrade || m_BuyPanel.allowBuy);
		
		// Scale resets to 0.475 each time, so shrinking for a long label never accumulates across
		// refreshes.
		Vector2 sz = m_BuyPanel.buttonInfo.scale;
		sz.x = 0.475f;
		sz.y = 0.475f;
		
		if (m_BuyPanel.isUpgrade)
		{
			m_BuyPanel.buttonInfo.text = BUY_UPGRADE;
			m_BuyPanel.buttonInfo.scale = sz;
		}
		else if (m_BuyPanel.allowBuy)
		{
			m_BuyPanel.buttonInfo.text = BUY_PART;
			m_BuyPanel.buttonInfo.scale = sz;
		}
		
		float requiredButtonInfoWidth = NuiText.TextWidth(m_BuyPanel.buttonInfo.text, m_StencilTextRenderer.fontSheet, m_BuyPanel.buttonInfo.scale.x, m_BuyPanel.buttonInfo.spacing);
		
		if (requiredButtonInfoWidth > 380.0f)
		{
			float f = 380.0f / requiredButtonInfoWidth;
			sz *= f;
			m_BuyPanel.buttonInfo.scale = sz;
		}
		
		m_BuyPanel.starContainer.hiddenRecursive = noPart;
		
		if (!m_BuyPanel.starContainer.hidden)
		{
			for (int s = 0; s < NUM_STARS; ++s)
			{
				var star = m_BuyPanel.stars[s];
				star.textureIndex = (level >= s) ? 1 : 0;
				star.scale = Vector2.one;
			}
		}
		
		m_BuyPanel.buyButton.hiddenRecursive = !m_BuyPanel.allowBuy;

		if (!m_BuyPanel.buyButton.hidden)
		{
			CarPartData.availabilityCondition availability = CarPartData.GetCarPartAvailabilityCondition(m_PartType, m_VehicleClass, index, level);
			int auth 		= CarPartData.GetCarPartAvailabilityUser1(m_PartType, m_VehicleClass, index, level);

			m_BuyPanel.buyButton.locked 		= false;
			m_BuyPanel.buyButtonLabel.text 		= auth.ToString();
			m_BuyPanel.buyButtonLabel.colour 	= m_BuyPanel.buyButton.locked ? Dravevia.UIColours.RED : Color.white;
			// Coins use icon 0; every other condition uses icon 1.
			m_BuyPanel.buyButtonIcon.textureIndex 	= availability == CarPartData.availabilityCondition.A_Coins ? 0 : 1;
		}
	}
	
	/// <summary>
	/// Buttons of off-screen slots are disabled so touches cannot reach them.
	/// </summary>
	private void RefreshButtons()
	{
		for (int i = 0; i < m_Elements.Count; ++i)
		{
			Element e = m_Elements[i];
			
			e.button.disabled = !IsElementInView(i);
		}
	}

	/// <summary>
	/// A slot is out of view when camY &lt; -148 * (i + 0.5) or camY &gt; 148 * (3 - i) - 44.4. At
	/// camY 0, slot 2 passes both tests (0 is not above 103.6) while slot 3 fails (0 &gt; -44.4),
	/// so only slots 0 to 2 count as in view.
	/// </summary>
	private bool IsElementInView(int elementIndex)
	{
		float camY = m_ScrollingCameraTransform.position.y;
		
		bool above = camY < (-ELEMENT_STEP * (elementIndex + 0.5f));
		bool below = camY > ((ELEMENT_STEP * (3 - elementIndex)) - (ELEMENT_STEP * 0.3f));

		return !(above || below);
	}
	
	/// <summary>
	/// Pressing an owned slot that is not selected raises onUsePart at its owned level. Pressing
	/// the selected owned slot opens an info panel in locked mode, for no-part entries or at max
	/// level; otherwise it offers an upgrade at level o + 1. Pressing an unowned slot opens a level
	/// 0 purchase panel, with buying disabled for viewer or XP conditions. Each panel is shown by
	/// raising onShowBuyPanel and flagging OnShowPanel.
	/// </summary>
	private void ButtonClicked(int index)
	{
		int? 	ownershipLevel = GarageBackend.comp.GetPartOwnershipLevel(m_PartType, index);
		bool 	isOwned 		= (ownershipLevel != null);
		bool 	noPart 			= GarageBackend.comp.IsPartNoPart(m_PartType, index);
		
		if (isOwned)
		{
			int o = (int)ownershipLevel;
			int x = o + 1;
			
			if (m_CurrentPartSelected == index)
			{
				if ((Game.comp.IsPlayingGoal()) ||
						(Game.comp.LockGarageInFC()) ||		// LockGarageInFC() needed for new beginner/tutorial garage.
						(noPart == true) ||
						(o == MAX_PART_LEVEL))
				{
					m_BuyPanel.partIndex = index;
					m_BuyPanel.level = o;
					m_BuyPanel.allowBuy = false;
					m_BuyPanel.isUpgrade = false;
					m_BuyPanel.isActive = true;
					
					onShowBuyPanel(false, m_PartType, index, o);
				}
				else
				{
					m_BuyPanel.partIndex = index;
					m_BuyPanel.level = x;       
					m_BuyPanel.allowBuy = true;
					m_BuyPanel.isUpgrade = true;
					m_BuyPanel.isActive = true;
					
					onShowBuyPanel(true, m_PartType, index, x);
					
					// Send an anlytics report of a purchased upgrade attempt.

					int partID = CarPartData.CalculatePartID((int)Game.comp.selectedCar, m_PartType, index, m_BuyPanel.level);
					Game.comp.analytics.OpenCarPartPurchase(partID);
				}
				
				SetRefreshFlag(RefreshFlags.OnShowPanel);
			}
			else
			{
				onUsePart(m_PartType, index, o);
			}
		}
		else
		{
			CarPartData.availabilityCondition availability = CarPartData.GetCarPartAvailabilityCondition(m_PartType, m_VehicleClass, index, 0);
			
			m_BuyPanel.partIndex 	= index;
			m_BuyPanel.level 		= 0;
			m_BuyPanel.allowBuy 	= ((availability != CarPartData.availabilityCondition.A_Viewers) &&
									   (availability != CarPartData.availabilityCondition.A_XPLevel));
			m_BuyPanel.isUpgrade 	= false;
			m_BuyPanel.isActive 	= true;
			
			onShowBuyPanel(true, m_PartType, index, 0);
			
			SetRefreshFlag(RefreshFlags.OnShowPanel);
			
			// Send an anlytics report of a purchase attempt.
			
			int partID = CarPartData.CalculatePartID((int)Game.comp.selectedCar, m_PartType, index, m_BuyPanel.level);
			Game.comp.analytics.OpenCarPartPurchase(partID);
		}
	}
}
