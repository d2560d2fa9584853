/*
 * Shows the player's chassis collection as three vehicle classes. Each class has a grid of part
 * buttons with star badges, and each class tab shows an owned/total star count. Start fetches the
 * image map and share components, builds every control once through CreatePage, and subscribes to
 * popup and widget-bar broadcasts. Enable resets to the first class and element and calls
 * RefreshPage(true), which rereads ownership before showing only the current class's group.
 * Tapping a part goes through OnSelection to toggle an enlarged highlight, and
 * ResetCurrentSelection undoes that enlargement before any change of class or selection.
 */
using UnityEngine;
using Dravevia;

public class CollectionMenuPage : NewMenuPage
{
	/// <summary>
	/// COMPACT, SPORTS and UTILITY index m_Groups, m_ClassButtons and m_ClassButtonLabels, and
	/// CreateGroups casts them directly to CarPartData.vehicleClasses. MAX_NUM_ELEMENTS_PER_ROW
	/// sets the grid's column count.
	/// </summary>
	static readonly int COMPACT = 0,
		SPORTS = 1,
		UTILITY = 2,
		NUM_CLASSES = 3,
		MAX_NUM_ELEMENTS_PER_ROW = 6;
	
	private int m_CurrentClass = COMPACT;
	/// <summary>
	/// ResetCurrentSelection reads .Value, so this must index an element of the current class's
	/// group; the shown code only ever assigns it 0 or a tapped index.
	/// </summary>
	private int? m_CurrentSelection = 0;
	
	public NuiControlRenderer m_BlendRenderer;
	public NuiControlRenderer m_GothicFontRenderer;
	public NuiControlRenderer m_StencilFontRenderer;
	/// <summary>
	/// Chassis renderers are picked per class in CreateGroups in COMPACT, SPORTS, UTILITY order.
	/// </summary>
	public NuiControlRenderer m_ChassisCompactRenderer;
	public NuiControlRenderer m_ChassisSportsRenderer;
	public NuiControlRenderer m_ChassisUtilityRenderer;
	
	private NuiContainer m_RootContainer;

	private NuiContainer m_SocialContainer;
	private NuiButton m_FacebookButton;
	private NuiButton m_TwitterButton;
	
	private NuiPicture m_TopLines;
	private NuiPicture m_Hilight;
	private NuiContainer m_ClassButtonsContainer;
	private NuiButton[] m_ClassButtons;
	private NuiText[,] m_ClassButtonLabels;
	private NuiText m_InfoText;
	
	private CollectionImageMap m_CollectionImageMap;
	
	
	private ShareCollection m_ShareCollection;
	
	/// <summary>
	/// True while the current selection is shown enlarged. OnSelection toggles it, a class change
	/// or Back clears it, and while it is set RefreshPage dims every other owned element.
	/// </summary>
	private bool highlightstatus = false;
	
	
	
	/// <summary>
	/// One chassis part: its button and star badge, display name, id, cached ownership and level
	/// (level 0 means one star), and pos, the grid position restored after enlargement.
	/// </summary>
	private class Element
	{
		public NuiButton button;
		public NuiMultiPicture stars;
		public string name;
		public string id;
		
		public bool owned;
		public int level;
		
		public Vector2 pos;
	}
	
	/// <summary>
	/// One vehicle class: a container holding its elements in CarPartData index order.
	/// </summary>
	private class Group
	{
		public NuiContainer container;
		public Element[] elements;
	}
	private Group[] m_Groups;
	
	/// <summary>
	/// Saved in Enable before the overlay is changed, and restored in Disable.
	/// </summary>
	private ScreenOverlay.State m_ScreenOverlayState;

	/// <summary>
	/// The components must be fetched before CreatePage, because CreateGroup calls
	/// m_CollectionImageMap.GetImage.
	/// </summary>
	protected override void Start()
	{
		m_CollectionImageMap = this.GetComponent<CollectionImageMap>();
		
		m_ShareCollection = GetComponent<ShareCollection>();
		
		CreatePage();
	
		m_BroadcastListenerHelper = new BroadcastListenerHelper( BroadcastManager.comp, this, new string[] { PopupBoxBroadcast.Name, WidgetBarBroadcast.Name } );
	
		base.Start();
	}

	private void CreatePage()
	{
		m_RootContainer = NuiContainer.Create( "root container", Vector2.zero );
		m_RootContainer.parent = m_Root;
		
		// The container sits 20 units in from the right edge at a fixed y of -310; the
		// right-anchored buttons place Twitter 150 units left of Facebook.
		Vector2 socialContainerPos = m_BlendRenderer.halfOrthoSize;
		socialContainerPos.x -= 20;
		socialContainerPos.y = -310f;
		m_SocialContainer = NuiContainer.Create("social",socialContainerPos);
		m_SocialContainer.parent = m_RootContainer;
			
		float socialScale = 0.85f;
		
		m_TwitterButton = NuiButton.Create("twitter", m_BlendRenderer
			, new Vector2(- 150, 0f)
			, "TwitterDefault_Normal.png", "TwitterDefault_Pressed.png"
			, UIDEPTH.V );
		m_TwitterButton.parent = m_SocialContainer;
		m_TwitterButton.horizontalAnchor = Nui.HorizontalAnchor.RIGHT;
		m_TwitterButton.scale = new Vector2(socialScale,socialScale);
		
		// Sharing hides the button, but the next RefreshPage recomputes its visibility, so it can
		// reappear.
		m_TwitterButton.onTouchEnded += delegate(NuiButton a, CustomTouch b) 
		{
			m_ShareCollection.ShareOnTwitter();
			m_TwitterButton.hiddenRecursive = true;
		};
			
		m_FacebookButton = NuiButton.Create("facebook", m_BlendRenderer
			, new Vector2(0 , 0f)
			, "FacebookDefault_Normal.png", "FacebookDefault_Pressed.png"
			, UIDEPTH.V );
		m_FacebookButton.parent = m_SocialContainer;
		m_FacebookButton.horizontalAnchor = Nui.HorizontalAnchor.RIGHT;
		m_FacebookButton.scale = new Vector2(socialScale,socialScale);
		
		m_FacebookButton.onTouchEnded += delegate(NuiButton a, CustomTouch b) 
		{
			m_ShareCollection.ShareOnFacebook();
			m_FacebookButton.hiddenRecursive = true;
		};




		
			
		m_TopLines = NuiPicture.Create("lines", m_BlendRenderer
			, new Vector2(0f, 217f)
			, "Collection_TitleBar_Normal.png"
			, UIDEPTH.V );
		m_TopLines.parent = m_RootContainer;
		// The title bar image is stretched 44 times horizontally; the class tabs and info text are
		// parented to it.
		m_TopLines.scale = new Vector2(44f, 1f);

		m_ClassButtonsContainer = NuiContainer.Create("buttons", new Vector2(0f, 25f));
		m_ClassButtonsContainer.parent = m_TopLines;
		m_ClassButtons = new NuiButton[NUM_CLASSES];
		m_ClassButtonLabels = new NuiText[NUM_CLASSES, 2];
		// With a separation of 330 and a start of -330, the three tabs land at x = -330, 0 and
		// 330.
		float classButtonsSep = 330f;
		float classButtonsOfs = -classButtonsSep;
		string[] messages = new string[NUM_CLASSES];
		messages[COMPACT] = TextHandler.GetString("compactMess");
		messages[SPORTS] = TextHandler.GetString("sportsMess");
		messages[UTILITY] = TextHandler.GetString("utilityMess");
		for (int i = 0; i < NUM_CLASSES; ++i)
		{
			NuiButton b = NuiButton.Create("button", m_BlendRenderer
				, new Vector2(classButtonsOfs, 0f)
				, "Collection_ClassButton_Normal.png"
				, "Collection_ClassButton_Pressed.png"
				, "Collection_ClassButton_Pressed.png"
				, UIDEPTH.V );
			b.parent = m_ClassButtonsContainer;
			// The for-loop variable is shared by all closures, so without this copy every tab
			// would see NUM_CLASSES.
			int temp = i;
			// ResetCurrentSelection must run while m_CurrentClass still names the old class, so
			// the old element is restored before the switch; the selection then resets to the new
			// class's first element.
			b.onTouchEnded += delegate (NuiButton a, CustomTouch c)
			{
				UIAudio.comp.Play(UIAudio.Clip.DefaultSelect);
				ResetCurrentSelection();
				m_Hilight.scale = new Vector2(1f,1f);
				m_Hilight.depth = UIDEPTH.U;
				highlightstatus = false;
				m_CurrentClass = temp;
				m_CurrentSelection = 0;
				RefreshPage();
			};
			NuiText t = NuiText.Create("top text", m_StencilFontRenderer
				, new Vector2(0f, 40f)
				, messages[i], 0.5f
				, Color.white, UIDEPTH.T);
			t.spacing = 0f;
			t.parent = b;
			// Holds the owned/total star count written by UpdateClassButtonLabelCounts.
			NuiText bottom = NuiText.Create("bottom text", m_StencilFontRenderer
				, new Vector2(0f, -2f)
				, string.Empty, 0.37f
				, UIColours.COLLECTION_BROWN, UIDEPTH.T);
			bottom.spacing = 0f;
			bottom.parent = b;
			NuiPicture leftstar = NuiPicture.Create("left star", m_BlendRenderer, new Vector2(-55f, -18f), "UpgradeStar_Normal.png", UIDEPTH.U);
			leftstar.parent = b;
			NuiPicture rightstar = NuiPicture.Create("right star", m_BlendRenderer, new Vector2(55f, -18f), "UpgradeStar_Normal.png", UIDEPTH.U);
			rightstar.parent = b;
			m_ClassButtons[i] = b;
			m_ClassButtonLabels[i,0] = t;
			m_ClassButtonLabels[i,1] = bottom;
			classButtonsOfs += classButtonsSep;
		}
		
		m_InfoText = NuiText.Create("info", m_GothicFontRenderer
			, new Vector2(0f, -34f)
			, string.Empty, 0.5f
			, Color.white, UIDEPTH.T);
		m_InfoText.spacing = -2f;
		m_InfoText.parent = m_TopLines;
		
		m_Hilight = NuiPicture.Create("hilight", m_BlendRenderer, new Vector2(0f, 0f), "Collection_Selected_Normal.png", UIDEPTH.U );
		m_Hilight.parent = m_RootContainer;
		
		
		CreateGroups();
		UpdateClassButtonLabelCounts();
		
		
	}

	/// <summary>
	/// Each owned element adds level + 1 stars, and the maximum is five per element. For example,
	/// four elements with two owned at levels 0 and 2 give 1 + 3 = 4, shown as "4/20"; an empty
	/// group shows "0/0".
	/// </summary>
	private void UpdateClassButtonLabelCounts()
	{
		//update hud elements
		for (int classIndex = 0; classIndex < NUM_CLASSES; ++classIndex)
		{
			Group group = m_Groups[classIndex];
			int numOwned = 0;
			foreach (Element el in group.elements)
			{
				if (el.owned)
				{
					numOwned += el.level + 1;//NOTE: +1 because when level = 0, means one star
				}
			}
			int total = group.elements.Length * 5;
			m_ClassButtonLabels[classIndex,1].text = string.Format("{0}/{1}", numOwned, total);
		}
	}

	/// <summary>
	/// Rereads ownership and level from PlayerProgress into the cached elements, giving unowned
	/// parts level 0; RefreshPage(true) calls this before recounting labels.
	/// </summary>
	private void UpdateElementOwnership()
	{
		for( int i = 0; i < NUM_CLASSES; ++i )
		{
			Group group = m_Groups[i];
			foreach( Element carPart in group.elements )
			{
				carPart.owned = PlayerProgress.DoesPlayerOwnCarPart( carPart.id );
				carPart.level = carPart.owned ? PlayerProgress.AtWhatLevelDoesPlayerOwnCarPart( carPart.id ) : 0;
			}
		}
	}
	
	
	private void CreateGroups()
	{
		// Array order matches the class constants, so renderers[i] belongs to class i.
		NuiControlRenderer[] renderers = new NuiControlRenderer[] {
			m_ChassisCompactRenderer,
			m_ChassisSportsRenderer,
			m_ChassisUtilityRenderer
		};
		
		m_Groups = new Group[NUM_CLASSES];
		
		for (int i = 0; i < NUM_CLASSES; ++i)
		{
			CarPartData.vehicleClasses vehicleClass = (CarPartData.vehicleClasses)i;
			Group group = CreateGroup( vehicleClass, renderers[i] );
			m_Groups[i] = group;
		}
	}
	
	
	private Group CreateGroup( CarPartData.vehicleClasses vehicleClass, NuiControlRenderer renderer )
	{
		Group group = new Group();
		
		int widthBetweenElements = Mathf.RoundToInt(160);
		int heightBetweenElements = Mathf.RoundToInt(160);
		int edgeBuffer = 10;
		Vector2 containerPos = Vector2.zero;
		// With buffer 10, six per row and width 160, this gives -(5 + 480 + 20 - 80) = -425.
		// Columns then sit at x = 0 to 850 inside the container, spanning -425 to 425.
		containerPos.x = -(0.5f * edgeBuffer + MAX_NUM_ELEMENTS_PER_ROW * 0.5f * widthBetweenElements + 2f * edgeBuffer - 0.5f * widthBetweenElements );
		containerPos.y = 40f;
			
		group.container = NuiContainer.Create( vehicleClass.ToString(), containerPos );
		group.container.parent = m_RootContainer;

		CarPartData.carpartType type = CarPartData.carpartType.T_Chassis;
		int numCarParts = CarPartData.FindNumCarPartsOfType( type, vehicleClass );
		group.elements = new Element[numCarParts];
		
		// Cells are 170 apart in both directions.
		float separationWidth = widthBetweenElements + edgeBuffer;
		float separationHeight = heightBetweenElements + edgeBuffer;
		for (int j = 0; j < numCarParts; ++j)
		{
			Element element = new Element();
			
			string name = CarPartData.FindNameStringforCarPart(type, vehicleClass, j, 0);
			string id = CarPartData.FindIDforCarPart( type, vehicleClass, j );
			
			bool owned = PlayerProgress.DoesPlayerOwnCarPart(id);
			int level = owned ? PlayerProgress.AtWhatLevelDoesPlayerOwnCarPart(id) : 0;
			
			string picture = m_CollectionImageMap.GetImage( id );
			
			// For example, j = 7 gives column 1, row 1, so the button sits at (170, -170).
			int column = j % MAX_NUM_ELEMENTS_PER_ROW;
			int row = j / MAX_NUM_ELEMENTS_PER_ROW;
	
			float x = separationWidth * column;
			float y = -separationHeight * row;
			
			NuiButton button = NuiButton.Create(id, renderer, new Vector2(x, y), picture, UIDEPTH.V );
			button.parent = group.container;
			
			// Copies j so each closure keeps its own index.
			int temp = j;
			button.onTouchEnded += delegate (NuiButton a, CustomTouch b)
			{
				UIAudio.comp.Play(UIAudio.Clip.DefaultSelect);
				OnSelection(temp);
			};
			
			// RefreshPage sets textureIndex to the element's level, so level 0 shows the first
			// image and level 4 the fifth.
			string[] starPics = new string[] { "Collection_Stars1_Normal.png", "Collection_Stars2_Normal.png", "Collection_Stars3_Normal.png"
				, "Collection_Stars4_Normal.png", "Collection_Stars5_Normal.png" };
			NuiMultiPicture stars = NuiMultiPicture.Create("stars", m_BlendRenderer, new Vector2(0f, -60f), starPics, UIDEPTH.U);
			stars.parent = button;
			
			element.pos.x = x;
			element.pos.y = y;
			
			element.button = button;
			element.stars = stars;
			element.name = name;
			
			element.id = id;
			
			element.owned = owned;
			element.level = level;
			
			group.elements[j] = element;		
		}
		return group;
	}
	
	/// <summary>
	/// Restores the current selection's button and stars to normal scale, depth and stored grid
	/// position. Because it reads m_CurrentClass and m_CurrentSelection, it must run before either
	/// of them changes.
	/// </summary>
	private void ResetCurrentSelection()
	{
		m_Groups[m_CurrentClass].elements[m_CurrentSelection.Value].button.scale = new Vector2(1f,1f);
		m_Groups[m_CurrentClass].elements[m_CurrentSelection.Value].button.depth = UIDEPTH.V;
		m_Groups[m_CurrentClass].elements[m_CurrentSelection.Value].stars.scale = new Vector2(1f,1f);
		m_Groups[m_CurrentClass].elements[m_CurrentSelection.Value].stars.depth = UIDEPTH.U;
		m_Groups[m_CurrentClass].elements[m_CurrentSelection.Value].stars.localPositionY = -60f;
		m_Groups[m_CurrentClass].elements[m_CurrentSelection.Value].button.localPositionX = m_Groups[m_CurrentClass].elements[m_CurrentSelection.Value].pos.x;
		m_Groups[m_CurrentClass].elements[m_CurrentSelection.Value].button.localPositionY = m_Groups[m_CurrentClass].elements[m_CurrentSelection.Value].pos.y;
	}
	
	/// <summary>
	/// Tapping the selected element again toggles the enlargement, and tapping another element
	/// enlarges that one. The previous element is reset first either way.
	/// </summary>
	private void OnSelection(int index)
	{
		if (index == m_CurrentSelection)
		{
			highlightstatus = !highlightstatus;
		}
		else
		{
			highlightstatus = true;
		}
		ResetCurrentSelection();
		m_CurrentSelection = index;
		if (highlightstatus)
		{
			// The enlarged button is doubled, drawn at a nearer depth, and its stars move to -120
			// to match the doubled -60 offset.
			m_Groups[m_CurrentClass].elements[index].button.scale = new Vector2(2f,2f);
			m_Groups[m_CurrentClass].elements[index].button.depth = UIDEPTH.T;
			m_Groups[m_CurrentClass].elements[index].stars.scale = new Vector2(2f,2f);	
			m_Groups[m_CurrentClass].elements[index].stars.depth = UIDEPTH.S;
			m_Groups[m_CurrentClass].elements[m_CurrentSelection.Value].stars.localPositionY = -120;
			// Elements on the grid's edges (x 0 or 850, y 0 or -340 for three rows) are moved 80
			// units inward. For example, element 0 at (0, 0) moves to (80, -80).
			if (m_Groups[m_CurrentClass].elements[index].button.localPositionX <= 0f)
			{
				m_Groups[m_CurrentClass].elements[index].button.localPositionX = 80f;	
			}
			if (m_Groups[m_CurrentClass].elements[index].button.localPositionX >= 850f)
			{
				m_Groups[m_CurrentClass].elements[index].button.localPositionX = 770f;	
			}
			if (m_Groups[m_CurrentClass].elements[index].button.localPositionY >= 0f)
			{
				m_Groups[m_CurrentClass].elements[index].button.localPositionY = -80f;	
			}
			if (m_Groups[m_CurrentClass].elements[index].button.localPositionY <= -340f)
			{
				m_Groups[m_CurrentClass].elements[index].button.localPositionY = -260f;	
			}
			m_Hilight.scale = new Vector2 (2f,2f);
			m_Hilight.depth = UIDEPTH.T;
		}
		else
		{
			m_Hilight.scale = new Vector2(1f,1f);
			m_Hilight.depth = UIDEPTH.U;	
		}
		RefreshPage();
	}
	
	/// <summary>
	/// When fromOnEnable is true, ownership and counts are reread first. The page then locks and
	/// whitens the current tab, greens the other tabs, and hides the other groups. Owned elements
	/// are styled by level, unowned ones are greyed with their stars hidden, and the info text and
	/// highlight go to the selection.
	/// </summary>
	private void RefreshPage(bool fromOnEnable=false)
	{
		if (fromOnEnable)
		{
			UpdateElementOwnership();
			UpdateClassButtonLabelCounts();
		}
		
		// state
		for (int i = 0; i < NUM_CLASSES; ++i)
		{
			m_ClassButtons[i].lockedRecursive = i == m_CurrentClass;
			m_ClassButtonLabels[i,0].colour = i == m_CurrentClass ? Color.white : UIColours.COLLECTION_GREEN;
			
			Group group = m_Groups[i];
			group.container.hiddenRecursive = i != m_CurrentClass;
			
			if (i == m_CurrentClass)
			{
				// This grey (0.3) marks unowned parts and, during a highlight, every owned part
				// except the selection.
				float bright = 0.3f;
				Color unownedColour = new Color(bright, bright, bright);
				
				int index = 0;
				foreach (Element element in group.elements)
				{				
					if (element.owned)
					{
						element.button.downColour = element.button.upColour = Color.white;
						element.stars.textureIndex = element.level;
						element.stars.hidden = false;
						element.stars.colour = Color.white;
						if (highlightstatus)
						{
							if (m_CurrentSelection !=index || !m_CurrentSelection.HasValue)
							{
								element.button.downColour = element.button.upColour = unownedColour;
								element.stars.colour = unownedColour;
							}
						}
					}
					else
					{
						element.button.downColour = element.button.upColour = unownedColour;
						element.stars.hidden = true;
					}
					++index;
				}
			}
		}
		
		if (m_CurrentSelection.HasValue)
		{
			Group group = m_Groups[m_CurrentClass];
			Element element = group.elements[m_CurrentSelection.Value];
			
			m_InfoText.text = element.name;
			m_InfoText.hidden = false;
			
			// Runs after OnSelection has moved the button, so the highlight follows the clamped
			// position.
			m_Hilight.position = element.button.position;
			m_Hilight.hidden = false;
		}
		else
		{
			m_InfoText.hidden = true;
			m_Hilight.hidden = true;
		}
		
		//social button logic
		NetworkReachability network = Application.internetReachability;
		// Both share buttons hide without network or in Chinese mode; Twitter also hides when the
		// wrapper cannot post.
		m_FacebookButton.hiddenRecursive = (network == NetworkReachability.NotReachable) || Game.isChinese;
		m_TwitterButton.hiddenRecursive = (network == NetworkReachability.NotReachable) || !TwitterWrapper.instance.CanPost() || Game.isChinese;
		
		
	}
	
	/// <summary>
	/// The overlay's state is saved before it is changed, so Disable can restore it. The page
	/// reopens on the first class and element with fresh ownership data, and the share image is
	/// rebuilt after that refresh.
	/// </summary>
	public override void Enable()
	{
		m_ScreenOverlayState = Game.comp.screenOverlay.currentState;
		Game.comp.screenOverlay.depth = UIDEPTH.W;
		Game.comp.screenOverlay.cameraDepth = 45;
		Game.comp.screenOverlay.colour = ScreenOverlay.DefaultColour;
		Game.comp.screenOverlay.hidden = false;

		base.Enable();
		
		m_CurrentClass = COMPACT;
		m_CurrentSelection = 0;
		
		RefreshPage(true);
		
		
		m_ShareCollection.UpdateElementsAndSaveImage();
		
	}
	
	
	public override void Disable()
	{
		base.Disable();
		Game.comp.screenOverlay.currentState = m_ScreenOverlayState;
	}
	
	/// <summary>
	/// An opening popup disables all page input until it closes. Back undoes the enlargement and
	/// highlight before leaving, so the page reopens unhighlighted. This always returns false.
	/// </summary>
	public override bool Listen( IBroadcast broadcast )
	{
		if( broadcast.name == PopupBoxBroadcast.Name )
		{
			PopupBoxBroadcast.Content content = (PopupBoxBroadcast.Content)broadcast.content;
			
			switch( content.action )
			{
				case PopupBoxBroadcast.Action.Opening : m_Root.disabledRecursive = true; break;
				case PopupBoxBroadcast.Action.Closed : m_Root.disabledRecursive = false; break;
			}
		}
		else if( broadcast.name == WidgetBarBroadcast.Name )
		{
			WidgetBarBroadcast.Content content = (WidgetBarBroadcast.Content)broadcast.content;
			
			switch( content )
			{
				case WidgetBarBroadcast.Content.Back : ResetCurrentSelection(); 
					m_Hilight.scale = new Vector2(1f,1f);
					m_Hilight.depth = UIDEPTH.U;
					highlightstatus = false;
					PreviousPage(); 
					break;
			}
		}
		
		return false;
	}
}
