/*
 * Builds and drives a stunt-selection page. Start loads localized labels, flattens stunt data into
 * per-group arrays, builds four fixed panels and a locked-group box, and registers a broadcast
 * listener. Choosing a group on the StuntGroupsBar, enabling the page, or a successful purchase
 * each call UpdatePage, which rewrites the panels and locked box from StuntDataManager and
 * PlayerProgress. A panel button either selects the stunt on Game.comp and moves on, unlocks a
 * free stunt, or fills m_BuyStuntInfo and opens the buy popup, whose buy handler reads that record
 * back. Each frame, Update pulses the colour of the panels with the lowest priority score.
 */
using System;
using UnityEngine;

public class NewStuntsMenuPage : NewMenuPage
{

    public BuyStuntPopupBox m_BuyStuntPopupBox;
    /// <summary>
    /// Read-only access to the serialized popup field, so other code cannot swap the popup out.
    /// </summary>
    public BuyStuntPopupBox buyStuntPopupBox { get { return m_BuyStuntPopupBox; } }

    public DownloadStuntPopupBox m_DownloadStuntPopupBox;
    public DownloadStuntPopupBox downloadStuntPopupBox { get { return m_DownloadStuntPopupBox; } }

    public NuiControlRenderer m_BlendRenderer;
    public NuiControlRenderer m_SolidRenderer;
    public NuiControlRenderer m_GothicFontRenderer;
    public NuiControlRenderer m_StencilFontRenderer;
    /// <summary>
    /// One renderer per panel slot, indexed by slot number. RefreshStuntPanel swaps its material
    /// per stunt, so it needs at least maxStuntPanelsPerPage entries.
    /// </summary>
    public NuiControlRenderer[] m_StuntImageRenderers;

    public StuntImageLUT m_StuntImageLUT;

    NuiContainer m_RootContainer;

    /// <summary>
    /// Index into m_StuntGroups. It is copied from the bar in Start and Enable, and again in the
    /// bar's change callback.
    /// </summary>
    int m_SelectedStuntGroup;

    /// <summary>
    /// Localized labels. They must be loaded before CreatePage, because CreateLockedBox passes
    /// LOCKED straight into a text widget.
    /// </summary>
    String PLAY;
    String LOCKED;
    String FREE;

    StuntGroupsBar m_StuntGroupsBar;
    struct Stunt
    {
        public String name;
        public String description;
        /// <summary>
        /// Global stunt index, used for every StuntDataManager and PlayerProgress call and for the
        /// image lookup.
        /// </summary>
        public int realIndex;
    }
    struct StuntGroup
    {
        public String name;
        public Stunt[] stunts;
    }
    StuntGroup[] m_StuntGroups;

    /// <summary>
    /// A struct field that is mutated in place. It carries the pending purchase from ButtonPressed
    /// to the popup's buy handler.
    /// </summary>
    BuyStuntInfo m_BuyStuntInfo;

    /// <summary>
    /// Gives stunts global indices in order across groups. For example, groups of 3 and 2 stunts
    /// give group 0 indices 0, 1, 2 and group 1 indices 3, 4.
    /// </summary>
    private void InitGroupInfo()
    {
        int totalNumberOfStunts = StuntDataManager.GetTotalNumberOfStunts();
        int totalNumberOfGroups = StuntDataManager.GetTotalNumberOfStuntGroups();
        int realIndex = 0;

        m_StuntGroups = new StuntGroup[totalNumberOfGroups];

        for (int i = 0; i < totalNumberOfGroups; i++)
        {
            // The text key uses the 1-based group number, so group 0 reads "stuntgroup1Mess".
            string groupName = Dravevia.TextHandler.GetString("stuntgroup" + (i + 1) + "Mess");
            m_StuntGroups[i].name = groupName.ToUpper();

            int numberOfStunts = StuntDataManager.GetTotalNumberOfStuntsInGroup(i);

            m_StuntGroups[i].stunts = new Stunt[numberOfStunts];

            for (int j = 0; j < numberOfStunts; j++)
            {
                // Slots past the total stunt count keep default values: a null name and
                // description, and realIndex 0.
                if (realIndex < totalNumberOfStunts)
                {
                    string stuntName = StuntDataManager.GetStuntName(realIndex);
                    m_StuntGroups[i].stunts[j].name = stuntName.ToUpper();

                    string stuntDescription = StuntDataManager.GetStuntDescription(realIndex);
                    m_StuntGroups[i].stunts[j].description = stuntDescription.ToUpper();

                    m_StuntGroups[i].stunts[j].realIndex = realIndex;
                }

                // Incremented outside the guard, so indices stay in step with slot positions even
                // when the guard fails.
                realIndex++;
            }
        }
    }

    /// <summary>
    /// Panels are built with empty text here. Their contents only appear once UpdatePage runs, from
    /// Enable or a group change.
    /// </summary>
    protected override void Start()
    {
        PLAY = Dravevia.TextHandler.GetString("playMess");
        LOCKED = Dravevia.TextHandler.GetString("lockedMess");
        FREE = Dravevia.TextHandler.GetString("freeMess");

        m_BuyStuntInfo = new BuyStuntInfo();

        // StuntGroupsBar must sit on the same GameObject; otherwise GetComponent returns null and
        // the next line throws.
        m_StuntGroupsBar = GetComponent<StuntGroupsBar>();
        m_SelectedStuntGroup = m_StuntGroupsBar.selectedStuntGroup;

        InitGroupInfo();
        CreatePage();

        // Registered after the page is built. Listen reacts to the popup and widget bar names and
        // ignores everything else.
        m_BroadcastListenerHelper = new BroadcastListenerHelper(BroadcastManager.comp, this, "PopupBoxBroadcast", "WidgetBarBroadcast", "StoreBroadcast");
        m_BroadcastListenerHelper.Attach();

        base.Start();
    }

    private void CreatePage()
    {
        // Keeps the page in step with the bar: every selection change stores the group and
        // refreshes both panels and locked box.
        m_StuntGroupsBar.onSelectedGroupChanged += selectedGroup => {
            
            m_SelectedStuntGroup = selectedGroup;
            UpdatePage();
        };

        m_RootContainer = NuiContainer.Create("root container", Vector2.zero);
        // Every widget hangs off this container, so everything on the page lives under m_Root.
        m_RootContainer.parent = m_Root;

        CreateStuntPanels();
        CreateLockedBox();

        // Reads the cost and stunt stored by ButtonPressed. Only one of spentCoins or
        // spentStigDollars can be non-zero. A cost type other than Coins or Dollars leaves success
        // false, and the popup stays open.
        m_BuyStuntPopupBox.onBuyButtonReleased += () => {

            bool success = false;
            int spentCoins = 0, spentStigDollars = 0;

            if (m_BuyStuntInfo.costType == StuntDataManager.StuntCostType.Coins)
            {
                success = Store.comp.BuyStuntForCoins(m_BuyStuntInfo.stunt, m_BuyStuntInfo.cost);
                spentCoins = m_BuyStuntInfo.cost;
            }
            else if (m_BuyStuntInfo.costType == StuntDataManager.StuntCostType.Dollars)
            {
                success = Store.comp.BuyStuntForDollars(m_BuyStuntInfo.stunt, m_BuyStuntInfo.cost);
                spentStigDollars = m_BuyStuntInfo.cost;
            }

            if (success)
            {
                m_BuyStuntPopupBox.Close();

                // Redraws the panels so the purchased stunt now shows PLAY on the yellow button.
                UpdatePage();
                
                // Analytics.
                {
                    // What stunt did the player just buy?
                    String stuntName = StuntDataManager.GetStuntName(m_BuyStuntInfo.stunt);
                    // The name is looked up by the global index rather than the cached upper-cased
                    // copy.
                    Game.comp.analytics.StuntPurchased(stuntName, m_BuyStuntInfo.stunt, spentCoins, spentStigDollars);
                }
            }
        };

        // Back only closes the popup. Closing triggers the Closed broadcast, which Listen uses to
        // re-enable the page.
        m_BuyStuntPopupBox.onBack += () => {
            m_BuyStuntPopupBox.Close();
        };
    }

    NuiPicture    m_LockedBox;
    NuiText       m_LockedBoxTitle;
    NuiFlowingText  m_LockedBoxInstructions;

    /// <summary>
    /// The title and instructions hold placeholder text until RefreshLockedBox fills them. Every
    /// child is parented to m_LockedBox, so hiddenRecursive on it shows or hides the whole box.
    /// </summary>
    private void CreateLockedBox()
    {
        m_LockedBox = NuiPicture.Create("locked box", m_SolidRenderer, new Vector2(0, 0), "StuntGroupLockedBox_Normal.png", Dravevia.UIDEPTH.S);
        m_LockedBox.parent = m_RootContainer;

        m_LockedBoxTitle = NuiText.Create("title", m_StencilFontRenderer, new Vector2(0, 110), "STUNT NAME HERE", 0.55f, Dravevia.UIColours.YELLOW, Dravevia.UIDEPTH.R);
        m_LockedBoxTitle.horizontalAnchor = Nui.HorizontalAnchor.Center;
        m_LockedBoxTitle.spacing = 0;
        m_LockedBoxTitle.parent = m_LockedBox;

        NuiText locked = NuiText.Create("locked", m_StencilFontRenderer, new Vector2(0, 65), LOCKED, 0.45f, Dravevia.UIColours.YELLOW, Dravevia.UIDEPTH.R);
        locked.horizontalAnchor = Nui.HorizontalAnchor.Center;
        locked.spacing = 0;
        locked.parent = m_LockedBox;

        m_LockedBoxInstructions = NuiFlowingText.Create("instructions", m_GothicFontRenderer, new Vector2(0, 15), 750, "INSTRUCTIONS", 0.45f, Dravevia.UIColours.YELLOW, Dravevia.UIDEPTH.R);
        m_LockedBoxInstructions.horizontalAnchor = Nui.HorizontalAnchor.Center;
        m_LockedBoxInstructions.alignment = Nui.Alignment.Left;
        m_LockedBoxInstructions.lineSpacingScale = 0.8f;
        m_LockedBoxInstructions.characterSpacing = -3;
        m_LockedBoxInstructions.parent = m_LockedBox;

        // CJK languages get wider line spacing than the 0.8 set above.
        if (Game.isJapanese || Game.isKorean || Game.isChinese)
        {
            m_LockedBoxInstructions.lineSpacingScale = 1.0f;
        }
    }

    /// <summary>
    /// Counts stunts that are not open among the first maxStuntPanelsPerPage of the group, and
    /// shows the box only when that count equals the group length. A 3-stunt group with all 3
    /// closed gives 3 == 3, so the box shows. A 6-stunt group can count at most 4, so the box stays
    /// hidden.
    /// </summary>
    private void RefreshLockedBox()
    {
        // make the locked box visible if every stunt in this group is locked
        int numLocked = 0;

        int group = m_SelectedStuntGroup;
        int numberStuntsInGroup = m_StuntGroups[group].stunts.Length;

        for (int i = 0; i < maxStuntPanelsPerPage; i++)
        {
            int iStuntIndex = i;
            if (iStuntIndex >= numberStuntsInGroup)
            {
                break;
            }
            int realIndex = m_StuntGroups[group].stunts[iStuntIndex].realIndex;

            if (StuntDataManager.IsStuntOpen((uint)realIndex, 0) == false)
            {
                numLocked++;
            }
        }

        // don't show for first stunt group
        if (m_SelectedStuntGroup > 0)
        {
            // hiddenRecursive also hides the title and instruction children. The check below then
            // reads hidden on the box itself.
            m_LockedBox.hiddenRecursive = numberStuntsInGroup != numLocked;

            if (m_LockedBox.hidden == false)
            {
                // Uses the same key pattern as InitGroupInfo, so the title matches the group bar's
                // naming.
                String groupName = Dravevia.TextHandler.GetString("stuntgroup" + (m_SelectedStuntGroup + 1) + "Mess").ToUpper();
                m_LockedBoxTitle.text = groupName;

                // The instruction key is the same for every group above 0.
                String instruction = Dravevia.TextHandler.GetString("ifstuntgroup2islockedMess").ToUpper();
                m_LockedBoxInstructions.text = instruction;
                // Korean is left out of the wrapping fix here, unlike the line spacing in
                // CreateLockedBox.
                if (Game.isJapanese || Game.isChinese)
                {
                    float boundsWidth = m_LockedBoxInstructions.width;
                    m_LockedBoxInstructions.text = Game.FixEasternWrappingText(m_LockedBoxInstructions.text, boundsWidth);
                }
            }
        }
        else
        {
            m_LockedBox.hiddenRecursive = true;
        }
    }

    /// <summary>
    /// Panels first, then the locked box; both read m_SelectedStuntGroup.
    /// </summary>
    void UpdatePage()
    {
        RefreshStuntPanels();
        RefreshLockedBox();
    }

    /// <summary>
    /// Builds a pulsing colour. Each channel is a triangle wave over 0..15 frames in a 32-step
    /// cycle, mapped to 0.5..0.96875. For red at Time.time 0.3: 18 &amp; 31 = 18, mirrored to 13,
    /// 13/32 + 0.5 = 0.906.
    /// </summary>
    protected override void Update()
    {
        int[] colourIndex = new int[maxStuntPanelsPerPage];

        Color globalColour = Color.white;
        globalColour.a = 1.0f;

        float time = Time.time * 60.0f;
        int it = ((int)time);
        it = it & 31;
        if (it > 15)
            it = 31 - it;
        time = (float)it / 32.0f;
        time += 0.5f;
        globalColour.r = time;

        // Different rates (60, 50, 40) and offsets (0, 8, 13) keep the three channels out of
        // phase, so the hue drifts.
        time = Time.time * 50.0f;
        it = ((int)time) + 8;
        it = it & 31;
        if (it > 15)
            it = 31 - it;
        time = (float)it / 32.0f;
        time += 0.5f;
        globalColour.g = time;

        time = Time.time * 40.0f;
        it = ((int)time) + 13;
        it = it & 31;
        if (it > 15)
            it = 31 - it;
        time = (float)it / 32.0f;
        time += 0.5f;
        globalColour.b = time;


        // Scores each stunt; the lowest score is highlighted. Not open gives 1000, open but not
        // bought gives 399. Bought adds 100 + k*(tier+1) per trophy tier that has any state, with
        // k being 3 for new, 2 for can-have, and 1 for has.
        int numberStuntsInGroup = m_StuntGroups[m_SelectedStuntGroup].stunts.Length;
        for (int i = 0; i < numberStuntsInGroup; i++)
        {
            int realIndex = m_StuntGroups[m_SelectedStuntGroup].stunts[i].realIndex;

            if (StuntDataManager.IsStuntOpen((uint)realIndex, 0))
            {
                bool unlocked = PlayerProgress.GetHasPlayerBoughtStunt((uint)realIndex) != 0;
                if (unlocked)
                {
                    for (uint j = 0; j < 4; j++)
                    {
                        int val = ((int)j + 1);

                        bool hastrophy, canhastrophy, hasnewtrophy;
                        StuntDataManager.QuickCheckForTrophies((uint)realIndex, j, out hastrophy, out canhastrophy, out hasnewtrophy);

                        if (hasnewtrophy)
                        {
                            // For example, a bought stunt with only tier 0 owned scores 101. A
                            // bought stunt with no trophy state at all scores 0. If all four tiers
                            // are new it scores 430, which is above the 399 of an unbought stunt.
                            colourIndex[i] += 100 + (3 * val);
                        }
                        else if (canhastrophy)
                        {
                            colourIndex[i] += 100 + (2 * val);
                        }
                        else if (hastrophy)
                        {
                            colourIndex[i] += 100 + (1 * val);
                        }
                    }
                }
                else
                {
                    colourIndex[i] = 399;
                }
            }
            else
            {
                colourIndex[i] = 1000;
            }
        }


        // Starting at 1000 means a group where nothing is open ties at 1000, and every panel
        // pulses.
        int lowestColourIndex = 1000;
        for (int i = 0; i < numberStuntsInGroup; i++)
        {
            if (colourIndex[i] < lowestColourIndex)
            {
                lowestColourIndex = colourIndex[i];
            }
        }

        for (int i = 0; i < numberStuntsInGroup; i++)
        {
            // Ties all get the pulse. The other panels are reset to white each frame, so earlier
            // highlights do not linger.
            if (colourIndex[i] == lowestColourIndex)
            {
                m_StuntPanels[i].m_Button.upColour = globalColour;
            }
            else
            {
                m_StuntPanels[i].m_Button.upColour = Color.white;
            }
        }

        base.Update();
    }

    /// <summary>
    /// Widget handles for one panel slot. m_Background is the root, so hiding it recursively hides
    /// the whole panel.
    /// </summary>
    class StuntPanel
    {
        public int m_Index;
        public NuiPicture m_Background;
        public NuiMultiButton m_Button;
        public NuiText m_ButtonText;
        public NuiMultiPicture m_ButtonIcon;
        public NuiContainer m_TrophyContainter;
        public NuiMultiPicture[] m_Trophies;
        public NuiFlowingText m_Title;
        public NuiFlowingText m_Description;
        public NuiPicture m_Image;
    }

    /// <summary>
    /// Pages always have four slots. Groups with fewer stunts hide the extra panels in
    /// RefreshStuntPanel.
    /// </summary>
    const int maxStuntPanelsPerPage = 4;
    StuntPanel[] m_StuntPanels;
    NuiContainer m_PanelsContainer;

    /// <summary>
    /// Slots are 256 apart inside a container offset by -384, giving local x positions 0, 256, 512
    /// and 768 relative to it.
    /// </summary>
    private void CreateStuntPanels()
    {
        m_StuntPanels = new StuntPanel[maxStuntPanelsPerPage];

        m_PanelsContainer = NuiContainer.Create("panels container", new Vector2(-384, -90));
        m_PanelsContainer.parent = m_RootContainer;

        float x = 0;
        float y = 0;

        float width = 256;

        for (int i = 0; i < maxStuntPanelsPerPage; i++)
        {
            m_StuntPanels[i] = CreateStuntPanel(i, m_PanelsContainer, new Vector2(x, y));
            x += width;
        }
    }

    private void RefreshStuntPanels()
    {
        for (int i = 0; i < maxStuntPanelsPerPage; i++)
        {
            RefreshStuntPanel(m_StuntPanels[i], m_SelectedStuntGroup, i);
        }
    }

    /// <summary>
    /// Re-reads the bar's selection before refreshing, so the page shows whatever group the bar now
    /// holds. The analytics event depends on which game type came before.
    /// </summary>
    public override void Enable()
    {
        base.Enable();
        m_StuntGroupsBar.Enable();

        m_SelectedStuntGroup = m_StuntGroupsBar.selectedStuntGroup;
        print(m_SelectedStuntGroup);
        UpdatePage();

        // Analytic.
        if (PlayerProgress.m_previousgametype == PlayerProgress.PreviousGameType.FRONTEND)
        {
            Game.comp.analytics.EngageStuntSelect();
        }
        else if (PlayerProgress.m_previousgametype == PlayerProgress.PreviousGameType.STUNT)
        {
            Game.comp.analytics.EngageStuntSelectAfterStunt(PlayerProgress.m_laststuntplayed, PlayerProgress.m_laststuntfailcount);
        }
        else
        {
            Game.comp.analytics.EngageStuntSelectAfterGoal(PlayerProgress.m_lastgoalplayed, PlayerProgress.m_lastgoalfailcount);
        }
    }

    /// <summary>
    /// Stops coroutines before the base disable.
    /// </summary>
    public override void Disable()
    {
        m_StuntGroupsBar.Disable();

        StopAllCoroutines();
        base.Disable();
    }

    /// <summary>
    /// The closure captures the slot index, not a stunt, so ButtonPressed resolves the stunt from
    /// the group selected at press time.
    /// </summary>
    StuntPanel CreateStuntPanel(int index, NuiContainer parent, Vector2 position)
    {
        StuntPanel stuntPanel = new StuntPanel();

        stuntPanel.m_Index = index;

        NuiPicture background = NuiPicture.Create("bg", m_BlendRenderer, position, "StuntBoxBackground_Normal.png", Dravevia.UIDEPTH.W);
        background.parent = parent;
        stuntPanel.m_Background = background;

        // Row 0 (yellow) is used for bought stunts and row 1 (green) for ones still to buy, via
        // m_Button.index in RefreshStuntPanel. Each row lists normal, pressed and normal textures.
        string[,] buttonStates = new String[2, 3] { { "ButtonYellow_480x160_Normal.png", "ButtonYellow_480x160_Pressed.png", "ButtonYellow_480x160_Normal.png" }, 
                                                    { "ButtonGreen_480x160_Normal.png", "ButtonGreen_480x160_Pressed.png", "ButtonGreen_480x160_Normal.png" } };
        NuiMultiButton button = NuiMultiButton.Create("button", m_BlendRenderer, new Vector2(0, -(250 - 15)), buttonStates, Dravevia.UIDEPTH.V);
        button.parent = background;
        button.lockedColour = MainMenu.lockedButtonColour;
        button.onTouchEnded += (NuiButton arg0, CustomTouch touch) =>
        {
            UIAudio.comp.Play(UIAudio.Clip.DefaultSelect);
            ButtonPressed(index);
        };
        stuntPanel.m_Button = button;

        NuiText text = NuiText.Create("text", m_StencilFontRenderer, new Vector2(0, 28), String.Empty, 0.6f, Color.white, Dravevia.UIDEPTH.T);
        text.horizontalAnchor = Nui.HorizontalAnchor.Center;
        text.spacing = -0;
        text.parent = button;
        stuntPanel.m_ButtonText = text;

        // textureIndex 0 shows the coin icon and 1 the dollar icon, matching the Coins and Dollars
        // branches in RefreshStuntPanel.
        string[] iconTextures = {"Icon_GoldNutMedium_Normal.png", "Icon_StigDollarMedium_Normal.png"};
        NuiMultiPicture buttonIcon = NuiMultiPicture.Create("icon", m_BlendRenderer, new Vector2(-60, 0), iconTextures, Dravevia.UIDEPTH.U);

        buttonIcon.parent = button;
        stuntPanel.m_ButtonIcon = buttonIcon;

        // Four trophies 60 apart span x 0..180 inside this container.
        NuiContainer trophyContainer = NuiContainer.Create("trophies", new Vector2(-(48 + 43), -164));
        trophyContainer.parent = background;
        stuntPanel.m_TrophyContainter = trophyContainer;

        stuntPanel.m_Trophies = new NuiMultiPicture[4];

        float tx = 0;
        float ty = 0;
        float tw = 60;

        // Ordered so RefreshStuntPanel's textureIndex 0..3 maps to empty, bronze, silver, gold.
        String[] trophyTextures = { "TrophyEmpty_Normal.png", "TrophyBronze_Normal.png", "TrophySilver_Normal.png", "TrophyGold_Normal.png" };
        for (int i = 0; i < 4; i++)
        {
            NuiMultiPicture stuntTrophy = NuiMultiPicture.Create("trophy " + i, m_BlendRenderer, new Vector2(tx, ty), trophyTextures, Dravevia.UIDEPTH.V);
            stuntTrophy.parent = trophyContainer;
            stuntPanel.m_Trophies[i] = stuntTrophy;
            tx += tw;
        }

        float textWidth = 250;
        NuiFlowingText title = NuiFlowingText.Create("title", m_StencilFontRenderer, new Vector2(0, 275), textWidth, String.Empty, 0.45f, Color.white, Dravevia.UIDEPTH.T);
        title.horizontalAnchor = Nui.HorizontalAnchor.Center;
        title.alignment = Nui.Alignment.Left;
        title.lineSpacingScale = 0.8f;
        title.characterSpacing = -3;
        title.parent = background;

        if (Game.isJapanese || Game.isChinese)
        {
            title.lineSpacingScale = 1.1f;
        }
        if (Game.isKorean)
        {
            title.lineSpacingScale = 0.8f;
        }
        stuntPanel.m_Title = title;


        string tempText = String.Empty;

        textWidth = 250;
        float fontScale = 0.425f; float PosX = 0.0f; float PosY = -15.0f;
        // The alternate font is drawn slightly smaller and higher, with tighter spacing below.
        if (Game.UsingAlternateFont())
        {
            fontScale = 0.4f;
            PosX = 0.0f;
            PosY = -10.0f;
        }

        NuiFlowingText description = NuiFlowingText.Create("description", m_GothicFontRenderer, new Vector2(PosX, PosY), textWidth, tempText, fontScale, Dravevia.UIColours.BROWN, Dravevia.UIDEPTH.T);
        description.horizontalAnchor = Nui.HorizontalAnchor.Center;
        description.alignment = Nui.Alignment.Left;
        if (Game.UsingAlternateFont())
        {
            description.lineSpacingScale = 0.75f;
            description.characterSpacing = -3;
        }
        else
        {
            description.lineSpacingScale = 0.85f;
            description.characterSpacing = -2;
        }
        description.parent = background;

        // Language overrides run after the font branch, so they win over its line spacing.
        if (Game.isJapanese)
        {
            description.lineSpacingScale = 1.0f;
        }
        if (Game.isKorean)
        {
            description.lineSpacingScale = 0.8f;
        }
        if (Game.isChinese)
        {
            description.lineSpacingScale = 1.0f;
        }

        stuntPanel.m_Description = description;

        // The UV shift is computed for the 236x196 display size that is set on the picture below.
        Vector2 size = new Vector2(236, 196);
        Vector2 uvPosition;
        Vector2 uvScale;
        UIHelper.CalcUVShift(size.x, size.y, out uvPosition, out uvScale);

        // Each slot uses its own renderer, so its material can be swapped per stunt without
        // affecting the other panels.
        NuiPicture stuntPicture = NuiPicture.Create("image", m_StuntImageRenderers[index], new Vector2(0, 90), null, Dravevia.UIDEPTH.V, uvPosition, uvScale);
        stuntPicture.parent = background;
        stuntPicture.size = size;
        stuntPanel.m_Image = stuntPicture;

        return stuntPanel;
    }

    void ButtonPressed(int index)
    {
        int group = m_SelectedStuntGroup;
        int panel = index;

        // The panel index is used directly as the position within the selected group's stunt
        // array.
        int realIndex = m_StuntGroups[group].stunts[panel].realIndex;

        bool locked = PlayerProgress.GetHasPlayerBoughtStunt((uint)realIndex) == 0;
        if (locked == false)
        {
            uint selectedGroup = (uint)group;
            uint selectedStunt = (uint)realIndex;

            Game.comp.selectedGroup = selectedGroup;
            Game.comp.selectedStunt = selectedStunt;

            NextPage();
        }
        else
        {
            StuntDataManager.StuntCostType costType = StuntDataManager.GetStuntCostType(realIndex);

            if (costType == StuntDataManager.StuntCostType.Free)
            {
                // A free stunt is marked bought before moving on, so later refreshes show it as
                // unlocked.
                PlayerProgress.SetHasPlayerBoughtStunt((uint)realIndex);

                uint selectedGroup = (uint)group;
                uint selectedStunt = (uint)realIndex;

                Game.comp.selectedGroup = selectedGroup;
                Game.comp.selectedStunt = selectedStunt;

                NextPage();
            }
            else
            {
                String name = m_StuntGroups[group].stunts[panel].name;
                String description = m_StuntGroups[group].stunts[panel].description;
                int cost = StuntDataManager.GetStuntCost(realIndex);

                m_BuyStuntPopupBox.titleText = name;
                m_BuyStuntPopupBox.descriptionText = description;
                m_BuyStuntPopupBox.cost = cost;
                m_BuyStuntPopupBox.costType = costType;

                // Stored alongside the popup's display values, so the buy handler charges exactly
                // what was shown.
                m_BuyStuntInfo.cost = cost;
                m_BuyStuntInfo.costType = costType;
                m_BuyStuntInfo.stunt = realIndex;

                m_BuyStuntPopupBox.Open();

                // What stunt is the player about to buy? We'll pass it along to analytics.
                Game.comp.analytics.OpenStuntPurchase(realIndex);
            }
        }
    }

    /// <summary>
    /// A slot past the group length is hidden and returns early. Otherwise the text is filled in,
    /// and the button and image are set by whether the stunt is open. Trophies are updated for open
    /// and closed stunts alike.
    /// </summary>
    void RefreshStuntPanel(StuntPanel stuntPanel, int groupIndex, int stuntIndex)
    {
        int numberStuntsInGroup = m_StuntGroups[groupIndex].stunts.Length;
        if (stuntIndex >= numberStuntsInGroup)
        {
            stuntPanel.m_Background.hiddenRecursive = true;
            return;
        }
        else
        {
            stuntPanel.m_Background.hiddenRecursive = false;
        }

        String name = m_StuntGroups[groupIndex].stunts[stuntIndex].name;
        String description = m_StuntGroups[groupIndex].stunts[stuntIndex].description;
        int realIndex = m_StuntGroups[groupIndex].stunts[stuntIndex].realIndex;

        // The image comes from the LUT by global index, placed on this slot's own renderer.
        m_StuntImageRenderers[stuntIndex].material = m_StuntImageLUT.GetMaterial(realIndex);

        stuntPanel.m_Title.text = name;
        // Wrapping is recomputed from the widget width, after the raw text is set.
        if (Game.isJapanese || Game.isChinese)
        {
            float boundsWidth = stuntPanel.m_Title.width;
            stuntPanel.m_Title.text = Game.FixEasternWrappingText(stuntPanel.m_Title.text, boundsWidth);
        }

        stuntPanel.m_Description.text = description;
        if (Game.isJapanese || Game.isChinese)
        {
            float boundsWidth = stuntPanel.m_Description.width;
            stuntPanel.m_Description.text = Game.FixEasternWrappingText(stuntPanel.m_Description.text, boundsWidth);
        }

        if (StuntDataManager.IsStuntOpen((uint)realIndex, 0))
        {
            stuntPanel.m_Button.hiddenRecursive = false;
            stuntPanel.m_Button.locked = false;
            stuntPanel.m_ButtonText.text = PLAY;
            stuntPanel.m_ButtonText.colour = Color.white;
            stuntPanel.m_Image.hidden = false;

            StuntDataManager.StuntCostType costType = StuntDataManager.GetStuntCostType(realIndex);

            int cost = StuntDataManager.GetStuntCost(realIndex);

            bool unlocked = PlayerProgress.GetHasPlayerBoughtStunt((uint)realIndex) != 0;
            if (unlocked)
            {
                stuntPanel.m_Button.index = 0;
                stuntPanel.m_ButtonIcon.hidden = true;
                stuntPanel.m_ButtonText.text = PLAY;
            }
            else
            {
                // Green row 1 marks a stunt that still needs to be bought or claimed.
                stuntPanel.m_Button.index = 1;
                if (costType == StuntDataManager.StuntCostType.Free)
                {
                    stuntPanel.m_ButtonIcon.hidden = true;
                    stuntPanel.m_ButtonText.text = FREE;
                }
                else if (costType == StuntDataManager.StuntCostType.Coins)
                {
                    stuntPanel.m_ButtonIcon.hidden = false;
                    stuntPanel.m_ButtonIcon.textureIndex = 0;
                    stuntPanel.m_ButtonText.text = cost.ToString();
                }
                else if (costType == StuntDataManager.StuntCostType.Dollars)
                {
                    stuntPanel.m_ButtonIcon.hidden = false;
                    stuntPanel.m_ButtonIcon.textureIndex = 1;
                    stuntPanel.m_ButtonText.text = cost.ToString();
                }
            }
        }
        else
        {
            // A stunt that is not open shows no button or image; only the texts and trophies
            // remain.
            stuntPanel.m_Button.hiddenRecursive = true;
            stuntPanel.m_Image.hidden = true;
        }

        for (uint i = 0; i < 4; i++)
        {
            bool hastrophy, canhastrophy, hasnewtrophy;

            StuntDataManager.QuickCheckForTrophies((uint)realIndex, i, out hastrophy, out canhastrophy, out hasnewtrophy);

            // New outranks can-have, which outranks has. For example, has=true with can=true gives
            // 2 (silver texture).
            stuntPanel.m_Trophies[i].textureIndex = hasnewtrophy ? 3 : (canhastrophy ? 2 : (hastrophy ? 1 : 0));
        }
    }

    /// <summary>
    /// Snapshot of the stunt, cost and cost type shown in the buy popup, kept until the buy button
    /// fires.
    /// </summary>
    struct BuyStuntInfo
    {
        public int stunt;
        public int cost;
        public StuntDataManager.StuntCostType costType;
    }

    /// <summary>
    /// While any popup is open, the page root is disabled recursively and re-enabled on close. Back
    /// on the widget bar goes to the previous page. Returns false in every case.
    /// </summary>
    public override bool Listen(IBroadcast broadcast)
    {
        if ( broadcast.name == "PopupBoxBroadcast")
        {
            PopupBoxBroadcast.Content content = (PopupBoxBroadcast.Content) broadcast.content;
            if (content.action == PopupBoxBroadcast.Action.Opened)
            {
                m_Root.disabledRecursive = true;
            }
            else if (content.action == PopupBoxBroadcast.Action.Closed)
            {
                m_Root.disabledRecursive = false;
            }
        }
        else if ( broadcast.name == "WidgetBarBroadcast")
        {
            WidgetBarBroadcast.Content content = (WidgetBarBroadcast.Content) broadcast.content;
            if (content == WidgetBarBroadcast.Content.Back)
            {
                PreviousPage();
            }
        }
        return false;
    }

}
