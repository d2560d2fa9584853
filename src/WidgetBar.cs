/*
 * Top-of-screen HUD bar showing level, viewers, dollars, coins, permits, a permit countdown and an
 * XP progress bar, with back, XP, viewers and three get-more buttons. Start registers for
 * broadcasts, parks the widget renderer's camera off-screen, waits one frame, then builds every
 * control under one root and hooks global overlays that disable that whole tree while they are up.
 * Update refreshes the figures from PlayerProgress while the root is visible and pulses get-more
 * labels for low resources. Show and Hide slide the camera between two y values, and button
 * presses leave as WidgetBarBroadcast messages rather than acting directly.
 */
using System;
using System.Collections;
using UnityEngine;
using Dravevia;

//----------------------------------------------------------------
public class WidgetBar : CustomMonoBehaviour, IBroadcastListener
{
    //----------------------------------------------------------------

    public ViewerRewardsPopupBox        m_ViewerRewardsPopupBox;
    /// <summary>
    /// Public and set from outside this class; Start opens this popup from the XP touch area and
    /// the viewer rewards popup from the viewers button, both in non-reward mode, and closes each
    /// from its own onBack.
    /// </summary>
    public XpPopupBox                   m_XpPopupBox;

    /// <summary>
    /// The widget renderer draws the pictures and buttons and also supplies the camera that Show
    /// and Hide move; the gothic renderer draws the five large figures, and the stencil renderer
    /// draws the countdown and the small text buttons.
    /// </summary>
    public NuiControlRenderer           m_WidgetRenderer;
    public NuiControlRenderer           m_GothicFontRenderer;
    public NuiControlRenderer           m_StencilFontRenderer;

    /// <summary>
    /// Stays null until Start has waited its frame; Update does nothing until then, and the popup
    /// branch of Listen returns early.
    /// </summary>
    private NuiRoot m_Root;

    private NuiPicture m_WidgetsBar;
    private NuiPicture m_XpBar;

    private NuiButton m_BackButton;

    private NuiTouchArea m_XpTouchArea;

    private NuiText m_Level;
    private NuiText m_Viewers;
    private NuiText m_Dollars;
    private NuiText m_Coins;
    private NuiText m_Permits;

    private NuiText m_Time;

    private NuiTextButton m_ViewersButton;

    /// <summary>
    /// Index 0 is permits, 1 coins and 2 dollars; Update recolours each one by that index.
    /// </summary>
    private NuiTextButton[] m_More = new NuiTextButton[3];
    /// <summary>
    /// The same object as m_More[0], kept so Update can swap its text to the maxed-out string.
    /// </summary>
    private NuiTextButton PermitsControl;

    /// <summary>
    /// Both stay empty until Start loads them after its frame wait.
    /// </summary>
    private String unlimitedstring = string.Empty;
    private String maxedoutstring = string.Empty;

    private string m_LevelText;

    //----------------------------------------------------------------

    public Camera m_ReferenceCamera;
    /// <summary>
    /// Taken from the widget renderer in Start; only its y position changes, and that position is
    /// what slides the bar in and out. The reference camera serves only to size TouchBox.orthoSize.
    /// </summary>
    protected Camera m_RenderingCamera;

    /// <summary>
    /// ShowCoroutine only raises y toward m_OnScreenY and HideCoroutine only lowers it toward
    /// m_OffScreenY, so an animated slide ends only when the off-screen value is the lower one.
    /// </summary>
    public float m_OffScreenY;
    public float m_OnScreenY;

    //----------------------------------------------------------------

    private bool m_HideBackButton = true;

    /// <summary>
    /// Multiplied by Time.deltaTime, so these are units per second; at 250 a 500-unit gap takes two
    /// seconds.
    /// </summary>
    public float m_ShowSpeed = 250.0f;
    public float m_HideSpeed = 250.0f;

    /// <summary>
    /// Dispatches on broadcast.name and casts content to that broadcast's own type; scoreboard,
    /// settings and stunt content is unboxed to int before the enum cast. Every path returns false.
    /// </summary>
    bool IBroadcastListener.Listen(IBroadcast broadcast)
    {
        if (broadcast.name == "ScoreboardBroadcast")
        {
            ScoreboardBroadcast.Content content = (ScoreboardBroadcast.Content)(int)broadcast.content;
            // At the end of a scoreboard sequence the back button is hidden and the bar slides in
            // after one second.
            if (content == ScoreboardBroadcast.Content.FinishedSequence)
            {
                backButtonHidden = true;
                Show(1.0f);
            }
        }
        else if (broadcast.name == "PopupBoxBroadcast")
        {
            PopupBoxBroadcast.Content content = (PopupBoxBroadcast.Content)(broadcast.content);
            // Popup broadcasts can arrive during Start's frame wait, before the root exists.
            if (m_Root == null)
            {
                // The root does not exist yet, so there is nothing to enable or disable.
                Dev.LogError("If you see this - tell Sam please - " + content.popupBox.name);
                return false;
            }

            // While a popup is open the whole control tree ignores input.
            if (content.action == PopupBoxBroadcast.Action.Opened)
            {
                m_Root.disabledRecursive = true;
            }
            else if (content.action == PopupBoxBroadcast.Action.Closed)
            {
                m_Root.disabledRecursive = false;
            }
        }
        else if (broadcast.name == "ChangeMenuPageBroadcast")
        {
            ChangeMenuPageBroadcast.Content content = (ChangeMenuPageBroadcast.Content)(broadcast.content);
            // The target page decides the back button through backButtonHidden; with no target,
            // the button is hidden directly and m_HideBackButton is left unchanged.
            if (content.m_To != null)
            {
                backButtonHidden = ( content.m_To.m_RequiresBackButton == false );
            }
            else
            {
                m_BackButton.hidden = true;
            }
        }
        else if (broadcast.name == "SettingsMenuBroadcast")
        {
            SettingsMenuBroadcast.Content content = (SettingsMenuBroadcast.Content)(int)broadcast.content;
            // Closing settings also re-enables the tree and hides the back button.
            if (content == SettingsMenuBroadcast.Content.Opened)
            {
                m_Root.disabledRecursive = true;
            }
            else if (content == SettingsMenuBroadcast.Content.Closed)
            {
                m_Root.disabledRecursive = false;
                this.backButtonHidden = true;
            }
        }
        else if (broadcast.name == "StuntBroadcast")
        {
            StuntBroadcast.Content content = (StuntBroadcast.Content)(int)broadcast.content;
            // A negative delay makes Show and Hide snap the camera at once instead of sliding.
            if (content == StuntBroadcast.Content.ExitToGarage ||
                content == StuntBroadcast.Content.ExitToMainMenu ||
                content == StuntBroadcast.Content.ExitToNextChallenge)
            {
                //ugly fix for double-transition between states
                Show(-1.0f);
            }
            else if (content == StuntBroadcast.Content.Play ||
                content == StuntBroadcast.Content.Intro)
            {
                Hide(-1.0f);
            }
            else if (content == StuntBroadcast.Content.Failed)
            {
                backButtonHidden = true;
                Show(1.0f);
            }
        }

        return false;
    }

    /// <summary>
    /// Set in Start and cleared in OnDestroy, so comp is null before Start and after destruction.
    /// </summary>
    static private WidgetBar m_Component = null; public static WidgetBar comp { get { return m_Component; } }
    /// <summary>
    /// Keeps the stored flag and the button in step; m_BackButton is null until Start builds it, so
    /// the setter needs Start to have passed its frame wait.
    /// </summary>
    public bool backButtonHidden
    {
        get
        {
            return m_HideBackButton;
        }
        set
        {
            m_HideBackButton = value;
            m_BackButton.hidden = m_HideBackButton;
        }
    }

    /// <summary>
    /// Runs as a coroutine: the listener and camera are set up first, and the controls are built
    /// only after one frame.
    /// </summary>
    private IEnumerator Start()
    {
        m_Component = this;

        // Attached here and detached in OnDestroy; Listen has branches for five of these seven
        // names.
        m_BroadcastListenerHelper = new BroadcastListenerHelper(BroadcastManager.comp, this, new string[]
        {
            "ScoreboardBroadcast",
            "SettingsMenuBroadcast",
            "PopupBoxBroadcast",
            "ChangeMenuPageBroadcast",
            "StuntBroadcast",
            "StoreBroadcast",
            "PauseStateChangedBroadcast"
        });

        m_BroadcastListenerHelper.Attach();
        
        //----

        m_RenderingCamera = m_WidgetRenderer.renderingCamera.camera;

        // Parks the bar off-screen before any control exists, so it never appears until Show runs
        // at the end of Start.
        Vector3 position = m_RenderingCamera.transform.position;
        position.y = m_OffScreenY;
        m_RenderingCamera.transform.position = position;

        // Full ortho height is twice orthographicSize, and width is height times aspect; a size of
        // 320 at aspect 1.5 gives 960 by 640.
        float orthoHeight = m_ReferenceCamera.orthographicSize * 2.0f;
        float orthoWidth = orthoHeight * m_ReferenceCamera.aspect;
        Vector2 orthoSize = new Vector2(orthoWidth, orthoHeight);
        TouchBox.orthoSize = orthoSize;

        //-------------------

        yield return null;  //NEED to wait a frame so NUI shites

        // Every control hangs under this root, so its recursive disabled and hidden flags reach
        // the whole bar.
        m_Root = NuiRoot.Create("root", new Vector3(0.0f, 96.0f), transform);
        

        NuiControlRenderer renderer = m_WidgetRenderer;

        // Top-anchored; the positions of all later controls are relative to this picture.
        m_WidgetsBar = NuiPicture.Create("widget bar", renderer, new Vector3(0.0f, 0.0f), "WidgetBar_Normal.png", UIDEPTH.K5);
        m_WidgetsBar.verticalAnchor  = Nui.VerticalAnchor.Top;
        m_WidgetsBar.parent = m_Root;

        m_BackButton = NuiButton.Create("back",
                                        renderer, new Vector3(-456.0f, -57.0f), "Button_Back_Normal.png", "Button_Back_Pressed.png", UIDEPTH.K
                                        );
        // Enlarges the button's hit area beyond its image, and the pressed state reuses the same
        // offsets so the hit area doesn't shrink mid-touch.
        m_BackButton.upTouchOffset = new Nui.TouchOffset(10.0f, 10.0f, 0.0f, 10.0f);
        m_BackButton.downTouchOffset = m_BackButton.upTouchOffset;
        m_BackButton.hidden = m_HideBackButton;
        m_BackButton.parent = m_WidgetsBar;

        //User clicked 'Back' button
        m_BackButton.onTouchEnded += delegate(NuiButton button, CustomTouch touch)
        {
            UIAudio.comp.Play(UIAudio.Clip.DefaultBack);
            // The button does not navigate by itself; whichever listener handles the Back
            // broadcast does.
            BroadcastManager.comp.QueueBroadcast(new WidgetBarBroadcast(WidgetBarBroadcast.Content.Back));
        };

        // Rewrites the stored flag whenever the button's hidden state changes, so backButtonHidden
        // stays the deciding value.
        m_BackButton.onHiddenChanged += delegate(NuiBaseControl control)
        {
            m_BackButton.hidden = m_HideBackButton;
        };
        
        // A 200 by 80 area over the XP region of the bar, so touching the XP bar opens the XP
        // popup.
        m_XpTouchArea = NuiTouchArea.Create("xp touch", renderer, new Vector2(405.0f, -42.0f), new Vector2(200.0f, 80.0f));                                      
        m_XpTouchArea.parent = m_WidgetsBar;
        m_XpTouchArea.onTouchEnded += delegate(NuiTouchArea button, CustomTouch touch)
        {
            UIAudio.comp.Play(UIAudio.Clip.DefaultSelect);
            m_XpPopupBox.SetShowingAsReward(false);
            m_XpPopupBox.Open();
        };

        // Left-anchored so that the x scale set in Update grows the bar from its left edge.
        m_XpBar = NuiPicture.Create("xp", renderer, new Vector3(312.0f, -63.0f), "XpBar_Normal.png", UIDEPTH.K);
        m_XpBar.horizontalAnchor = Nui.HorizontalAnchor.Left;
        m_XpBar.parent = m_WidgetsBar;
        
        
       
        renderer = m_GothicFontRenderer;

        // Scale and spacing are shared by the five gothic figures; each is right-anchored so
        // numbers grow leftward as they get longer.
        float scale = 0.45f;
        float spacing = -6.0f;

       
        m_Level = NuiText.Create("level", renderer, new Vector2(500.0f, -10.0f), string.Empty, scale, Color.white, UIDEPTH.K);
        m_Level.horizontalAnchor = Nui.HorizontalAnchor.Right;
        m_Level.spacing = spacing;
        m_Level.parent = m_WidgetsBar;

        m_Viewers = NuiText.Create("viewers", renderer, new Vector2(290.0f, -10.0f), string.Empty, scale, Color.white, UIDEPTH.K);
        m_Viewers.horizontalAnchor = Nui.HorizontalAnchor.Right;
        m_Viewers.spacing = spacing;
        m_Viewers.parent = m_WidgetsBar;

        m_Dollars = NuiText.Create("dollars", renderer, new Vector2(113.0f, -10.0f), string.Empty, scale, Color.white, UIDEPTH.K);
        m_Dollars.horizontalAnchor = Nui.HorizontalAnchor.Right;
        m_Dollars.spacing = spacing;
        m_Dollars.parent = m_WidgetsBar;

        m_Coins = NuiText.Create("coins", renderer, new Vector2(-64.0f, -10.0f), string.Empty, scale, Color.white, UIDEPTH.K);
        m_Coins.horizontalAnchor = Nui.HorizontalAnchor.Right;
        m_Coins.spacing = spacing;
        m_Coins.parent = m_WidgetsBar;

        // Starts at y -2, and Update moves it between -10 and -2 depending on whether the
        // countdown shows.
        m_Permits = NuiText.Create("permits", renderer, new Vector2(-238.0f, -2.0f), string.Empty, scale, Color.white, UIDEPTH.K);
        m_Permits.horizontalAnchor = Nui.HorizontalAnchor.Right;
        m_Permits.spacing = spacing;
        m_Permits.parent = m_WidgetsBar;

        //-----

        renderer = m_StencilFontRenderer;

        scale = 0.33f;
        float grey = 0.75f;
        Color colour = new Color(grey, grey, grey);

        // A child of m_Permits so it moves with it when Update shifts the permits text.
        m_Time = NuiText.Create("time", renderer, new Vector3(0.0f, -33.0f), string.Empty, scale, colour, UIDEPTH.K);
        m_Time.horizontalAnchor = Nui.HorizontalAnchor.Right;
        m_Time.parent = m_Permits;
        m_Time.spacing = -2.0f;

        Vector2 pos = new Vector2(-317.0f, -65.0f);
        Color upColour = UIColours.WIDGETBAR_GETMORE;
        Color downColour = Color.black;
        Color lockedColour = Color.gray;

        // Loaded here rather than in a field initializer because TextHandler is read only after
        // the frame wait.
        unlimitedstring = TextHandler.GetString("infiniteMess");
        maxedoutstring = TextHandler.GetString("maxedoutMess");

        // Places three buttons 177 apart starting at x -317, that is at -317, -140 and 37.
        for (int i = 0; i < 3; i++)
        {
            NuiTextButton control = NuiTextButton.Create("more" + i, renderer, pos, TextHandler.GetString("getmoreMess"), scale, new Color[3] { upColour, downColour, lockedColour }, UIDEPTH.K );
            control.upTouchOffset = new Nui.TouchOffset(60.0f, 0.0f, 0.0f, 0.0f);
            control.downTouchOffset = control.upTouchOffset;
            control.parent = m_WidgetsBar;

            // Every button plays the select sound; the index-specific handler added next runs
            // after it on the same touch.
            control.onTouchEnded += delegate(NuiTextButton button, CustomTouch touch)
            {
                UIAudio.comp.Play(UIAudio.Clip.DefaultSelect);
            };

            if (i == 0)
            {
                PermitsControl = control;
                control.onTouchEnded += delegate(NuiTextButton button, CustomTouch touch)
                {
                    // Uses the same 1,000,000 limit at which Update shows permits as unlimited, so
                    // a maxed-out button sends nothing.
                    if (PlayerProgress.GetRacePermits() < 1000000)
                        BroadcastManager.comp.QueueBroadcast(new WidgetBarBroadcast(WidgetBarBroadcast.Content.GetMorePermits));
                };
            }
            else if (i == 1)
            {
                control.onTouchEnded += delegate(NuiTextButton button, CustomTouch touch)
                {
                    BroadcastManager.comp.QueueBroadcast(new WidgetBarBroadcast(WidgetBarBroadcast.Content.GetMoreCoins));
                };
            }
            else if (i == 2)
            {
                control.onTouchEnded += delegate(NuiTextButton button, CustomTouch touch)
                {
                    BroadcastManager.comp.QueueBroadcast(new WidgetBarBroadcast(WidgetBarBroadcast.Content.GetMoreDollars));
                };
            }

            m_More[i] = control;

            pos.x += 177.0f;
        }



			
        {
            // Reuses the stencil renderer, scale and down and locked colours from the loop, with
            // its own viewers colour for the up state.
            upColour = UIColours.WIDGETBAR_VIEWERS;
            pos = new Vector2(212.0f, -65.0f);
            string strviewers = TextHandler.GetString("viewersMess");
            strviewers = strviewers.ToUpper();
            m_ViewersButton = NuiTextButton.Create("viewers button", renderer, pos, strviewers, scale, new Color[3] { upColour, downColour, lockedColour }, UIDEPTH.K);
            m_ViewersButton.upTouchOffset = new Nui.TouchOffset(60.0f, 0.0f, 0.0f, 0.0f);
            m_ViewersButton.downTouchOffset = m_ViewersButton.upTouchOffset;
            m_ViewersButton.parent = m_WidgetsBar;

            m_ViewersButton.onTouchEnded += delegate(NuiTextButton button, CustomTouch touch)
            {
                UIAudio.comp.Play(UIAudio.Clip.DefaultSelect);
                m_ViewerRewardsPopupBox.SetShowingAsReward(false);
                m_ViewerRewardsPopupBox.Open();

            };
        }

        m_LevelText = TextHandler.GetString("levelMess");

        m_XpPopupBox.onBack += delegate
        {
            m_XpPopupBox.Close();
        };

        m_ViewerRewardsPopupBox.onBack += delegate
        {
            m_ViewerRewardsPopupBox.Close();
        };

        //-------------

        Game.onLoadingScreenShown += delegate
        {
            // The loading screen, in-app purchases, modal ads and the wheel each disable the tree
            // while shown and re-enable it when done.
            m_Root.disabledRecursive = true;
        };

        Game.onLoadingScreenHidden += delegate
        {
            m_Root.disabledRecursive = false;
        };

        StigStoreMenuPage.onIAPOperationStarted += delegate
        {
            m_Root.disabledRecursive = true;
        };

        StigStoreMenuPage.onIAPOperationEnded += delegate
        {
            // Stays disabled if a popup box is still active when the purchase ends.
            m_Root.disabledRecursive = PopupBox.isActivePopupBox;
        };

        ModalAd.onShow += delegate
        {
            m_Root.disabledRecursive = true;
        };

        ModalAd.onHide += delegate
        {
            m_Root.disabledRecursive = false;
        };

        STW.onEvent += delegate(STW.Event e)
        {
            if (e == STW.Event.WheelStarted)
            {
                m_Root.disabledRecursive = true;
            }
            else if (e == STW.Event.WheelPrizeAwarded)
            {
                m_Root.disabledRecursive = false;
            }
        };

        //-------------
        
        Show(-1.0f);
    }

    protected virtual void Update()
    {
        // Skipped before the root exists and while the bar is hidden.
        if (m_Root != null && !m_Root.hidden)
        {

            int viewers = PlayerProgress.GetTotalViewerFigures();
            int xp = PlayerProgress.GetXPPoints();

            //--------------
            m_Viewers.text = viewers.ToString();

            // 1,000,000 or more permits counts as unlimited: both the figure and the permits
            // button show fixed strings.
            if (PlayerProgress.GetRacePermits() >= 1000000)
            {
                m_Permits.text = unlimitedstring;
                PermitsControl.text = maxedoutstring;
            }
            else
            {
                m_Permits.text = PlayerProgress.GetRacePermits().ToString();
            }
            
            int secondsToWait = Game.comp.permitTimer.secondsToWait;
            int minutesToWait = Game.comp.permitTimer.minutesToWait;
            // Hidden when the timer reads 0:00.
            m_Time.hidden = ( secondsToWait + minutesToWait ) == 0;
            if (!m_Time.hidden)
            {
                // Pads seconds below ten, so 3 minutes 7 seconds shows as 3:07.
                m_Time.text = minutesToWait + ":" + ((secondsToWait < 10) ? ("0") : (string.Empty)) + secondsToWait;
            }

            Vector2 p = m_Permits.localPosition;
            // Uses y -10 when the countdown is hidden and -2 when it shows.
            p.y = ( m_Time.hidden == true ) ? ( -10.0f ) : ( -2.0f );
            m_Permits.localPosition = p;

            m_Coins.text = PlayerProgress.GetStigCoins().ToString();
            m_Dollars.text = PlayerProgress.GetStigDollars().ToString();

            // The level is shown one-based, so level 0 displays as the level prefix followed by 1.
            m_Level.text = m_LevelText + " " + ( PlayerProgress.GetXPLevel() + 1);

            // Converts the percentage to a 0 to 1 width; 40 percent gives an x scale of 0.4.
            m_XpBar.scale = new Vector2(VFtoXP.GetPercentBetweenXPlevels(xp) * 0.01f, 1.0f);
            
            //----

            Color upColour = UIColours.WIDGETBAR_GETMORE;
            // Resets all three colours every frame, so a button stops pulsing as soon as its
            // resource rises again.
            m_More[0].upColour = upColour;
            m_More[1].upColour = upColour;
            m_More[2].upColour = upColour;

            upColour = Color.black;
            // Builds a triangle wave at 60 ticks per second: the tick is masked to 0 to 31 and
            // folded to 0 to 15 and back, then alpha is tick/32 + 0.5, between 0.5 and about 0.97.
            // At 0.3 seconds: 18, folded to 13, alpha 0.90625.
            float linear = Time.time * 60.0f;
            int iTime = (int) linear;
            int mTime = (int) linear;
            iTime = iTime & 31;
            if(iTime > 15)
            {
                iTime = 31 - iTime;
            }

            linear = ((float)iTime) / 32.0f;
            linear = linear + 0.5f;

            upColour.a = linear;

            // Masks to a 256-tick cycle of about 4.3 seconds, which the free-text swap below
            // splits into two halves.
            mTime = mTime & 255;
            if(mTime > 255)
            {
                mTime = 0;
            }

            // Fewer than 3 permits pulses the permits button; only when the Flurry flag is set
            // does its text also alternate between the free and get-more messages.
            if (PlayerProgress.GetRacePermits() < 3)
            {
                m_More[0].upColour = upColour;
                if( Flurry.m_showFlurryRewardFlag == true )
                { 
                    if( mTime < 127)
                        { m_More[0].text = TextHandler.GetString("freeMess").ToUpper(); }
                    else
                    {
                        m_More[0].text = TextHandler.GetString("getMoreMess").ToUpper();
                    }
                }
            }
            else if (PlayerProgress.GetRacePermits() < 1000000)
            {
            	m_More[0].text = TextHandler.GetString("getMoreMess").ToUpper();
            }

            // Coins below 100 and dollars below 2 pulse their buttons too.
            if (PlayerProgress.GetStigCoins() < 100)
            {
                m_More[1].upColour = upColour;
            }

            if (PlayerProgress.GetStigDollars() < 2)
            {
                m_More[2].upColour = upColour;
            }
        }
    }

    protected virtual void OnDestroy()
    {
        // Removes the broadcast subscriptions made in Start and clears the singleton.
        m_BroadcastListenerHelper.Detach();

        m_Component = null;
    }

    /// <summary>
    /// Stopping every coroutine first cancels any slide in progress, so Show and Hide never move
    /// the camera at the same time.
    /// </summary>
    private void Show(float delay) { StopAllCoroutines(); StartCoroutine(ShowCoroutine(delay)); }
    private void Hide(float delay) { StopAllCoroutines(); StartCoroutine(HideCoroutine(delay)); }

    private IEnumerator ShowCoroutine(float delay)
    {
        // Unhides the tree before moving, so the bar is visible while it slides in.
        m_Root.hiddenRecursive = false;

        if (delay < 0.0f)
        {
            Vector3 p = m_RenderingCamera.transform.position;
            p.y = m_OnScreenY;
            m_RenderingCamera.transform.position = p;
        }
        else
        {
            yield return new WaitForSeconds(delay);

            while (true)
            {
                Vector3 p = m_RenderingCamera.transform.position;

                if (p.y < m_OnScreenY)
                {
                    p.y += Time.deltaTime * m_ShowSpeed;
                    // Clamps to the exact target, so the equality check ends the loop instead of
                    // overshooting.
                    if (p.y > m_OnScreenY)
                    {
                        p.y = m_OnScreenY;
                    }
                }

                m_RenderingCamera.transform.position = p;
                if ( p.y == m_OnScreenY )
                {
                    break;
                }

                yield return null;
            }
        }
    }

    /// <summary>
    /// The tree is hidden only after the camera reaches the off-screen position, so a Hide
    /// cancelled mid-slide by Show leaves it visible.
    /// </summary>
    private IEnumerator HideCoroutine(float delay)
    {
        if (delay < 0.0f)
        {
            Vector3 p = m_RenderingCamera.transform.position;
            p.y = m_OffScreenY;
            m_RenderingCamera.transform.position = p;
        }
        else
        {
            yield return new WaitForSeconds(delay);

            while (true)
            {
                Vector3 p = m_RenderingCamera.transform.position;

                if (p.y > m_OffScreenY)
                {
                    p.y -= Time.deltaTime * m_HideSpeed;
                    if (p.y < m_OffScreenY)
                    {
                        p.y = m_OffScreenY;
                    }
                }

                m_RenderingCamera.transform.position = p;
                if (p.y == m_OffScreenY)
                {
                    break;
                }

                yield return null;
            }
        }

        m_Root.hiddenRecursive = true;
    }
}
