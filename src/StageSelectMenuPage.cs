/*
 * Stage-select page for the selected stunt: shows its image, name, group and description, plus
 * four stage buttons (three stages and a pro stage). Start builds every control once through
 * CreatePage. Enable calls UpdatePage, which reads Game.comp.selectedStunt and selectedGroup and
 * sets each button's lock state, car text, trophy and personal best. A stage press writes the
 * challenge and car into Game.comp and queues a MainMenuBroadcast to open the garage or the stunt;
 * the pro button goes through m_CarClassPopupBox. Update pulses buttons lacking a bronze trophy,
 * and Listen disables the page while a popup is open.
 */
using UnityEngine;

using Dravevia;

public class StageSelectMenuPage : NewMenuPage
{
    /// <summary>
    /// Controls for one stage. carClass is filled by UpdatePage for stages 0–2 only, and bestText
    /// is created only for the pro stage, index 3.
    /// </summary>
    private class StageButton
    {
        public int carClass;
        public NuiButton button;
        
        public NuiText label;
        public NuiMultiPicture trophies;
        public NuiPicture garageIcon;
        public NuiText carText;

        public NuiText bestText;
    }

    public NuiControlRenderer m_PopupBackButtonRenderer;
    public NuiControlRenderer m_PopupBoxRenderer;
    public NuiControlRenderer m_SolidRenderer;
    public NuiControlRenderer m_BlendRenderer;
    public NuiControlRenderer m_GothicFontRenderer;
    public NuiControlRenderer m_StencilFontRenderer;
    public NuiControlRenderer m_StuntImageRenderer;
    public StuntImageLUT m_StuntImageLUT;
    public CarClassPopupBox m_CarClassPopupBox;

    /// <summary>
    /// Set through autoOpenCarClassPopupBox and read by OnMoveToPage, which clears it and opens the
    /// popup once.
    /// </summary>
    private bool m_AutoOpenCarClassPopupBox = false;

    private string CUSTOM;
    private string LOCKED;
    private string SPORTS;
    private string COMPACT;
    private string UTILITY;
    private string PERSONAL_BEST;
    /// <summary>
    /// Indexed by car class: 0 compact, 1 sports, 2 utility, the same numbering CarClass returns.
    /// </summary>
    private string[] m_CarClassNames;

    private NuiPicture m_RootPicture;
    private NuiText m_StuntText;
    private NuiText m_GroupText;
    private NuiFlowingText m_DescriptionText;
    private StageButton[] m_StageButtons;

    private float m_BackgroundDepth = UIDEPTH.W;
    private float m_ButtonDepth = UIDEPTH.V;
    private float m_IconDepth = UIDEPTH.U;
    private float m_TextDepth = UIDEPTH.T;

    public bool autoOpenCarClassPopupBox
    {
        set { m_AutoOpenCarClassPopupBox = value; }
    }

    protected override void Start()
    {
        // UpdatePage reads these strings, so they are loaded here before the page can be enabled.
        CUSTOM = Dravevia.TextHandler.GetString("customMess");
        LOCKED = Dravevia.TextHandler.GetString("lockedMess");
        SPORTS = Dravevia.TextHandler.GetString("sportsMess");
        COMPACT = Dravevia.TextHandler.GetString("compactMess");
        UTILITY = Dravevia.TextHandler.GetString("utilityMess");
        PERSONAL_BEST = Dravevia.TextHandler.GetString("pbMess");
        m_CarClassNames = new string[] {COMPACT, SPORTS, UTILITY};

        // Subscribes this page to the three named broadcasts. Listen acts on the popup and
        // widget-bar ones.
        m_BroadcastListenerHelper = new BroadcastListenerHelper(BroadcastManager.comp, this, new string[] { "PopupBoxBroadcast", "WidgetBarBroadcast", "StoreBroadcast"});
        m_BroadcastListenerHelper.Attach();

        CreatePage();

        m_CarClassPopupBox.onButtonPressed += delegate(int index)
        {
            // The popup path always selects challenge 3, the pro stage, with the car class taken
            // from the popup's button index.
            uint selectedStunt = 3;
            uint selectedCarClass = (uint)index;
            bool toGarage = true;

            Game.comp.selectedChallenge = selectedStunt;

            // Only on stunt 0, and only when PlayerProgress allows it, is the garage skipped;
            // every other case goes to the garage.
            if(Game.comp.selectedStunt == 0 && PlayerProgress.StraightOverGarageOnProStuntZero())
            {
                toGarage = false;
            }

            if(toGarage)
            {
                ProceedToGarage(selectedStunt, selectedCarClass);
            }
            else
            {
                ProceedToStunt(selectedStunt, selectedCarClass);
            }
            
            m_CarClassPopupBox.Close();
        };

        m_CarClassPopupBox.onBack += delegate()
        {
            m_CarClassPopupBox.Close();
        };

        base.Start();
    }

    private void CreatePage()
    {
        // One entry per challenge, 0–3; index 3 is the pro stage throughout the page.
        m_StageButtons = new StageButton[4];
        for (int i = 0; i < 4; i++)
        {
            m_StageButtons[i] = new StageButton();
        }

        NuiControlRenderer r = m_SolidRenderer;

        m_RootPicture = NuiPicture.Create("root pic", r, new Vector2(0, -10), "StageBoxBackground_Normal.png", m_BackgroundDepth);
        m_RootPicture.parent = m_Root;
        
        r = m_StuntImageRenderer;

        Vector2 imageSize = new Vector2(540, 452);
        Vector2 uvOffset;
        Vector2 uvScale;
        UIHelper.CalcUVShift(imageSize.x, imageSize.y, out uvOffset, out uvScale);

        NuiPicture sourcePicture = NuiPicture.Create("image", r, new Vector2(-224f, 8f), null, UIDEPTH.V, uvOffset, uvScale);
        sourcePicture.parent = m_RootPicture;
        sourcePicture.size = imageSize;

        r = m_StencilFontRenderer;

        NuiText stuntText = NuiText.Create("stunt", r, new Vector2(-490, 300), string.Empty, 0.7f, Color.white, m_TextDepth);
        stuntText.horizontalAnchor = Nui.HorizontalAnchor.LEFT;
        stuntText.spacing = -2;
        stuntText.parent = m_RootPicture;

        NuiText groupText = NuiText.Create("group", r, new Vector2(490, 294), string.Empty, 0.5f, Color.white, m_TextDepth);
        groupText.horizontalAnchor = Nui.HorizontalAnchor.RIGHT;
        groupText.spacing = -2;
        groupText.parent = m_RootPicture;

        r = m_GothicFontRenderer;
        
        float width = 1000;
        
        NuiFlowingText descriptionText = NuiFlowingText.Create("desc", r, new Vector2(0,-215), width, string.Empty, 0.6f, UIColours.BROWN, m_TextDepth);
        descriptionText.horizontalAnchor = Nui.HorizontalAnchor.CENTRE;
        descriptionText.alignment = Nui.Alignment.CENTRE;
        descriptionText.lineSpacingScale = 0.725f;
        descriptionText.characterSpacing = -4;
        descriptionText.parent = m_RootPicture;
        // Japanese text moves the description 10 units lower, from -215 to -225.
        if(Game.isJapanese)
            descriptionText.localPositionY = -225.0f;

        r = m_BlendRenderer;
        NuiContainer container = NuiContainer.Create("buttons", new Vector2(275, 188));
        container.parent = m_RootPicture;

        m_StageButtons[0].button = NuiButton.Create("stage 1 button", r, new Vector2(0, 0), "GreenButton_Normal.png", "GreenButton_Pressed.png", "ButtonGray_880x192_Normal.png", m_ButtonDepth);
        m_StageButtons[1].button = NuiButton.Create("stage 2 button", r, new Vector2(0, -110), "GreenButton_Normal.png", "GreenButton_Pressed.png", "ButtonGray_880x192_Normal.png", m_ButtonDepth);
        m_StageButtons[2].button = NuiButton.Create("stage 3 button", r, new Vector2(0, -220), "GreenButton_Normal.png", "GreenButton_Pressed.png", "ButtonGray_880x192_Normal.png", m_ButtonDepth);
        m_StageButtons[3].button = NuiButton.Create("pro button", r, new Vector2(0, -344), "ButtonYellow_880x240_Normal.png", "ButtonYellow_880x240_Pressed.png", "ButtonGray_880x240_Normal.png", m_ButtonDepth);

        m_StuntText = stuntText;
        m_GroupText = groupText;
        m_DescriptionText = descriptionText;

        // The order matches the textureIndex values UpdatePage sets: 0 empty, 1 bronze, 2 silver,
        // 3 gold.
        string[] trophyTextures = new string[] {"TrophyEmpty_Normal.png", "TrophyBronze_Normal.png", "TrophySilver_Normal.png", "TrophyGold_Normal.png"};

        for (int i = 0; i < 4; i++)
        {
            StageButton button = m_StageButtons[i];
            // Copied into a per-iteration local so each touch handler captures its own stage index
            // rather than the loop variable.
            int stage = i;
            button.button.onTouchEnded += delegate(NuiButton nuiButton, CustomTouch customTouch)
            {

                UIAudio.comp.Play(UIAudio.Clip.DefaultSelect);

                if(stage == 3)
                {
                    m_CarClassPopupBox.Open();
                }
                else
                {
                    // If the current stunt is not a FC stunt then do all the medal checking stuff.
                    uint selectedChallenge = (uint)stage;
                    // Read at touch time, so it reflects the last UpdatePage; until UpdatePage
                    // runs it stays 0.
                    uint selectedCarClass = (uint)button.carClass;
                    bool haveBronze = StuntDataManager.QuickCheckForBronzeTrophy(Game.comp.selectedStunt, selectedChallenge);

                    // With IsPlayingFC true, the garage always opens. Otherwise a stage that
                    // already holds a bronze trophy goes to the garage, and one without goes
                    // straight to the stunt.
                    if(Game.comp.IsPlayingFC() == true)
                    {
                        ProceedToGarage(selectedChallenge, selectedCarClass);
                    }
                    else
                    {   
                        if(haveBronze == true)
                        {
                            ProceedToGarage(selectedChallenge, selectedCarClass);
                        }
                        else
                        {
                            ProceedToStunt(selectedChallenge, selectedCarClass);
                        }
                    }
                }
            };
            button.button.parent = container;

            r = m_BlendRenderer;
            button.trophies = NuiMultiPicture.Create("trophies", r, new Vector2(-180, 0), trophyTextures, m_IconDepth);
            button.trophies.parent = button.button;

            r = m_StencilFontRenderer;
            
            float y = 0.0f;
            string labelString = string.Empty;
            
            if(i == 3)
            {
                y = 60.0f;
                labelString = TextHandler.GetString("stageProMess");
            }
            else
            {
                y = 45.0f;
                // For i = 0, 1, 2 this builds the keys stage1Mess, stage2Mess and stage3Mess.
                labelString = TextHandler.GetString("stage" + (i+1) + "Mess");
            }
               
            // Example: stage 1 label sits at y 45 + 5 = 50, or 39 + 5 = 44 in Japanese at scale
            // 0.5; the pro label sits at 65, or 59 in Japanese.
            float scale = 0.6f;
            if (Game.isJapanese)
            {
                scale = 0.5f;
                y -= 6.0f;
            }

            button.label = NuiText.Create("label", r, new Vector2(-130, y + 5), labelString, scale, Color.white, m_TextDepth);
            button.label.horizontalAnchor = Nui.HorizontalAnchor.LEFT;
            button.label.spacing = -2;
            button.label.parent = button.button;

            r = m_BlendRenderer;
            
            // Raises the pro button's garage icon to y -64, against -70 on the other buttons.
            int val = 0;

            if(i == 3)
            {
                val = 6;
            }

            button.garageIcon = NuiPicture.Create("garage icon", r, new Vector2(20, -70 + val), "GarageIcon_Normal.png", m_IconDepth);
            button.garageIcon.parent = button.label;

            r = m_GothicFontRenderer;

            button.carText = NuiText.Create("car text", r, new Vector2(20, 22), string.Empty, 0.5f, Color.white, m_TextDepth);
            button.carText.horizontalAnchor = Nui.HorizontalAnchor.LEFT;
            button.carText.spacing = -4;
            button.carText.parent = button.garageIcon;

            if(i == 3)
            {
                button.bestText = NuiText.Create("best text", r, new Vector2(-20, -18), string.Empty, 0.45f, Color.white, m_TextDepth);
                button.bestText.horizontalAnchor = Nui.HorizontalAnchor.LEFT;
                button.bestText.spacing = -4;
                button.bestText.parent = button.garageIcon;
            }
        }
    }

    /// <summary>
    /// ProceedToGarage and ProceedToStunt store the same selection in Game.comp and differ only in
    /// the broadcast queued: OpenGarage or OpenStunt.
    /// </summary>
    private void ProceedToGarage(uint challenge, uint carClass)
    {
        Game.comp.selectedChallenge = challenge;
        Game.comp.selectedCar = carClass;

        BroadcastManager.comp.QueueBroadcast(new MainMenuBroadcast(MainMenuBroadcast.Content.OpenGarage));
    }

    private void ProceedToStunt(uint challenge, uint carClass)
    {
        Game.comp.selectedChallenge = challenge;
        Game.comp.selectedCar = carClass;
        
        BroadcastManager.comp.QueueBroadcast(new MainMenuBroadcast(MainMenuBroadcast.Content.OpenStunt));
    }


    private void UpdatePage()
    {
        uint group = Game.comp.selectedGroup;
        uint stunt = Game.comp.selectedStunt;

        m_StuntImageRenderer.material = m_StuntImageLUT.GetMaterial(stunt);

        m_StuntText.text = StuntDataManager.GetStuntName((int)stunt).ToUpper();
        // Groups are zero-based here: group 0 reads stuntgroup1Mess.
        m_GroupText.text = TextHandler.GetString("stuntgroup" + (group + 1) + "Mess").ToUpper();
        m_DescriptionText.text = StuntDataManager.GetStuntDescription((int)stunt).ToUpper();

        for (uint challenge = 0; challenge < 4; challenge++)
        {
            StageButton sb = m_StageButtons[challenge];

            // Each challenge is checked separately, so later stages can show as locked while
            // earlier ones are open.
            bool isStuntOpen = StuntDataManager.IsStuntOpen(stunt, challenge);
            
            if (isStuntOpen == true)
            {
                sb.garageIcon.hidden = false;
                sb.button.locked = false;
                sb.carText.hidden = false;

                if (challenge == 3)
                {
                    sb.carText.text = CUSTOM;
                    // Only the pro stage shows a personal best; its car text is the fixed CUSTOM
                    // string instead of a class.
                    sb.bestText.text = PERSONAL_BEST + ": " + PersonalBest((int)stunt, (int)challenge).ToUpper();
                    sb.bestText.hidden = false;
                }
                else
                {
                    // Example: if class 0 is not allowed for this stunt's scene and stage but
                    // class 1 is, the button shows SPORTS and remembers class 1 for its touch
                    // handler.
                    int carClass = CarClass((int)stunt, (int)challenge);
                    sb.carText.text = CarClassName(carClass);
                    sb.carClass = carClass;
                }

                sb.trophies.hidden = false;
                bool bronze;
                bool silver;
                bool gold;
                StuntDataManager.QuickCheckForTrophies(stunt, challenge, out bronze, out silver, out gold);

                // The highest trophy held wins: gold and silver both true gives 3.
                sb.trophies.textureIndex = gold ? 3 :  silver ? 2 :  bronze ? 1 : 0;
            }
            else
            {
                sb.garageIcon.hidden = true;
                sb.button.locked = true;
                // The car text stays visible on a locked stage, showing LOCKED in place of the
                // class name.
                sb.carText.hidden = false;
                sb.carText.text = LOCKED;
                if (challenge == 3)
                {
                    sb.bestText.hidden = true;
                }
                sb.trophies.hidden = true;
            }
        }
    }

    private string CarClassName(int carClass)
    {
        return m_CarClassNames[carClass];
    }

    /// <summary>
    /// Returns the first of classes 0 and 1 that the stunt's scene allows for this challenge.
    /// Otherwise it returns 2 without checking it.
    /// </summary>
    private int CarClass(int stunt, int challenge)
    {
        if (IsValidSetup(stunt, challenge, 0))
        {
            return 0;
        }
        else if (IsValidSetup(stunt, challenge, 1))
        {
            return 1;
        }
        else
        {
            return 2;
        }
    }

    private bool IsValidSetup(int stunt, int challenge, int carClass)
    {
        // The scene is looked up on every call, so one CarClass call can look it up twice.
        string scene = StuntDataManager.GetScene(stunt);
        return StuntCarPartDataManager.IsChassisTypeAllowed(scene, challenge, carClass);
    }

    private string PersonalBest(int stunt, int challenge)
    {
        string pb = PlayerProgress.GetCurrentPersonalBestString((uint)stunt, (uint)challenge);
        return pb;
    }

    public override void OnMoveFromPage(NewMenuPage nextPage)
    {
        
    }

    public override void OnMoveToPage(NewMenuPage previousPage)
    {
        // Cleared before opening so the popup opens only once per request.
        if (m_AutoOpenCarClassPopupBox)
        {
            m_AutoOpenCarClassPopupBox = false;
            m_CarClassPopupBox.Open();
        }
    }

    protected override void Update()
    {
        // Builds a pulsing colour. Each channel turns time into a counter (60, 50 or 40 steps per
        // second; green and blue start 8 and 13 steps ahead), folds it into a 0–15–0 triangle with
        // & 31 and 31 - i, then maps it to 0.5–0.96875. Example for red at Time.time 0.3: t 18, i
        // 18, folded to 13, 13/32 + 0.5 = 0.90625.
        Color c;
        c.a = 1;

        float t = Time.time * 60.0f;
        int i = (int) t;
        i = i & 31;
        if (i > 15)
        {
            i = 31 - i;
        }
        t = i / 32.0f;
        t += 0.5f;
        c.r = t;

        t = (Time.time * 50.0f);
        i = (int) t + 8;
        i = i & 31;
        if (i > 15)
        {
            i = 31 - i;
        }
        t = i / 32.0f;
        t += 0.5f;
        c.g = t;

        t = (Time.time * 40.0f);
        i = (int) t + 13;
        i = i & 31;
        if (i > 15)
        {
            i = 31 - i;
        }
        t = i / 32.0f;
        t += 0.5f;
        c.b = t;
        
        // Recomputed every frame for the selected stunt. Stages with a bronze trophy get a plain
        // white button and enabled trophies; the rest take the pulsing colour with trophies
        // disabled.
        for (uint i1 = 0; i1 < 4; i1++)
        {
            StageButton sb = m_StageButtons[i1];

            bool haveBronze = StuntDataManager.QuickCheckForBronzeTrophy(Game.comp.selectedStunt, i1);

            if(haveBronze == true)
            {
                sb.button.upColour = Color.white;
                sb.trophies.enabled = true;
            }
            else
            {
                sb.button.upColour = c;
                sb.trophies.enabled = false;
            }
        }
    }

    public override void Enable()
    {
        base.Enable();
        // Page contents are rebuilt from Game.comp each time the page is enabled, so a newly
        // selected stunt shows here.
        UpdatePage();
    }

    public override void Disable()
    {
        base.Disable();
    }

    public override bool Listen(IBroadcast broadcast)
    {
        bool consumed = false;

        if (broadcast.name == "PopupBoxBroadcast")
        {
            PopupBoxBroadcast.Content content = (PopupBoxBroadcast.Content)broadcast.content;

            if (content.action == PopupBoxBroadcast.Action.Opened)
            {
                // Disables the page's control tree while a popup is open, and re-enables it when
                // the popup closes.
                m_Root.disabledRecursive = true;
            }
            else if (content.action == PopupBoxBroadcast.Action.Closed)
            {
                m_Root.disabledRecursive = false;
            }
        }
        else if (broadcast.name == "WidgetBarBroadcast")
        {
            WidgetBarBroadcast.Content content = (WidgetBarBroadcast.Content)broadcast.content;

            if (content == WidgetBarBroadcast.Content.Back)
            {
                // The Back widget returns to the previous page.
                PreviousPage();
            }
        }

        // consumed is never set, so this returns false for every broadcast.
        return consumed;
    }
}
