using System;
using System.IO;
using UnityEngine;
using Dravevia;

/// <summary>
/// Lists up to three viewer-count milestones that have not been awarded. When shown as a reward,
/// the milestone just reached comes first and gets a tick.
/// </summary>
public class ViewerRewardsPopupBox : PopupBox {
    public NuiControlRenderer m_GothicFontRenderer;
    public NuiControlRenderer m_StencilFontRenderer;
    public NuiControlRenderer m_Renderer;
    public NuiControlRenderer m_SolidRenderer;
    public NuiControlRenderer m_ButtonRenderer;
    static readonly float SMALL_TEXT_SCALE = 0.5F;
    static readonly float MEDIUM_TEXT_SCALE = 0.55F;
    static readonly float LARGE_TEXT_SCALE = 0.6F;
    /// <summary>
    /// Number of visible reward boxes. The reward list can be longer, but only the first
    /// NUM_ELEMENTS entries are displayed.
    /// </summary>
    static readonly Int32 NUM_ELEMENTS = 3;
    Element[] m_Elements;
    String TITLE;
    NuiText m_TitleText;
    NuiPicture[] m_Lines;
    NuiContainer m_RewardsContainer;
    NuiContainer m_MessageContainer;
    NuiFlowingText m_DescriptionText;
    NuiButton OKbutton;
    NuiPicture m_tick;
    Boolean m_showingasreward;
    
    
    /// <summary>
    /// One reward box. text[0] holds the threshold line, and text[1] and text[2] hold the label and
    /// value, which swap roles by reward type and language.
    /// </summary>
    struct Element {
        public NuiContainer container;
        public NuiMultiPicture background;
        public NuiText[] text;
        public NuiMultiPicture icon;
    }
    
    /// <summary>
    /// viewers holds the threshold value. reward is display text, either an amount, possibly with
    /// "x2", or an upper-cased car part name.
    /// </summary>
    struct Reward {
        public Int32 viewers;
        public RewardType rewardType;
        public String reward;
    }
    
    enum RewardType {
        None,
        Coins,
        Dollars,
        Permits,
        CarPart,
    }
    
    Reward[] m_Rewards;
    String REACH;
    String VIEWERS;
    String TO_RECEIVE;
    String NEW_CAR_PART;
    
    /// <summary>
    /// Rebuilds m_Rewards from milestone indices 0 to 49. The order is: the just-reached reward if
    /// shown as a reward, then every unawarded milestone in index order.
    /// </summary>
    void GetAvailableRewards() {
        
        Int32 ArraySize = 0; //This is the Size of the Array that will be passed to m_Rewards.
        
        for(int i = 0; i < 50; i++)
        {
            //This Counts the Total of ArraySize
            
            if( PlayerProgress.GetHasBeenAwardedViewerReward(i) == 0 )
            {
                ArraySize++; //This will add 1 for every index that has not been awarded yet.
            }
        }
        
        // Reserves one slot for the just-reached reward. If the first unawarded index is 0,
        // nothing fills that slot and it stays as a default Reward with rewardType None.
        if( m_showingasreward ) //Add ArraySize only if this returns true.
            ArraySize++;
        
		//Creating the Array that will store the Rewards from the Viewer Reward System.
        m_Rewards = new Reward[ArraySize];
        
        //Index.
        Int32 Index = 0; //For input into the m_Rewards array/
        // Makes sure the just-reached reward is added at most once, at the first unawarded index.
        Int32 IndexHelper = 0; //Makes sure the reward that was just reached is only added once.
        
        for(Int32 i = 0; i <= 50; i++)
        {
            //This is the Current Index of the Viewer Reward System.
            Int32 nCount = i;
            Int32 thresholdindex, coins, dollars, permits;
            String CarID;
            
            //We are Displaying a new Rewarded Viewer, so this will get inputted first in the Array Data
            //For the Array to store this data that will be Displayed.
            
            if( m_showingasreward && IndexHelper == 0 && (nCount == 50 || PlayerProgress.GetHasBeenAwardedViewerReward(nCount) == 0))
            {
                // With index 0 unawarded there is no earlier milestone to show as the one just
                // reached.
                if (nCount != 0)
                {
                    nCount--; //The reward just before the first unawarded one is the one that was just reached
                    
                    Reward r;
                    r = new Reward();
                    
				    //This will Get all the Rewards from the Viewer Reward System.
				    thresholdindex = RewardHandler.GetThresholdOnViewerReward(nCount); //Will get The Threshold of the Viewer From the The Rewards in the Viewer Reward System.
				    coins =	RewardHandler.GetCoinsOnViewerReward(nCount);
				    dollars = RewardHandler.GetDollarsOnViewerReward(nCount);
				    permits = RewardHandler.GetPermitsOnViewerReward(nCount);
				    CarID = RewardHandler.GetCarPartIDOnViewerReward(nCount);
                    
                    // The reward type is picked in priority order: coins, then dollars, then
                    // permits. Only car parts are used when all three are 0.
                    r.viewers = thresholdindex;
                    
                            //Gets the Reward Key //Gets the Reward Value //Sets the Reward Value Type
                    if(coins > 0)
                    {
                        r.rewardType = RewardType.Coins;
                        r.reward = coins.ToString();
                        
                        // With the double purchase owned, the text shows the doubling, for example
                        // "500x2". The amount itself stays as it is.
                        if( PlayerProgress.GetStigDoubleOwned() )
                        {
                            r.reward += "x2";	
                        }
                    }
                    else if(dollars > 0)
                    {
                        r.rewardType = RewardType.Dollars;
                        r.reward = dollars.ToString();
                        
                        if( PlayerProgress.GetStigDoubleOwned() )
                        {
                            r.reward += "x2";
                        }
                    }
                    else if(permits > 0)
                    {
                        r.rewardType = RewardType.Permits;
                        r.reward = permits.ToString();
                    }
                    else
                    {
                        r.rewardType = RewardType.CarPart;
                        r.reward = CarPartData.FindNameStringfromIDString(CarID).ToUpper();
                    }
                    
                    //Note : Creates the Array that will be Display by the Viewer Rewards System
                    
                    m_Rewards[Index] = r;
                    Index++;
                }
                
                IndexHelper = 1; //When it's set to = 1, the reached reward has already been handled.
                
                //The unawarded Element itself is checked with the current index again
                nCount = i;
            }
            
            //If ViewerReward that was rewarded.It won't be saved anymore on the array.
            if(nCount < 50 && PlayerProgress.GetHasBeenAwardedViewerReward(nCount) == 0)
            {
                
                Reward s;
                s = new Reward();
                
                //This will Get all the Rewards from the Viewer Reward System.
                thresholdindex = RewardHandler.GetThresholdOnViewerReward(nCount); //Will get The Threshold of the Viewer From the The Rewards in the Viewer Reward System.
                coins =	RewardHandler.GetCoinsOnViewerReward(nCount);
                dollars = RewardHandler.GetDollarsOnViewerReward(nCount);
                permits = RewardHandler.GetPermitsOnViewerReward(nCount);
                CarID = RewardHandler.GetCarPartIDOnViewerReward(nCount);
                
                s.viewers = thresholdindex;
                
                //Gets the Reward Key  //Gets the Reward Value //Sets the Reward Value Type
                if(coins > 0)
                {
                    s.rewardType = RewardType.Coins;
                    s.reward = coins.ToString();
                    
                    if( PlayerProgress.GetStigDoubleOwned() )
                    {
                        s.reward += "x2";	
                    }
                }
                else if(dollars > 0)
                {
                    s.rewardType = RewardType.Dollars;
                    s.reward = dollars.ToString();
                    
                    if( PlayerProgress.GetStigDoubleOwned() )
                    {
                        s.reward += "x2";
                    }
                }
                else if(permits > 0)
                {
                    s.rewardType = RewardType.Permits;
                    s.reward = permits.ToString();
                }
                else
                {
                    s.rewardType = RewardType.CarPart;
                    s.reward = CarPartData.FindNameStringfromIDString(CarID).ToUpper();
                }
                
                //Note : Creates the Array that will be Display by the Viewer Rewards System
                
                m_Rewards[Index] = s;
                Index++;
            }
        }
    }
    
    void Create() {
        
        // Two sibling panels under the root. The message panel with the description and OK button
        // shows first, then the rewards panel replaces it.
        m_RewardsContainer = NuiContainer.Create("container", new Vector2(0F, 0F));
        m_RewardsContainer.parent = m_Root;
        
        //This is the Container that Stores the Ok button and the Description
        m_MessageContainer = NuiContainer.Create("messageok", new Vector2(0F, 0F));
        m_MessageContainer.parent = m_Root;
        
        String stringdescription = TextHandler.GetString("viewerlessonMess");
        m_DescriptionText = NuiFlowingText.Create("desc", m_GothicFontRenderer, new Vector2(0F, 160F), 490F, stringdescription, 0.450F, Color.white, UIDEPTH.G);
        m_DescriptionText.horizontalAnchor = Nui.HorizontalAnchor.MIDDLE;
        m_DescriptionText.alignment = Nui.Alignment.CENTER;
        m_DescriptionText.lineSpacingScale = 0.8F; //This Line Spacing is used for Readable Multiline Texts.
        m_DescriptionText.characterSpacing = -3F;
        m_DescriptionText.parent = m_MessageContainer;
		// Add carraige returns for Japanese, Chinese Text.
		if (Game.isJapanese || Game.isChinese)
		{
			// Line breaks are added against the control's width, which is fixed at creation.
			float MaxWidth = m_DescriptionText.width;
			m_DescriptionText.text = Game.FixEasternWrappingText(m_DescriptionText.text, MaxWidth);
		}
		// Scale line spacing for non-Latin languages.
		if (Game.isJapanese || Game.isKorean || Game.isChinese) 
		{
			m_DescriptionText.lineSpacingScale = 1F;
		}
		
        //This is the Button. OK
        OKbutton = NuiButton.Create("okbutton", m_ButtonRenderer, new Vector2(0F, -150F), "GreenButton_Normal.png", "GreenButton_Pressed.png", "ButtonGray_880x192_Normal.png", UIDEPTH.G);
        OKbutton.parent = m_MessageContainer;
        
        String OK = TextHandler.GetString("okMess").ToUpper(); //This is the String in the Button.
        var label = NuiText.Create("label", m_StencilFontRenderer, new Vector2(0F, 30F), OK, 0.550F, Color.white, UIDEPTH.F);
        label.parent = OKbutton;
        label.spacing = -2F;
        
        OKbutton.onTouchEnded += ((a, b) => //On Click code
        {
            UIAudio.comp.Play(UIAudio.Clip.DefaultSelect);
            // Swaps from the description to the rewards list. Car-part boxes hide their icon
            // again, since the recursive unhide just showed it.
            m_MessageContainer.hiddenRecursive = true; //Hides the Message Container , that stores the Description of the Viewer Rewards System
            m_RewardsContainer.hiddenRecursive = false; //Unhides the Rewards Container that Displays All the 3 Rewards.
            // The back button stays hidden while the description shows, so OK is the only way
            // forward.
            forcebackButtonHidden(false);
            m_tick.hidden = true;
            // Also limited by m_Rewards.Length, so that fewer than three rewards cannot index past
            // the array.
            for (int i=0; i<NUM_ELEMENTS && i<m_Rewards.Length; i++){
		        
		        Reward r = m_Rewards[i];

                if (r.rewardType == RewardType.CarPart)
                {
                    m_Elements[i].icon.hidden = true;
                }
	        }
		        
		});
        
        
        //This is the Title of the Viewer Rewards System
        m_TitleText = NuiText.Create("title", m_StencilFontRenderer, new Vector2(0F, 215F), TITLE, 0.550F, Color.white, UIDEPTH.G);
        m_TitleText.horizontalAnchor = Nui.HorizontalAnchor.MIDDLE;
        m_TitleText.spacing = -2F;
        m_TitleText.parent = m_Root;

		//Creating the Viewer Rewards from the Earlier Array m_Rewards that is grabbed from the Viewer Reward System
        //But in this case , Only 3 Rewards can be Displayed, so only 3 Array will be Displayed.
		m_Elements = new Element[NUM_ELEMENTS];
		
		for(Int32 i = 0; i < NUM_ELEMENTS; i++)
        {
			float w = 0F + 0F;
			// Boxes are stacked 120 units apart, from the top: y values 150, 30 and -90.
			float z = 150F - 120F * i;
			Element el;
			el = new Element();
			
			el.container = NuiContainer.Create("element " + i, new Vector2(w, z));
			el.container.parent = m_RewardsContainer;
			
			el.background = NuiMultiPicture.Create("background", m_SolidRenderer, new Vector2(0F, 0F), new String[] { "ViewerRewardBox_Normal.png" }, UIDEPTH.G);
			el.background.parent = el.container;
			el.background.verticalAnchor = Nui.VerticalAnchor.TOP;
			
			//Creating the three texts of the Reward Box...
			el.text = new NuiText[3];
			for(Int32 j = 0; j < 3; j++) {
				el.text[j] = NuiText.Create("text " + j, m_GothicFontRenderer, new Vector2(0F, 0F), string.Empty, MEDIUM_TEXT_SCALE, Color.white, UIDEPTH.F);
				el.text[j].parent = el.background;
				el.text[j].spacing = -3F;
				el.text[j].horizontalAnchor = Nui.HorizontalAnchor.MIDDLE;
			}
			
			// Texture order is the same as RewardType Coins, Dollars, Permits, mapped to indices
			// 0, 1 and 2 in Refresh.
			String[] UIInventory=new String[] { "Icon_GoldNutLarge_Normal.png",  "Icon_StigDollarLarge_Normal.png",  "Icon_PermitLarge_Normal.png"  };
							
			el.icon = NuiMultiPicture.Create("icon", m_Renderer, new Vector2(85F, -80F), UIInventory, UIDEPTH.F);
			el.icon.parent = el.background;
			
			m_Elements[i] = el;
		}
		
		
		//Creating the 4 separator Lines
		//The first 3 sit at the top of each of the 3 Reward boxes
		//The Last One is below the bottom Reward box
		m_Lines = new NuiPicture[4];
		for(Int32 i = 0; i < 4; i++)
        {
			float W = 0F + 0F;
			float Z = 0F;
			NuiBaseControl parent;
			
			if (i == 3)
			{
				// The fourth line is placed at -216, relative to the rewards container, below the
				// last box.
				Z = (- 288 + 72);
				parent = m_RewardsContainer;
			}
			else
			{
				Z = 0F;
				parent = m_Elements[i].background;
			}
			m_Lines[i] = NuiPicture.Create("line " + i,m_SolidRenderer, new Vector2(W, Z), "ViewersLineSeparator_Normal.png", UIDEPTH.F);
			m_Lines[i].parent = parent;
		}
		

        // The tick belongs to the rewards container, so it is hidden and shown with that panel.
        m_tick = NuiPicture.Create("tick", m_Renderer, new Vector2(280F, 100F), "Icon_Tick.png", UIDEPTH.F);
        m_tick.parent = m_RewardsContainer;
    }
    
    /// <summary>
    /// Holds the tick back for one second after opening. It is started by name, so StopCoroutine in
    /// Close can stop it by the same name.
    /// </summary>
    System.Collections.IEnumerator DelayTickCoroutine()
    {
        m_tick.hidden = true;
        yield return new WaitForSeconds(1F);
        m_tick.hidden = false;
    }
    
    void Refresh() {
        
        //Stores the Reward from the Viewer Reward System/s
        GetAvailableRewards();
        
        Int32 Length = m_Rewards.Length;
        
        for(Int32 i = 0; i < NUM_ELEMENTS; i++)
        {
            
            Element el = m_Elements[i];
            
            // Boxes past the number of rewards are hidden. With an empty list, only the title and
            // line separators remain.
            if(i < Length)
            {
                el.container.hiddenRecursive = false;
                
                Reward r = m_Rewards[i];
                
                //Sets to the 3 Reward Boxes with a Reach Number of Viewers to recieve the reward.
                el.text[0].text = REACH + " " + r.viewers + " " + VIEWERS;
                if(Game.isJapanese)
                {
                    // Japanese order puts the number first and REACH last.
                    el.text[0].text = "" + r.viewers + " " + VIEWERS + REACH;
                }

                
                //Sets to the 3 Reward Boxes with a Text to Receive Title or NEW CAR PART if the Reward is a CAR PART
                if(r.rewardType == RewardType.CarPart)
                {
                    el.text[1].text = TO_RECEIVE + " " + NEW_CAR_PART;
                    // For car parts, text[1] and text[2] are repositioned and restyled each time,
                    // because the same box may show a currency reward on the next refresh.
                    el.text[1].localPosition = new Vector2(0F, -40F);
                    el.text[1].colour = UIColours.LIGHT_BROWN;
                    el.text[1].scale = new Vector2( SMALL_TEXT_SCALE, SMALL_TEXT_SCALE );
                    el.text[1].horizontalAnchor = Nui.HorizontalAnchor.MIDDLE;
                    
                    el.text[2].text = r.reward;
                    el.text[2].localPosition = new Vector2(0F, -70F);
                    el.text[2].colour = UIColours.YELLOW;
                    el.text[2].scale = new Vector2( LARGE_TEXT_SCALE, LARGE_TEXT_SCALE );
                    el.text[2].horizontalAnchor = Nui.HorizontalAnchor.MIDDLE;
                    
                    //Hides the Icons since a Car Part has no currency icon.
                    el.icon.hidden = true;
                    
                    el.background.colour = UIColours.VIEWERREWARDS_CARPART;
                }
                else
                {
                    float TextScale = MEDIUM_TEXT_SCALE;
                    if(Game.UsingAlternateFont())
                        TextScale *= 0.85f;
                    
                    el.text[1].text = TO_RECEIVE;
                    el.text[1].localPosition = new Vector2(40F, -60F);
                    el.text[1].colour = UIColours.YELLOW;
                    el.text[1].scale = new Vector2( TextScale, TextScale);
                    el.text[1].horizontalAnchor = Nui.HorizontalAnchor.RIGHT;
                    
                    el.text[2].text = "" + r.reward;
                    el.text[2].localPosition = new Vector2(122F, -56F);
                    el.text[2].colour = UIColours.YELLOW;
                    el.text[2].scale = new Vector2( LARGE_TEXT_SCALE, LARGE_TEXT_SCALE );
                    el.text[2].horizontalAnchor = Nui.HorizontalAnchor.LEFT;
                    
                    if(Game.isJapanese)
                    {
                        // For Japanese, the amount and label swap fields, and the icon moves to
                        // the left side.
                        el.text[1].text = "" + r.reward;
                        el.text[1].localPosition = new Vector2(-120F, -56F);
                        el.text[2].text = TO_RECEIVE;
                        el.text[2].localPosition = new Vector2(-60F, -60F);
                        el.icon.localPosition = new Vector2(-200F, -80F);
                    }
                    
                    el.icon.hidden = false;
                    // Any non-car-part type other than Coins or Dollars shows the permit icon,
                    // including the None placeholder.
                    el.icon.textureIndex = ((r.rewardType == RewardType.Coins) ? 0 : ((r.rewardType == RewardType.Dollars) ? 1 : 2));
                    el.background.colour=UIColours.VIEWERREWARDS_NORMAL;
                }
            }
            else
            {
                // Without this, boxes left over from an earlier, longer list would still show old
                // rewards.
                el.container.hiddenRecursive = true; //This . Hiding added to prevent overwriting non empty viewer rewards popup
            }
        }
        
        //Hides The Rewards , since we wanna show the Description and Messages Container of the Viewer Rewards System
        m_RewardsContainer.hiddenRecursive = true;
        forcebackButtonHidden(true);

        // When shown as a reward, the description is skipped. The tick is unhidden here, but the
        // coroutine started in Open hides it again for one second.
        if(m_showingasreward)
        {
            //Skips the Description and shows the Rewards straight away
            m_MessageContainer.hiddenRecursive = true;
            m_RewardsContainer.hiddenRecursive = false;
            forcebackButtonHidden(false);
            m_tick.hidden = false;
            
            for (int i=0; i < NUM_ELEMENTS && i < Length; i++){
                
                Reward r = m_Rewards[i];

                if (r.rewardType == RewardType.CarPart)
                {
                    // Hidden again because unhiding the container recursively also showed the
                    // icons of car-part boxes.
                    m_Elements[i].icon.hidden = true;
                }
            }
        }
    }
    
    protected override void Start() {
        
        // Strings must be loaded before Create, since the title control is given TITLE when it is
        // built.
        TITLE = TextHandler.GetString("viewerrewardsMess");
        REACH = TextHandler.GetString("reachMess");
        VIEWERS = TextHandler.GetString("viewersMess").ToUpper();
        TO_RECEIVE = TextHandler.GetString("toreceiveMess");
        NEW_CAR_PART = TextHandler.GetString("newcarpartMess");
        Create();
        base.Start();
    }
    
    public override bool Open() {
        
        if (base.Open())
        {
            Refresh();
            if(m_showingasreward)
            {
                // Started only after Refresh, so it overrides the tick shown there.
                StartCoroutine("DelayTickCoroutine");
            }
            return true;
        }
        else
        {
            return false;
        }
        
    }
    
    
    public override void Close()
    {
        // Stops a pending tick reveal so it cannot fire after the popup closes.
        StopCoroutine("DelayTickCoroutine");
        base.Close();
    }
    
    /// <summary>
    /// Must be called before Open, because Refresh and the tick coroutine read it there.
    /// </summary>
    public void SetShowingAsReward(bool val)
    {
        m_showingasreward = val;
    }
	
	/// <summary>
	/// Runs every frame while this component is active, and asks Flurry to remove the
	/// "results_banner" ad.
	/// </summary>
	void Update()
	{
		//This is used to remove Ads if Exist because they
		//could distract from the Viewer Reward System.
		Flurry.removeAdd("results_banner");
	}
}
