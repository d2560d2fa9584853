/*
 * Builds and runs a scrolling store page for StigStore items, paid either with real money through
 * StoreKit or with in-game coins and dollars. CreatePage runs once from Start and makes one header
 * separator for each store group that has items, followed by one panel per item. RefreshPage then
 * stacks them top to bottom and sets each panel's button, tick, count, spinner and badges from the
 * item's flags and the player's progress. Enable requests product data, and the StoreKit callbacks
 * fill in panel products, grant items and refresh the page. Each real-money operation attaches its
 * handlers to static StoreKit events before it starts, and its result handlers detach them again
 * and reset m_IAPState.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Dravevia;
using UnityEngine;

public class StigStoreMenuPage : NewMenuPage
{
    /// <summary>
    /// Both static events start with an empty lambda, so they can be invoked without a null check.
    /// Started is raised by BeginIAP, BeginRestore and RequestProducts; ended is raised by the
    /// handlers that finish those operations.
    /// </summary>
    public static event Action onIAPOperationStarted = () => { };

    public static event Action onIAPOperationEnded = () => { };

    /// <summary>
    /// Tells RefreshPage why it is running. Only PageEnabled and the purchase and restore result
    /// states change anything beyond the shared layout pass; the other values only trigger a
    /// re-layout.
    /// </summary>
    private enum RefreshState
    {
        Default,
        PageEnabled,
        IAPRequestSucceeded,
        IAPRequestFailed,
        IAPPurchaseSucceeded,
        IAPPurchaseFailed,
        IAPPurchaseCancelled,
        IAPRestoreOk,
        IAPRestoreFailed,
        IAPRestoreFinished,
        VCIncreased,
        VCDecreased,
        ScrollingStarted,
        ScrollingEnded,
    }

    /// <summary>
    /// The StoreKit operation in flight. RefreshPage reads it only to show spinners on real-money
    /// buttons while it is Request.
    /// </summary>
    private enum IAPState
    {
        None,
        Request,
        Purchase,
        Restore,
    }

    /// <summary>
    /// Common data for one row of the list. RefreshPage moves container to the next free y and then
    /// steps y down by height.
    /// </summary>
    private class Element
    {
        public float height;

        public NuiContainer container;
        public NuiPicture background;
        public NuiText title;
    }

    private class Separator : Element
    {
        public Separator()
        {
            height = 90f;
        }
    }

    /// <summary>
    /// A row for one store item. product stays null until product data for item.ProductId arrives,
    /// and PageEnabled clears it again; while it is null a real-money button is locked and shows no
    /// price. buttonText[0] is the upper label and buttonText[1] the price or cost line. bars[0] is
    /// the right-hand value badge and bars[1] the left-hand popularity badge.
    /// </summary>
    private class Panel : Element
    {
        public StigStore.Item item;

        public NuiFlowingText description;
        public NuiButton button;
        public NuiMultiPicture buttonIcon;
        public NuiPicture playIcon;
        public NuiPicture amazonIcon;
        public NuiText[] buttonText;
        public NuiMultiPicture stigIcon;
        public NuiPicture tickIcon;
        public NuiPicture countIcon;
        public NuiText countText;
        public NuiPicture spinnerIcon;
        public NuiPicture[] bars;
        public NuiText[] barText;

        public StoreKitProduct product;

        public Panel()
        {
            height = 190f;
        }
    }

    /// <summary>
    /// The camera that moves when the list scrolls. Update compares its y with each panel's y.
    /// </summary>
    public NuiCamera m_ScrollingCamera;

    public NuiControlRenderer m_SolidRenderer;
    public NuiControlRenderer m_BlendRenderer;
    public NuiControlRenderer m_GothicFontRenderer;
    public NuiControlRenderer m_StencilFontRenderer;

    /// <summary>
    /// Renderers used for everything inside the scrolling elements container. The non-scrolling set
    /// above is used only for the fixed title bar.
    /// </summary>
    public NuiControlRenderer m_ScrollingSolidRenderer;
    public NuiControlRenderer m_ScrollingBlendRenderer;
    public NuiControlRenderer m_ScrollingGothicFontRenderer;
    public NuiControlRenderer m_ScrollingStencilFontRenderer;

    private NuiContainer m_RootContainer;
    private NuiContainer m_ElementsContainer;
    private NuiButton m_RestoreButton;
    private NuiText m_RestoreButtonLabel;

    /// <summary>
    /// All rows in creation order, which is also the top-to-bottom order RefreshPage uses for
    /// layout. m_PanelElements holds just the Panel rows, in the same order.
    /// </summary>
    private List<Element> m_Elements;
    private List<Separator> m_SeparatorElements;
    private List<Panel> m_PanelElements;

    private IAPState m_IAPState;

    private Scroller m_Scroller;
    /// <summary>
    /// True between the first onScrolling callback of a drag and onTouchEnded. RefreshPage
    /// therefore runs once at each edge of a drag instead of every frame.
    /// </summary>
    private bool m_IsScrolling;

    /// <summary>
    /// Overlay state saved in Enable and put back in Disable.
    /// </summary>
    private ScreenOverlay.State m_ScreenOverlayState;

    /// <summary>
    /// Upper-cased localised badge labels. They are loaded in Start and used by RefreshPage.
    /// </summary>
    private string EXCELLENT_VALUE;
    private string BEST_VALUE;
    private string CRAZY_NOT_TO;
    private string MOST_POPULAR;

    public StigStoreConfirmPurchasePopup m_StigStoreConfirmPurchasePopup;
    public FlurryDisclaimerPopup m_FlurryDisclaimerPopup;

    /// <summary>
    /// Wires the scroller and popup callbacks, loads the badge labels, builds the page and only
    /// then calls base.Start.
    /// </summary>
    protected override void Start()
    {
        m_Scroller = GetComponent<Scroller>();
        m_Scroller.onTouchStarted += () => { };
        // Only a touch that actually scrolled ends the scrolling state. A tap without scrolling
        // leaves m_IsScrolling false and triggers no refresh.
        m_Scroller.onTouchEnded += delegate
        {
            if (m_IsScrolling)
            {
                m_IsScrolling = false;
                RefreshPage(RefreshState.ScrollingEnded);
            }
        };
        m_Scroller.onScrolling += delegate
        {
            if (m_IsScrolling == false)
            {
                m_IsScrolling = true;
                RefreshPage(RefreshState.ScrollingStarted);
            }
        };

        m_FlurryDisclaimerPopup.onBack += delegate
        {
            m_FlurryDisclaimerPopup.Close();
        };

        m_BroadcastListenerHelper = new BroadcastListenerHelper(
            BroadcastManager.comp,
            this,
            new[] { "PopupBoxBroadcast", "WidgetBarBroadcast" }
        );

        EXCELLENT_VALUE = TextHandler.GetString("excellentvalueMess").ToUpper();
        BEST_VALUE = TextHandler.GetString("bestvalueMess").ToUpper();
        CRAZY_NOT_TO = TextHandler.GetString("crazynottoMess").ToUpper();
        MOST_POPULAR = TextHandler.GetString("mostpopularMess").ToUpper();

        CreatePage();

        // A confirmed purchase is paid in BuyVCItem, which checks the balance again at that
        // moment, before the popup closes.
        m_StigStoreConfirmPurchasePopup.onBuy += delegate(StigStore.Item item)
        {
            BuyVCItem(item);

            m_StigStoreConfirmPurchasePopup.Close();
        };
        m_StigStoreConfirmPurchasePopup.onCancel += delegate(StigStore.Item item)
        {
            m_StigStoreConfirmPurchasePopup.Close();
        };

        base.Start();
    }

    /// <summary>
    /// While a drag is active, turns each buy button off when its panel is outside a band around
    /// the camera. The offset is camera y minus panel y, and a button is disabled below -330 or
    /// above 170. For example, with the camera at 0, a panel at y=-400 gives 400 and is disabled,
    /// while a panel at 200 gives -200 and stays enabled. Once scrolling stops this loop no longer
    /// runs, so buttons keep the state set on the last scrolling frame.
    /// </summary>
    protected override void Update()
    {
        if (m_IsScrolling)
        {
            var scrollWorldY = m_ScrollingCamera.transform.position.y;

            foreach (var element in m_Elements)
            {
                var element2 = element as Panel;
                if (element2 != null)
                {
                    var elementY = element2.container.position.y;
                    var elementVisibleY = scrollWorldY - elementY;

                    if (elementVisibleY < -330f || elementVisibleY > 170f - 0f)
                    {
                        element2.button.disabled = true;
                    }
                    else
                    {
                        element2.button.disabled = false;
                    }
                }
            }
        }

        base.Update();
    }

    #region Create page

    /// <summary>
    /// Creates the fixed title bar and the scrolling container of rows. Row positions stay unset
    /// here; RefreshPage places them on every refresh.
    /// </summary>
    private void CreatePage()
    {
        m_RootContainer = NuiContainer.Create("root container", Vector2.zero);
        m_RootContainer.parent = m_Root;

        // The rows sit in a container raised 200 units, while the title bar is a direct child of
        // the root container and so does not scroll.
        m_ElementsContainer = NuiContainer.Create("elements container", new Vector2(0, 200));
        m_ElementsContainer.parent = m_RootContainer;

        var bar = NuiPicture.Create("bar", m_BlendRenderer, new Vector2(0, 259), "MenuTitleBar_Normal.png", UIDEPTH.W);
        bar.parent = m_RootContainer;
        bar.scale = new Vector2(82, 1);

        var title = NuiText.Create("title", m_StencilFontRenderer, new Vector2(0, 30), TextHandler.GetString("stigstoreMess").ToUpper(), 0.65f, Color.white, UIDEPTH.T);
        title.spacing = 0f;
        title.parent = bar;

        // The restore button lives inside the scrolling container so it sits below the last row.
        // RefreshPage sets its y and visibility.
        m_RestoreButton = NuiButton.Create("restore button", m_ScrollingBlendRenderer, new Vector2(0, -300), "GreenButton_Normal.png", "GreenButton_Pressed.png", "ButtonGray_880x192_Normal.png", UIDEPTH.W);
        m_RestoreButton.downTouchOffset = m_RestoreButton.upTouchOffset = new Nui.TouchOffset(15f);
        m_RestoreButton.parent = m_ElementsContainer;
        m_RestoreButton.onTouchEnded += delegate(NuiButton a, CustomTouch b)
        {
            UIAudio.comp.Play(UIAudio.Clip.DefaultSelect);

            BeginRestore();
        };

        m_RestoreButtonLabel = NuiText.Create("top text", m_ScrollingGothicFontRenderer,
            new Vector2(0, 24),
            TextHandler.GetString("restorepurchasesMess").ToUpper(),
            0.475f,
            Color.white,
            UIDEPTH.T
        );
        m_RestoreButtonLabel.spacing = 0f;
        m_RestoreButtonLabel.parent = m_RestoreButton;

        m_Elements = new List<Element>();
        // Walks the groups in their stored order. A group gets a separator only if at least one
        // item shares its Category, so empty groups add nothing to the list.
        var groups = StigStore.instance.groups.ToArray();

        foreach (var g in groups)
        {
            var items = StigStore.instance.items.Where(item => item.Category == g.Category).ToArray();

            if (items.Length > 0)
            {
                var sep = CreateSeparator(m_ElementsContainer, TextHandler.GetString(g.Title).ToUpper());
                m_Elements.Add(sep);

                foreach (var item in items)
                {
                    var panel = CreatePanel(m_ElementsContainer, item);
                    m_Elements.Add(panel);
                }
            }
        }

        // Keeps only the Panel rows, in list order. RefreshPage, the spinner coroutine and the
        // product callbacks use this list.
        m_PanelElements = m_Elements.Where(e => e is Panel).Select(e => e as Panel).ToList();
    }

    /// <summary>
    /// Builds a header row. The background is bottom-anchored inside a container at the origin, and
    /// the title is a child of the background.
    /// </summary>
    private Separator CreateSeparator(NuiContainer parent, string title)
    {
        var separator = new Separator();

        separator.container = NuiContainer.Create("sep", Vector2.zero);
        separator.container.parent = parent;

        separator.background = NuiPicture.Create("bg", m_ScrollingSolidRenderer, new Vector2(0, 0), "MenuHeaderBar_Normal.png", UIDEPTH.W);
        separator.background.verticalAnchor = Nui.VerticalAnchor.Bottom;
        separator.background.parent = separator.container;

        separator.title = NuiText.Create("title", m_ScrollingGothicFontRenderer, new Vector2(0, 0), title, 0.65f, Color.white, UIDEPTH.T);
        separator.title.spacing = 0f;
        separator.title.parent = separator.background;

        return separator;
    }

    /// <summary>
    /// Builds every visual a panel might need. RefreshPage later decides which of them are visible
    /// for the item's current state.
    /// </summary>
    private Panel CreatePanel(NuiContainer parent, StigStore.Item item)
    {
        var panel = new Panel();

        panel.item = item;

        panel.container = NuiContainer.Create(item.Id.ToString(), Vector2.zero);
        panel.container.parent = parent;

        panel.background = NuiPicture.Create("bg", m_ScrollingSolidRenderer, new Vector2(0, 0), "MenuBox_Normal.png", UIDEPTH.W);
        panel.background.verticalAnchor = Nui.VerticalAnchor.Bottom;
        panel.background.parent = panel.container;

        panel.title = NuiText.Create("title", m_ScrollingGothicFontRenderer,
            new Vector2(0, 0),
            TextHandler.GetString(panel.item.Title).ToUpper(),
            0.45f,
            Color.white,
            UIDEPTH.T
        );
        panel.title.spacing = -2;
        panel.title.parent = panel.background;

        panel.description = NuiFlowingText.Create("desc", m_ScrollingGothicFontRenderer,
            new Vector2(0, -50),
            650,
            TextHandler.GetString(panel.item.Description),
            0.45f,
            UIColours.LIGHT_GREY,
            UIDEPTH.T
        );
        panel.description.characterSpacing = -2;
        panel.description.parent = panel.background;

        // Japanese and Chinese descriptions are re-wrapped to the description's own width, and all
        // three eastern languages get a line spacing scale of 1.
        if (Game.isJapanese || Game.isChinese)
        {
            float wrappingWidth = panel.description.width;
            panel.description.text = Game.FixEasternWrappingText(panel.description.text, wrappingWidth);
        }

        if (Game.isJapanese || Game.isKorean || Game.isChinese)
        {
            panel.description.lineSpacingScale = 1.0f;
        }

        var spriteNames = new[]
        {
            "BuyButton_Normal.png",
            "BuyButton_Pressed.png",
            "BuyButton_Locked.png"
        };
        // The buy button, tick and spinner sit at almost the same spot on the right of the panel;
        // RefreshPage chooses which of them appear.
        panel.button = NuiButton.Create("button", m_ScrollingSolidRenderer, new Vector2(416, -84), spriteNames, UIDEPTH.V);
        panel.button.parent = panel.background;
        // The handler captures this panel and its item, so each button buys only its own item.
        panel.button.onTouchEnded += delegate(NuiButton a, CustomTouch b)
        {
            UIAudio.comp.Play(UIAudio.Clip.DefaultSelect);

            BuyButtonPressed(panel, item);
        };

        // Index 0 is shown for items paid with currency 1 and index 1 for any other currency, as
        // RefreshPage selects.
        spriteNames = new[]
        {
            "Icon_GoldNutLarge_Normal.png",
            "Icon_StigDollarLarge_Normal.png",
        };
        panel.buttonIcon = NuiMultiPicture.Create("icon", m_ScrollingBlendRenderer, new Vector2(0, 0), spriteNames, UIDEPTH.V);
        panel.buttonIcon.parent = panel.button;

        panel.playIcon = NuiPicture.Create("store", m_ScrollingBlendRenderer, new Vector2(0, 0), "PlayStoreIcon_Normal.png", UIDEPTH.U);
        panel.playIcon.parent = panel.button;
        panel.amazonIcon = NuiPicture.Create("store", m_ScrollingBlendRenderer, new Vector2(0, 0), "AmazonStoreIcon_Normal.png", UIDEPTH.U);
        panel.amazonIcon.parent = panel.button;

        panel.buttonText = new NuiText[2];

        panel.buttonText[0] = NuiText.Create("top text", m_ScrollingGothicFontRenderer,
            new Vector2(0, 80),
            TextHandler.GetString("costMess"),
            0.5f,
            Color.white,
            UIDEPTH.T
        );
        panel.buttonText[0].spacing = 0f;
        panel.buttonText[0].parent = panel.button;

        panel.buttonText[1] = NuiText.Create("bottom text", m_ScrollingGothicFontRenderer,
            new Vector2(0, -32),
            "fixme",
            0.5f,
            Color.white,
            UIDEPTH.T
        );
        panel.buttonText[1].spacing = 0f;
        panel.buttonText[1].parent = panel.button;

        panel.tickIcon = NuiPicture.Create("tick", m_ScrollingBlendRenderer, new Vector2(413, -85), "PurchasedTick_Normal.png", UIDEPTH.V);
        panel.tickIcon.parent = panel.background;

        // RefreshPage sets the texture index to item.Category, so the order of this array follows
        // category numbers 0 to 5. Indices 0 and 1 use the same sprite.
        spriteNames = new[]
        {
            "StigStoreIcon_Normal.png",
            "StigStoreIcon_Normal.png",
            "StigStoreCombo_Normal.png",
            "StigStoreNuts_Normal.png",
            "StigStoreDollar_Normal.png",
            "StigStorePermits_Normal.png",
        };
        panel.stigIcon = NuiMultiPicture.Create("stig", m_ScrollingBlendRenderer, new Vector2(-410, -80), spriteNames, UIDEPTH.V);
        panel.stigIcon.parent = panel.background;

        // The count box is parented to the category icon, so it moves with that icon.
        panel.countIcon = NuiPicture.Create("count", m_ScrollingBlendRenderer, new Vector2(0, -63), "NumberBox_Normal.png", UIDEPTH.U);
        panel.countIcon.parent = panel.stigIcon;
        panel.countText = NuiText.Create("text", m_ScrollingGothicFontRenderer,
            new Vector2(0, 29),
            "fixme",
            0.6f,
            Color.white,
            UIDEPTH.T);
        panel.countText.spacing = 0f;
        panel.countText.parent = panel.countIcon;

        panel.spinnerIcon = NuiPicture.Create("spinner", m_ScrollingBlendRenderer, new Vector2(413, -85), "ActivitySpiner_Normal.png", UIDEPTH.U);
        panel.spinnerIcon.parent = panel.background;

        panel.bars = new NuiPicture[2];

        panel.bars[0] = NuiPicture.Create("right bar", m_ScrollingBlendRenderer,
            new Vector2(158, -155),
            "StigStoreValueBar_Normal.png",
            UIDEPTH.V
        );
        panel.bars[0].parent = panel.background;

        panel.bars[1] = NuiPicture.Create("left bar", m_ScrollingBlendRenderer,
            new Vector2(-170, -155),
            "StigStoreMostPopularBar_Normal.png",
            UIDEPTH.U
        );
        panel.bars[1].parent = panel.background;

        panel.barText = new NuiText[2];

        panel.barText[0] = NuiText.Create("text", m_ScrollingGothicFontRenderer,
            new Vector2(0, 19),
            string.Empty,
            0.4f,
            UIColours.STIGSTORE_TEXT_BLUE,
            UIDEPTH.T
        );
        panel.barText[0].spacing = -2;
        panel.barText[0].parent = panel.bars[0];

        panel.barText[1] = NuiText.Create("text", m_ScrollingGothicFontRenderer,
            new Vector2(0, 19),
            string.Empty,
            0.4f,
            UIColours.STIGSTORE_TEXT_YELLOW,
            UIDEPTH.T
        );
        panel.barText[1].spacing = -2;
        panel.barText[1].parent = panel.bars[1];

        return panel;
    }

    #endregion

    /// <summary>
    /// Applies the state-specific step first, then lays out every row and sets each panel's
    /// controls from the item flags, the player's counts and balances, m_IAPState and
    /// panel.product. Finally it places the restore button and sets the scroll limits.
    /// </summary>
    private void RefreshPage(RefreshState state)
    {
        switch (state)
        {
            case RefreshState.ScrollingStarted:
            case RefreshState.ScrollingEnded:

                break;

            // Clears every product when the page opens. Real-money buttons therefore stay locked
            // without a price until a product data request succeeds.
            case RefreshState.PageEnabled:

                Flurry.getAdForSpace("reward_2_free_permits");

                foreach (var panel in m_PanelElements)
                {
                    panel.product = null;
                }

                break;

            // The result states of a purchase or restore undo the disabling done in BeginIAP or
            // BeginRestore, handing input back to the page and the scroller.
            case RefreshState.IAPPurchaseSucceeded:
            case RefreshState.IAPPurchaseFailed:
            case RefreshState.IAPPurchaseCancelled:

                m_Root.disabledRecursive = false;
                m_Scroller.Enable(false);

                break;

            case RefreshState.IAPRestoreFailed:
            case RefreshState.IAPRestoreFinished:

                m_Root.disabledRecursive = false;
                m_Scroller.Enable(false);

                break;
        }

        // The back button is hidden only for the PageEnabled refresh. Any later refresh shows it
        // again, including the one a purchase or restore result triggers after BeginIAP or
        // BeginRestore hid it.
        WidgetBar.comp.backButtonHidden = (state == RefreshState.PageEnabled);

        // The restore button shows only when at least one permanent real-money item is not yet
        // owned, and never in the PageEnabled pass.
        m_RestoreButton.hiddenRecursive = (state == RefreshState.PageEnabled) || (NumPurchasesToRestore() == 0);

        // Running top edge for layout. Each visible row is placed at y and then y drops by its
        // height. For example, a separator followed by two panels lands at 0, -90 and -280,
        // leaving y at -470.
        float y = 0;

        foreach (var element in m_Elements)
        {
            // The free-permits panel is hidden and takes no space when the game is pro, the reward
            // flag is off, or the player holds at least 1,000,000 permits.
            if (Game.isPro || Flurry.m_showFlurryRewardFlag == false || PlayerProgress.GetRacePermits() >= 1000000)
            {
                var element2 = element as Panel;
                if (element2 != null && element2.item.ProductId != null)
                    if (element2.item.ProductId.Equals("FREE_PERMITS"))
                    {
                        element.container.hiddenRecursive = true;
                        continue;
                    }
            }

            element.container.hiddenRecursive = false;
            element.container.localPositionY = y;
            y -= element.height;

            var panel = element as Panel;

            if (panel == null)
            {
                continue;
            }

            var itemCount = GetItemCount(panel.item);
            var permanent = panel.item.Permanent;
            bool iap = panel.item.IAP;
            int vc = panel.item.VC;
            int cost = panel.item.Cost;

            // Starts from everything hidden; the branches below reveal only the controls that fit
            // the item's state.
            panel.tickIcon.hidden = true;
            panel.spinnerIcon.hidden = true;
            panel.button.hiddenRecursive = true;
            panel.countIcon.hiddenRecursive = true;

            panel.stigIcon.textureIndex = panel.item.Category;

            panel.bars[0].hiddenRecursive = false;
            panel.bars[1].hiddenRecursive = false;

            // Only one value badge fits on the right bar. CrazyNotTo takes priority over
            // ExcellentValue, which takes priority over BestValue, and with none set the bar is
            // hidden.
            if (panel.item.CrazyNotTo)
            {
                panel.barText[0].text = CRAZY_NOT_TO;
            }
            else if (panel.item.ExcellentValue)
            {
                panel.barText[0].text = EXCELLENT_VALUE;
            }
            else if (panel.item.BestValue)
            {
                panel.barText[0].text = BEST_VALUE;
            }
            else
            {
                panel.bars[0].hiddenRecursive = true;
            }

            if (panel.item.MostPopular)
            {
                panel.barText[1].text = MOST_POPULAR;
            }
            else
            {
                panel.bars[1].hiddenRecursive = true;
            }

            // Real-money items. An owned permanent item shows only the tick. An unowned permanent
            // item or any consumable shows the button, with the spinner only while a product
            // request is in flight. Category 5 counts as owned at 1,000,000 permits and then shows
            // the tick instead. Other owned consumables show an "X" count.
            if (iap)
            {
                if (permanent)
                {
                    if (itemCount > 0)
                    {
                        panel.tickIcon.hidden = false;
                    }
                    else
                    {
                        panel.spinnerIcon.hidden = (m_IAPState != IAPState.Request);
                        panel.button.hiddenRecursive = false;
                    }
                }
                else
                {
                    panel.spinnerIcon.hidden = (m_IAPState != IAPState.Request);
                    panel.button.hiddenRecursive = false;

                    if (itemCount > 0)
                    {
                        if (panel.item.Category == 5)
                        {
                            panel.tickIcon.hidden = false;
                            panel.spinnerIcon.hidden = true;
                            panel.button.hiddenRecursive = true;
                        }
                        else
                        {
                            panel.countIcon.hiddenRecursive = false;
                            panel.countText.text = "X" + itemCount;
                        }
                    }
                }

                // With no product yet, both button labels are hidden. With a product, the bottom
                // label moves up to 6 and shows the store's formatted price. The currency icon is
                // never used on a real-money button.
                if (panel.button.hidden == false)
                {
                    if (panel.product == null)
                    {
                        panel.buttonText[0].hidden = true;
                        panel.buttonText[1].hidden = true;
                    }
                    else
                    {
                        panel.buttonText[1].localPositionY = 6f;

                        if (panel.product.formattedPrice == null)
                        {
                            panel.buttonText[1].text = "fixme";
                        }
                        else
                        {
                            panel.buttonText[1].text = panel.product.formattedPrice;
                        }
                    }

                    panel.buttonIcon.hidden = true;
                }
            }
            else
            {
                // In-game currency items. A permanent item follows the same tick-or-button rule as
                // above. A consumable always shows the button, plus a lowercase "x" count when the
                // player owns any.
                if (permanent)
                {
                    if (itemCount > 0)
                    {
                        panel.tickIcon.hidden = false;
                    }
                    else
                    {
                        panel.button.hiddenRecursive = false;
                    }
                }
                else
                {
                    if (itemCount > 0)
                    {
                        panel.countIcon.hiddenRecursive = false;
                        panel.countText.text = "x" + itemCount;
                    }

                    panel.button.hiddenRecursive = false;
                }

                // The bottom label drops back to -32 and shows the cost, such as "x500". Currency
                // 1 uses icon index 0 and any other currency uses index 1.
                if (panel.button.hidden == false)
                {
                    panel.buttonText[1].localPositionY = -32;
                    panel.buttonText[1].text = "x" + panel.item.Cost;

                    if (vc == 1)
                    {
                        panel.buttonIcon.textureIndex = 0;
                    }
                    else
                    {
                        panel.buttonIcon.textureIndex = 1;
                    }
                }
            }

            // Real-money buttons lock until their product arrives. Coin items lock when cost
            // exceeds the coin balance (cost 500 with 300 coins is locked), and dollar items do
            // the same against dollars. Any other currency value never locks.
            panel.button.lockedRecursive = false;

            if (iap)
            {
                panel.button.lockedRecursive = panel.product == null;
            }
            else if (vc == 1)
            {
                panel.button.lockedRecursive = cost > PlayerProgress.GetStigCoins();
            }
            else if (vc == 2)
            {
                panel.button.lockedRecursive = cost > PlayerProgress.GetStigDollars();
            }

            // A locked button's labels and icon are drawn at half opacity; otherwise they are
            // fully opaque white.
            var textColour = Color.white;
            if (panel.button.locked)
            {
                textColour.a = 0.5f;
                panel.buttonText[0].colour = textColour;
                panel.buttonText[1].colour = textColour;
                panel.buttonIcon.colour = textColour;
            }
            else
            {
                panel.buttonText[0].colour = textColour;
                panel.buttonText[1].colour = textColour;
                panel.buttonIcon.colour = textColour;
            }

            // Outside the AndroidUtils.isAmazonBuild build, a real-money panel whose button is
            // visible and whose product has arrived shows playIcon in place of both price labels.
            panel.playIcon.hidden = true;
            panel.amazonIcon.hidden = true;
            if (iap && panel.button.hidden == false && panel.product != null)
            {
                if (AndroidUtils.isAmazonBuild == false)
                {
                    panel.playIcon.hidden = false;
                    panel.buttonText[0].hidden = true;
                    panel.buttonText[1].hidden = true;
                }
            }
        }

        // The restore button sits 100 units below the bottom of the last visible row. It is
        // disabled while scrolling and always on the AndroidUtils.isAmazonBuild build.
        m_RestoreButton.localPositionY = (y - 100);

        m_RestoreButton.disabled = m_IsScrolling;

        if (AndroidUtils.isAmazonBuild)
        {
            m_RestoreButton.disabled = true;
        }

        // The scroll camera can move from 0 down to 400 above the restore button. For example,
        // with y at -470 the restore button is at -570 and the lowest camera y is -170.
        m_Scroller.maxScrollingCameraY = 0;
        m_Scroller.minScrollingCameraY = m_RestoreButton.localPositionY + 400f;
    }

    /// <summary>
    /// Pays for an in-game currency item. Currency 1 spends coins and currency 2 spends dollars.
    /// The balance is checked again here, and if it is too low or the currency is any other value,
    /// nothing happens. Otherwise the item is granted before the balance drops, for example 500
    /// coins minus a cost of 200 leaves 300. The page is then refreshed, and analytics gets the
    /// spend in the coin or dollar slot.
    /// </summary>
    private void BuyVCItem(StigStore.Item item)
    {
        var vc = item.VC;
        var cost = item.Cost;

        if (vc == 1)
        {
            if (cost <= PlayerProgress.GetStigCoins())
            {
                GiveItemToPlayer(item);

                PlayerProgress.SetStigCoins(PlayerProgress.GetStigCoins() - cost);

                RefreshPage(RefreshState.VCDecreased);

                Game.comp.analytics.StigStoreItemPurchased(item.Id, cost, 0);
            }
        }
        else if (vc == 2)
        {
            if (cost <= PlayerProgress.GetStigDollars())
            {
                GiveItemToPlayer(item);

                PlayerProgress.SetStigDollars(PlayerProgress.GetStigDollars() - cost);

                RefreshPage(RefreshState.VCDecreased);

                Game.comp.analytics.StigStoreItemPurchased(item.Id, 0, cost);
            }
        }
    }

    /// <summary>
    /// Sends the press down one of three paths. Real-money items go to BeginIAP, the free-permits
    /// item opens the disclaimer popup, and every other item opens the purchase confirmation popup.
    /// </summary>
    private void BuyButtonPressed(Panel panel, StigStore.Item item)
    {
        Dev.Log("Buy {0}", item.Id);

        if (item.IAP)
        {
            BeginIAP(item);
        }
        else if (item.ProductId != null && item.ProductId.Equals("FREE_PERMITS"))
        {
            m_FlurryDisclaimerPopup.Open(1, string.Empty, string.Empty);
        }
        else
        {
            m_StigStoreConfirmPurchasePopup.Open(item);
        }
    }

    /// <summary>
    /// How many of an item the player owns, as used for ticks, counts and locking. In category 1,
    /// StigDoubler gives 0 or 1 and HireTheStigX1 gives its stored count. Category 5 counts as 1
    /// once permits reach 1,000,000. Any other item or category returns 0, so currency packs never
    /// show a count.
    /// </summary>
    private int GetItemCount(StigStore.Item item)
    {
        if (item.Category == 1)
        {
            switch (item.Id)
            {
                case "StigDoubler":

                    return PlayerProgress.GetStigDoubleOwned() ? 1 : 0;

                case "HireTheStigX1":

                    return PlayerProgress.GetHireTheStigCount();
            }
        }
        else if (item.Category == 5)
        {
            if (PlayerProgress.GetRacePermits() >= 1000000)
            {
                return 1;
            }
            else
            {
                return 0;
            }
        }

        return 0;
    }

    /// <summary>
    /// Locks the page behind a spinner, attaches the three purchase handlers and then asks StoreKit
    /// for one unit of the item's product. Whichever handler fires detaches all three and unlocks
    /// the page through RefreshPage.
    /// </summary>
    private void BeginIAP(StigStore.Item item)
    {
        Dev.Log("BeginIAP {0}", item);
        Dev.Assert(item.IAP);

        m_Root.disabledRecursive = true;
        m_Scroller.Disable();

        WidgetBar.comp.backButtonHidden = true;

        var message = TextHandler.GetString("pleasewaitMess");
        Spinner.ShowBezeled(message);

        Game.comp.analytics.NoGameEndOnApplicationPause();

        StoreKit.onPurchaseSucceeded += StoreKitOnPurchaseSucceeded;
        StoreKit.onPurchaseFailed += StoreKitOnPurchaseFailed;
        StoreKit.onPurchaseCancelled += StoreKitOnPurchaseCancelled;

        var productIdentifier = item.ProductId;
        StoreKit.instance.PurchaseProduct(productIdentifier, 1);

        onIAPOperationStarted();
        m_IAPState = IAPState.Purchase;
    }

    /// <summary>
    /// Locks the page the same way as BeginIAP, then asks StoreKit to replay completed
    /// transactions. Each restored transaction arrives through onPurchaseSucceeded and is routed to
    /// StoreKitOnRestore, and the failed or finished event closes the operation.
    /// </summary>
    private void BeginRestore()
    {
        Dev.Log("BeginRestore");

        m_Root.disabledRecursive = true;
        m_Scroller.Disable();

        WidgetBar.comp.backButtonHidden = true;

        var message = TextHandler.GetString("pleasewaitMess");
        Spinner.ShowBezeled(message);

        Game.comp.analytics.NoGameEndOnApplicationPause();

        StoreKit.onPurchaseSucceeded += StoreKitOnRestore;
        StoreKit.onRestoreTransactionsFailed += RestoreTransactionsFailed;
        StoreKit.onRestoreTransactionsFinished += RestoreTransactionsFinished;

        StoreKit.instance.RestoreCompletedTransactions();

        onIAPOperationStarted();
        m_IAPState = IAPState.Restore;
    }

    /// <summary>
    /// Public and static, so it can grant an item without an instance, as StoreKitOnRestoreAmazon
    /// does. StigDoubler is set at most once, and HireTheStigX1 adds its Quantity (a count of 2
    /// plus a Quantity of 5 gives 7). Category 2 adds nuts, dollars and permits, categories 3 to 5
    /// add one of them each, and any other category grants nothing.
    /// </summary>
    public static void GiveItemToPlayer(StigStore.Item item)
    {
        if (item.Category == 1)
        {
            if (item.Id == "StigDoubler")
            {
                if (PlayerProgress.GetStigDoubleOwned() == false)
                {
                    PlayerProgress.SetStigDoubleOwned();
                }
            }
            else if (item.Id == "HireTheStigX1")
            {
                var previousCount = PlayerProgress.GetHireTheStigCount();
                var addedCount = item.Quantity;

                PlayerProgress.SetHireTheStigCount(previousCount + addedCount);
            }
        }
        else if (item.Category == 2)
        {
            PlayerProgress.IncreaseStigCoins(item.GoldNuts);
            PlayerProgress.IncreaseStigDollars(item.StigDollars);
            PlayerProgress.IncreaseRacePermits(item.Permits);
        }
        else if (item.Category == 3)
        {
            PlayerProgress.IncreaseStigCoins(item.GoldNuts);
        }
        else if (item.Category == 4)
        {
            PlayerProgress.IncreaseStigDollars(item.StigDollars);
        }
        else if (item.Category == 5)
        {
            PlayerProgress.IncreaseRacePermits(item.Permits);
        }
    }

    /// <summary>
    /// Every 0.05 seconds, turns each visible spinner by -30 degrees, which makes a full turn every
    /// 12 steps or 0.6 seconds. It is started and stopped by name, because StopCoroutine with a
    /// string only stops coroutines started with that same string.
    /// </summary>
    private IEnumerator AnimateSpinnerCoroutine()
    {
        while (true)
        {
            yield return new WaitForSeconds(0.05f);

            foreach (var panel in m_PanelElements)
            {
                if (panel.spinnerIcon.hidden == false)
                {
                    var rot = panel.spinnerIcon.localRotation;
                    rot -= 30f;
                    panel.spinnerIcon.localRotation = rot;
                }
            }
        }
    }

    /// <summary>
    /// Asks for product data for every real-money item except permanent ones the player already
    /// owns. If there are none, it skips StoreKit and refreshes one frame later instead. Internet
    /// reachability is only logged.
    /// </summary>
    private void RequestProducts()
    {
        Dev.Log("RequestProducts");

        var items = StigStore.instance.items.Where(item => item.IAP && !(item.Permanent && GetItemCount(item) != 0)).ToList();
        var productIdentifiers = items.Select(item => item.ProductId).ToArray();

        Dev.Log("Number of products = {0}", productIdentifiers.Length);

        var reachability = Application.internetReachability;
        Dev.Log("Internet Reachability = {0}", reachability);

        if (productIdentifiers.Length > 0)
        {
            StoreKit.onProductDataRequestSucceeded += StoreKitOnProductDataRequestSucceeded;
            StoreKit.onProductDataRequestFailed += StoreKitOnProductDataRequestFailed;

            StoreKit.instance.RequestProductData(productIdentifiers);

            // On the AndroidUtils.isAmazonBuild build, the product request also attaches the
            // purchase-updates handlers, whose replies end in the restore finished or failed
            // handling.
            if (AndroidUtils.isAmazonBuild)
            {
                AmazonIAPManager.purchaseUpdatesRequestSuccessfulEvent += RestoreTransactionsFinishedAmazon;
                AmazonIAPManager.purchaseUpdatesRequestFailedEvent += RestoreTransactionsFailedAmazon;
            }

            onIAPOperationStarted();
            // Set before the refresh so that pass already shows spinners on the real-money
            // buttons.
            m_IAPState = IAPState.Request;

            RefreshPage(RefreshState.Default);
        }
        else
        {
            StartCoroutine("NoProductsCoroutine");
        }
    }

    /// <summary>
    /// Permanent real-money items the player does not own. A result of 0 hides the restore button.
    /// </summary>
    private int NumPurchasesToRestore()
    {
        var items = StigStore.instance.items.Where(item => item.IAP && item.Permanent && GetItemCount(item) == 0).ToList();
        return items.Count;
    }

    /// <summary>
    /// Waits one frame before the refresh.
    /// </summary>
    private IEnumerator NoProductsCoroutine()
    {
        yield return null;

        RefreshPage(RefreshState.Default);
    }

    /// <summary>
    /// Attached to the Store nut and dollar events in Enable; a balance change re-runs the lock
    /// checks. The int argument is not used.
    /// </summary>
    private void VCPurchaseSucceeded(int obj)
    {
        Dev.Log("VCPurchaseSucceeded");

        RefreshPage(RefreshState.VCIncreased);
    }

    /// <summary>
    /// Ends the request state and detaches both request handlers before storing each product on the
    /// panel whose ProductId matches exactly.
    /// </summary>
    private void StoreKitOnProductDataRequestSucceeded(List<StoreKitProduct> list)
    {
        Dev.Log("StoreKitOnProductDataRequestSucceeded");

        m_IAPState = IAPState.None;
        onIAPOperationEnded();

        StoreKit.onProductDataRequestSucceeded -= StoreKitOnProductDataRequestSucceeded;
        StoreKit.onProductDataRequestFailed -= StoreKitOnProductDataRequestFailed;

        foreach (var product in list)
        {
            var panel = m_PanelElements.Where(p => p.item.ProductId == product.productIdentifier).FirstOrDefault();
            Dev.Assert(panel);
            panel.product = product;

            // The currency code is worked out from the raw price before that price is replaced by
            // its formatted form, so this order has to stay.
            panel.product.currencyCode = AndroidUtils.GetCurrencyCode(panel.product.price);
            panel.product.price = AndroidUtils.FormatPrice(panel.product.price);
        }

        RefreshPage(RefreshState.IAPRequestSucceeded);
    }

    /// <summary>
    /// Leaves every product null, so real-money buttons stay locked and show no price.
    /// </summary>
    private void StoreKitOnProductDataRequestFailed(string error)
    {
        Dev.Log("StoreKitOnProductDataRequestFailed: {0}", error);

        m_IAPState = IAPState.None;
        onIAPOperationEnded();

        StoreKit.onProductDataRequestSucceeded -= StoreKitOnProductDataRequestSucceeded;
        StoreKit.onProductDataRequestFailed -= StoreKitOnProductDataRequestFailed;

        Dev.Log(error);

        RefreshPage(RefreshState.IAPRequestFailed);
    }

    /// <summary>
    /// Ends the purchase state and detaches all three purchase handlers, then grants the item whose
    /// ProductId exactly matches the transaction. The refresh unlocks the page before the spinner
    /// is hidden.
    /// </summary>
    private void StoreKitOnPurchaseSucceeded(StoreKitTransaction transaction)
    {
        Dev.Log("StoreKitOnPurchaseSucceeded");

        m_IAPState = IAPState.None;
        onIAPOperationEnded();

        StoreKit.onPurchaseSucceeded -= StoreKitOnPurchaseSucceeded;
        StoreKit.onPurchaseFailed -= StoreKitOnPurchaseFailed;
        StoreKit.onPurchaseCancelled -= StoreKitOnPurchaseCancelled;

        Dev.Log("{0} {1} {2}", transaction.productIdentifier, transaction.quantity, transaction.base64EncodedTransactionReceipt);

        var item = StigStore.instance.items.Where(i => i.ProductId == transaction.productIdentifier).FirstOrDefault();
        Dev.Assert(item);

        GiveItemToPlayer(item);
        SFX.instance.Play("iap_success");

        RefreshPage(RefreshState.IAPPurchaseSucceeded);

        Spinner.Hide();

        // Analytics uses the matching panel's stored product, so the price sent is the formatted
        // price written when product data arrived.
        var panel = m_PanelElements.Where(p => p.item.ProductId == transaction.productIdentifier).FirstOrDefault();

        var product = panel.product;

        var measurement = product.price;
        var currencyCode = product.currencyCode;
        var receipt = transaction.base64EncodedTransactionReceipt;

        var id = item.Id;

        Game.comp.analytics.RealMoneySpendOnStigStoreItem(measurement, currencyCode, receipt, id);
    }

    private void StoreKitOnPurchaseFailed(string error)
    {
        Dev.Log("StoreKitOnPurchaseFailed: {0}", error);

        m_IAPState = IAPState.None;
        onIAPOperationEnded();

        StoreKit.onPurchaseSucceeded -= StoreKitOnPurchaseSucceeded;
        StoreKit.onPurchaseFailed -= StoreKitOnPurchaseFailed;
        StoreKit.onPurchaseCancelled -= StoreKitOnPurchaseCancelled;

        Dev.Log(error);

        RefreshPage(RefreshState.IAPPurchaseFailed);

        Spinner.Hide();
    }

    private void StoreKitOnPurchaseCancelled(string error)
    {
        Dev.Log("StoreKitOnPurchaseCancelled: {0}", error);

        m_IAPState = IAPState.None;
        onIAPOperationEnded();

        StoreKit.onPurchaseSucceeded -= StoreKitOnPurchaseSucceeded;
        StoreKit.onPurchaseFailed -= StoreKitOnPurchaseFailed;
        StoreKit.onPurchaseCancelled -= StoreKitOnPurchaseCancelled;

        Dev.Log(error);

        RefreshPage(RefreshState.IAPPurchaseCancelled);

        Spinner.Hide();
    }

    /// <summary>
    /// Called once for each restored transaction. The identifier is upper-cased before it is
    /// matched, and an unmatched transaction grants nothing but still refreshes the page. The
    /// IAPRestoreOk refresh does not unlock the page; only the failed or finished handlers do.
    /// </summary>
    private void StoreKitOnRestore(StoreKitTransaction transaction)
    {
        Dev.Log("StoreKitOnRestore");

        Dev.Log("{0} {1} {2}", transaction.productIdentifier, transaction.quantity, transaction.base64EncodedTransactionReceipt);

        var item = StigStore.instance.items.Where(i => i.ProductId == transaction.productIdentifier.ToUpper()).FirstOrDefault();
        if (item != null)
        {
            GiveItemToPlayer(item);
        }

        RefreshPage(RefreshState.IAPRestoreOk);

        // Outside the AndroidUtils.isAmazonBuild build this handler detaches after the first
        // transaction it receives. On that build it stays attached until
        // RestoreTransactionsFinished removes it.
        if (AndroidUtils.isAmazonBuild == false)
        {
            StoreKit.onPurchaseSucceeded -= StoreKitOnRestore;
        }
    }

    /// <summary>
    /// Ends the restore state, detaches all three restore handlers and unlocks the page through the
    /// IAPRestoreFailed refresh.
    /// </summary>
    private void RestoreTransactionsFailed(string error)
    {
        Dev.Log("RestoreTransactionsFailed: {0}", error);

        m_IAPState = IAPState.None;
        onIAPOperationEnded();

        StoreKit.onPurchaseSucceeded -= StoreKitOnRestore;
        StoreKit.onRestoreTransactionsFailed -= RestoreTransactionsFailed;
        StoreKit.onRestoreTransactionsFinished -= RestoreTransactionsFinished;

        RefreshPage(RefreshState.IAPRestoreFailed);

        Spinner.Hide();
    }

    /// <summary>
    /// Ends the restore state and unlocks the page, playing the success sound even when nothing was
    /// restored.
    /// </summary>
    private void RestoreTransactionsFinished()
    {
        Dev.Log("RestoreTransactionsFinished");

        m_IAPState = IAPState.None;
        onIAPOperationEnded();

        if (AndroidUtils.isAmazonBuild == true)
        {
            StoreKit.onPurchaseSucceeded -= StoreKitOnRestore;
        }

        StoreKit.onRestoreTransactionsFailed -= RestoreTransactionsFailed;
        StoreKit.onRestoreTransactionsFinished -= RestoreTransactionsFinished;

        RefreshPage(RefreshState.IAPRestoreFinished);
        SFX.instance.Play("iap_success");

        Spinner.Hide();
    }

    /// <summary>
    /// Grants the item whose ProductId equals the receipt's upper-cased sku; an unmatched receipt
    /// grants nothing.
    /// </summary>
    public static void StoreKitOnRestoreAmazon(AmazonReceipt receipt)
    {
        Dev.Log("StoreKitOnRestoreAmazon");

        Dev.Log("{0}", receipt.sku);

        var item = StigStore.instance.items.Where(i => i.ProductId == receipt.sku.ToUpper()).FirstOrDefault();
        if (item != null)
        {
            GiveItemToPlayer(item);
        }
    }

    /// <summary>
    /// Detaches both purchase-updates handlers and unlocks the page as a failed restore.
    /// </summary>
    private void RestoreTransactionsFailedAmazon()
    {
        Dev.Log("RestoreTransactionsFailedAmazon");

        m_IAPState = IAPState.None;
        onIAPOperationEnded();

        AmazonIAPManager.purchaseUpdatesRequestSuccessfulEvent -= RestoreTransactionsFinishedAmazon;
        AmazonIAPManager.purchaseUpdatesRequestFailedEvent -= RestoreTransactionsFailedAmazon;

        RefreshPage(RefreshState.IAPRestoreFailed);

        Spinner.Hide();
    }

    /// <summary>
    /// Grants every receipt in the reply before ending the operation. It then detaches both
    /// purchase-updates handlers and refreshes as a finished restore.
    /// </summary>
    private void RestoreTransactionsFinishedAmazon(List<string> revokedSkus, List<AmazonReceipt> receipts)
    {
        Dev.Log("RestoreTransactionsFinishedAmazon");

        foreach (var receipt in receipts)
        {
            StoreKitOnRestoreAmazon(receipt);
        }
        m_IAPState = IAPState.None;
        onIAPOperationEnded();

        AmazonIAPManager.purchaseUpdatesRequestSuccessfulEvent -= RestoreTransactionsFinishedAmazon;
        AmazonIAPManager.purchaseUpdatesRequestFailedEvent -= RestoreTransactionsFailedAmazon;

        RefreshPage(RefreshState.IAPRestoreFinished);
        SFX.instance.Play("iap_success");

        Spinner.Hide();
    }

    /// <summary>
    /// Saves the current overlay state and shows the overlay behind the page. It then refreshes
    /// with PageEnabled, which clears old products, and starts the product request last so fresh
    /// results refill the cleared panels.
    /// </summary>
    public override void Enable()
    {
        Analytics.instance.AccessStigStore();

        m_ScreenOverlayState = Game.comp.screenOverlay.currentState;
        Game.comp.screenOverlay.depth = UIDEPTH.W;
        Game.comp.screenOverlay.cameraDepth = 45;
        Game.comp.screenOverlay.colour = ScreenOverlay.DefaultColour;
        Game.comp.screenOverlay.hidden = false;

        base.Enable();

        m_Scroller.Enable(true);
        m_IsScrolling = false;

        RefreshPage(RefreshState.PageEnabled);

        Store.onPurchaseNutsSucceeded += VCPurchaseSucceeded;
        Store.onPurchaseDollarsSucceeded += VCPurchaseSucceeded;

        StartCoroutine("AnimateSpinnerCoroutine");

        RequestProducts();
    }

    /// <summary>
    /// Undoes what Enable attached or started and puts the overlay back to the state saved in
    /// Enable, after base.Disable.
    /// </summary>
    public override void Disable()
    {
        StopCoroutine("AnimateSpinnerCoroutine");

        Store.onPurchaseNutsSucceeded -= VCPurchaseSucceeded;
        Store.onPurchaseDollarsSucceeded -= VCPurchaseSucceeded;

        m_Scroller.Disable();
        m_IsScrolling = false;

        base.Disable();
        Game.comp.screenOverlay.currentState = m_ScreenOverlayState;
    }

    /// <summary>
    /// An opening popup locks the page and scroller, and a closed popup unlocks them. The widget
    /// bar's Back goes to the previous page. It always returns false.
    /// </summary>
    public override bool Listen(IBroadcast broadcast)
    {
        if (broadcast.name == "PopupBoxBroadcast")
        {
            var content = (PopupBoxBroadcast.Content)broadcast.content;

            if (content.action == PopupBoxBroadcast.Action.WillOpen)
            {
                m_Root.disabledRecursive = true;
                m_Scroller.Disable();
            }
            else if (content.action == PopupBoxBroadcast.Action.Closed)
            {
                m_Root.disabledRecursive = false;
                m_Scroller.Enable(false);
            }
        }
        else if (broadcast.name == "WidgetBarBroadcast")
        {
            var content = (WidgetBarBroadcast.Content)(int)broadcast.content;

            if (content == WidgetBarBroadcast.Content.Back)
            {
                PreviousPage();
            }
        }

        return false;
    }
}
