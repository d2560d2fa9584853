/*
 * Runs the settings screen. Start builds a back button and two separator bars, gathers five
 * sub-menu components into an indexed array, then hides and deactivates everything. Open shows the
 * menu, the main button column and the current sub-menu, saves the screen overlay state and shows
 * the overlay. Close reverses this and restores the saved overlay state. Clicks on the main
 * buttons arrive through MainButtonClicked, which swaps sub-menus. Open and Close each queue a
 * SettingsMenuBroadcast so other code can react.
 */
using UnityEngine;
using System;
using Dravevia;

public class SettingsMenu : CustomMonoBehaviour 
{
    /// <summary>
    /// Set in Start and cleared by Destroy, so comp returns null before Start runs and after
    /// Destroy.
    /// </summary>
    private static SettingsMenu m_Component;
    public static SettingsMenu comp
    {
        get { return m_Component; } 
    }

    public NuiControlRenderer m_BlendRenderer;

    protected NuiRoot m_Root;

    private NuiButton m_BackButton;

    private SettingsMenuMainButtons m_SettingsMenuMainButtons;

    private SettingsSubMenuControls m_SettingsSubMenuControls;
    private SettingsSubMenuSound m_SettingsSubMenuSound;
    private SettingsSubMenuStats m_SettingsSubMenuStats;
    private SettingsSubMenuCredits m_SettingsSubMenuCredits;

    private SettingsSubMenuCredits m_NoticesSubMenuCredits;

    private static readonly int NUM_SUB_MENUS = 5;
    private ISettingsSubMenu[] m_SubMenus;

    /// <summary>
    /// Static, so it outlives any single instance. Start resets it to 0, and Open reopens whichever
    /// sub-menu was selected last; it indexes m_SubMenus directly.
    /// </summary>
    public static int m_CurrentSubMenu;

    private ScreenOverlay.State m_ScreenOverlayState;

    #region Unity

    public static void Destroy()
    {
        // Needs Start to have run first, because it dereferences m_Component.
        UnityEngine.Object.Destroy(m_Component.gameObject);
        m_Component = null;
    }

    protected virtual void Start()
    {
        m_Component = this;

        m_Root = NuiRoot.Create("settings menu root", transform);
        
        m_BackButton = NuiButton.Create("button", m_BlendRenderer, new Vector2(-457f, 327f), "Button_Back_Normal.png", "Button_Back_Pressed.png", UIDEPTH.H);
        m_BackButton.parent = m_Root;
        m_BackButton.onTouchEnded += delegate(NuiButton sender, CustomTouch touch)
        {
            UIAudio.comp.Play(UIAudio.Clip.DefaultBack);
            Close();
        };

        NuiPicture topBar = NuiPicture.Create("sep top", m_BlendRenderer, new Vector2(-210f, -50f), "SettingSeparatorA_Normal.png", UIDEPTH.H);
        topBar.parent = m_Root;
        topBar.verticalAnchor = Nui.VerticalAnchor.Top;

        NuiPicture bottomBar = NuiPicture.Create("sep bottom", m_BlendRenderer, new Vector2(0f, 0f), "SettingSeparatorB_Normal.png", UIDEPTH.H);
        bottomBar.parent = topBar;
        bottomBar.verticalAnchor = Nui.VerticalAnchor.Bottom;
        
        m_SettingsMenuMainButtons = GetComponent<SettingsMenuMainButtons>();

        m_SettingsSubMenuControls = GetComponent<SettingsSubMenuControls>();
        m_SettingsSubMenuSound = GetComponent<SettingsSubMenuSound>();
        m_SettingsSubMenuStats = GetComponent<SettingsSubMenuStats>();
        m_SettingsSubMenuCredits = GetComponent<SettingsSubMenuCredits>();

        // GetComponent returns the first SettingsSubMenuCredits on this object, so this field
        // holds the same instance as m_SettingsSubMenuCredits.
        m_NoticesSubMenuCredits = GetComponent<SettingsSubMenuCredits>();

        // The array order matches the main button order, so a clicked button index can address
        // this array directly.
        m_SubMenus = new ISettingsSubMenu[NUM_SUB_MENUS];
        m_SubMenus[0] = m_SettingsSubMenuControls;
        m_SubMenus[1] = m_SettingsSubMenuSound;
        m_SubMenus[2] = m_SettingsSubMenuStats;
        m_SubMenus[3] = m_SettingsSubMenuCredits;
        m_SubMenus[4] = m_NoticesSubMenuCredits;

        m_CurrentSubMenu = 0;

        m_SettingsMenuMainButtons.selectedButton = m_CurrentSubMenu;
        m_SettingsMenuMainButtons.onButtonClicked += MainButtonClicked;
        
        // The menu stays hidden and inactive until Open is called.
        m_Root.hiddenRecursive = true;
        gameObject.active = false;
    }

    protected virtual void OnDestroy()
    {
    }

    #endregion

    public virtual void Open()
    {
		Game.comp.analytics.AccessSettings();
		
        gameObject.active = true;
        
        m_Root.hiddenRecursive = false;
        m_SettingsMenuMainButtons.Open();
        
        // Reopens the sub-menu that was current when the menu last closed, or sub-menu 0 after
        // Start.
        m_SubMenus[m_CurrentSubMenu].Open();

        // Saved so that Close can put the overlay back. Close relies on Open having run first;
        // otherwise it restores whatever value this field last held.
        m_ScreenOverlayState = Game.comp.screenOverlay.currentState;
        Game.comp.screenOverlay.depth = ScreenOverlay.DefaultDepth;
        Game.comp.screenOverlay.cameraDepth = ScreenOverlay.DefaultCameraDepth;
        Game.comp.screenOverlay.colour = ScreenOverlay.DefaultColour;
        Game.comp.screenOverlay.hidden = false;

        SettingsMenuBroadcast.Content content = SettingsMenuBroadcast.Content.Opened;
        BroadcastManager.comp.QueueBroadcast(new SettingsMenuBroadcast(content));
    }

    public virtual void Close()
    {
        m_SettingsMenuMainButtons.Close();
        // Closing the current sub-menu lets it store its own edits; the controls sub-menu, for
        // example, writes to Settings in its Close.
        m_SubMenus[m_CurrentSubMenu].Close();
        m_Root.hiddenRecursive = true;
        gameObject.active = false;

        Game.comp.screenOverlay.currentState = m_ScreenOverlayState;

        SettingsMenuBroadcast.Content content = SettingsMenuBroadcast.Content.Closed;
        BroadcastManager.comp.QueueBroadcast(new SettingsMenuBroadcast(content));
    }

    private void MainButtonClicked(int index)
    {
        m_SettingsMenuMainButtons.selectedButton = index;

        int menuIndex = index;
        // Clicking the entry that is already active changes only the highlight. Otherwise the old
        // sub-menu closes before the new one opens. index must be 0 to 4 to address m_SubMenus.
        if (menuIndex != m_CurrentSubMenu)
        {
            m_SubMenus[m_CurrentSubMenu].Close();
            m_CurrentSubMenu = menuIndex;
            m_SubMenus[m_CurrentSubMenu].Open();
        }
    }
}
