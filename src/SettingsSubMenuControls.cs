/*
 * Shows the control-scheme sub-menu, which has three toggle rows (tilt, touch buttons, touch and
 * drag) and two sensitivity sliders that share one position. Open copies the control type and both
 * sensitivities from Settings into local state. The toggles and sliders change only that local
 * copy, and Close writes it back to Settings and flags the settings for saving. Each change sets a
 * refresh flag that Update turns into a single Refresh. Refresh switches the toggle textures,
 * disables the active toggle and shows only the slider that belongs to the chosen scheme.
 */
using Nui;
using UnityEngine;
using Dravevia;

public class SettingsSubMenuControls : MonoBehaviour, ISettingsSubMenu
{
    public NuiControlRenderer m_BlendRenderer;
    public NuiControlRenderer m_SolidRenderer;
    public NuiControlRenderer m_StencilTextRenderer;

    private NuiRoot m_Root;
    private NuiContainer m_Container;

    private NuiContainer m_TouchDragContainer;
    private NuiMultiButton m_TouchDragButton;

    private NuiContainer m_TouchContainer;
    private NuiMultiButton m_TouchButton;

    private NuiContainer m_TiltContainer;
    private NuiMultiButton m_TiltButton;

    /// <summary>
    /// Working copy of the chosen scheme. Settings is updated from it only in Close.
    /// </summary>
    private Settings.ControlType m_ControlType;

    private SettingsSlider m_TiltSensitivitySlider;
    private SettingsSlider m_TouchSensitivitySlider; 
         
    /// <summary>
    /// Starts true so the first Update after Start draws the toggles. RefreshRequired sets it again
    /// after each change.
    /// </summary>
    private bool m_RefreshRequired = true;

    private void RefreshRequired()
    {
        m_RefreshRequired = true;
    }

    #region Unity

    private void Start()
    {
        m_Root = NuiRoot.Create("controls sub menu", transform);

        m_Container = NuiContainer.Create("container", new Vector2(-180f, 140f));
        m_Container.parent = m_Root;
        
        Create();

        m_Root.hiddenRecursive = true;
    }

    private void Update()
    {
        if (m_RefreshRequired)
        {
            Refresh();
            m_RefreshRequired = false;
        }
    }

    #endregion

    #region ISettingsSubMenu Members

    public void Open()
    {
        // Open needs Start to have created the sliders, because it writes into them here.
        m_ControlType = Settings.comp.controlType;
        
        m_TiltSensitivitySlider.val = Settings.comp.accelerometerSensitivity;
        m_TouchSensitivitySlider.val = Settings.comp.touchSensitivity;

        m_Root.hiddenRecursive = false;

        // Refresh runs on the next Update rather than immediately.
        RefreshRequired();
    }

    public void Close()
    {
        // Writes back even if nothing changed, and marks the settings as needing a save on every
        // close.
        Settings.comp.controlType = m_ControlType;
        Settings.comp.accelerometerSensitivity = m_TiltSensitivitySlider.val;
        Settings.comp.touchSensitivity = m_TouchSensitivitySlider.val;
        PlayerProgress.SetNeedToSave(PlayerProgress.SaveFlags.Settings);
        m_Root.hiddenRecursive = true;
    }

    #endregion

    private void Create()
    {
        // Row 0 holds the "on" textures and row 1 the "off" ones; Refresh chooses between them by
        // setting each button's index.
        string[,] ToggleTextures = 
        {
            { "ButtonToggleOn_Normal.png", "ButtonToggleOn_Pressed.png", "ButtonToggleOn_Normal.png" },
            { "ButtonToggleOff_Normal.png", "ButtonToggleOff_Pressed.png", "ButtonToggleOff_Normal.png" }
        };

        NuiControlRenderer smallFontRenderer = m_StencilTextRenderer;

        string boxTexture = "SettingBox_Normal.png";

        // Tilt

        m_TiltContainer = NuiContainer.Create("tilt", new Vector2(0f, 0f));
        m_TiltContainer.parent = m_Container;

        NuiPicture tiltBar = NuiPicture.Create("bar", m_SolidRenderer, new Vector2(0f, 0f), boxTexture, UIDEPTH.H);
        tiltBar.parent = m_TiltContainer;
        tiltBar.horizontalAnchor = Nui.HorizontalAnchor.Right;

        m_TiltButton = NuiMultiButton.Create("button", m_BlendRenderer, new Vector2(55f, 0f), ToggleTextures, UIDEPTH.H);
        m_TiltButton.parent = m_TiltContainer;
        m_TiltButton.upTouchOffset = new Nui.TouchOffset(20f, 20f, 20f, 550f);
        m_TiltButton.downTouchOffset = m_TiltButton.upTouchOffset;
        // The toggle only records its scheme in m_ControlType; nothing reaches Settings until
        // Close.
        m_TiltButton.onTouchEnded += delegate(NuiButton a, CustomTouch b)
        {
            UIAudio.comp.Play(UIAudio.Clip.DefaultSelect);
            m_ControlType = Settings.ControlType.Accelerometer;
            RefreshRequired();
        };

        string tilt = TextHandler.GetString("tiltsteeringMess");
        NuiFlowingText tiltLabel = NuiFlowingText.Create("label", smallFontRenderer, new Vector2(120f, 50f), 570f, tilt, 0.5f, Color.white, UIDEPTH.G);
        tiltLabel.parent = tiltBar;
        tiltLabel.horizontalAnchor = Nui.HorizontalAnchor.Right;
        tiltLabel.characterSpacing = -3f;
        tiltLabel.lineSpacingScale = 0.8f;
        tiltLabel.alignment = Nui.Alignment.Left;

        // Touch

        m_TouchContainer = NuiContainer.Create("touch", new Vector2(0f, -130f));
        // Rows step 130 units apart: tilt at 0, touch at -130, touch and drag at -260, and the
        // sliders at -390.
        m_TouchContainer.parent = m_Container;

        // tiltBar, and tiltLabel below, are reused as plain locals for the touch and the
        // touch-and-drag rows.
        tiltBar = NuiPicture.Create("bar", m_SolidRenderer, new Vector2(0f, 0f), boxTexture, UIDEPTH.H);
        tiltBar.parent = m_TouchContainer;
        tiltBar.horizontalAnchor = Nui.HorizontalAnchor.Right;

        m_TouchButton = NuiMultiButton.Create("button", m_BlendRenderer, new Vector2(55f, 0f), ToggleTextures, UIDEPTH.H);
        m_TouchButton.parent = tiltBar;
        m_TouchButton.upTouchOffset = new Nui.TouchOffset(20f, 20f, 20f, 550f);
        m_TouchButton.downTouchOffset = m_TouchButton.upTouchOffset;
        m_TouchButton.onTouchEnded += delegate(NuiButton a, CustomTouch b)
        {
            UIAudio.comp.Play(UIAudio.Clip.DefaultSelect);
            m_ControlType = Settings.ControlType.TouchButtons;
            RefreshRequired();
        };

        string touch = TextHandler.GetString("touchonlysteeringMess");
        tiltLabel = NuiFlowingText.Create("label", smallFontRenderer, new Vector2(120f, 50f), 570f, touch, 0.5f, Color.white, UIDEPTH.G);
        tiltLabel.parent = tiltBar;
        tiltLabel.horizontalAnchor = Nui.HorizontalAnchor.Right;
        tiltLabel.characterSpacing = -3f;
        tiltLabel.lineSpacingScale = 0.8f;
        tiltLabel.alignment = Nui.Alignment.Left;

        // TouchDrag

        m_TouchDragContainer = NuiContainer.Create("touchanddrag", new Vector2(0f, -260f));
        m_TouchDragContainer.parent = m_Container;

        tiltBar = NuiPicture.Create("bar", m_SolidRenderer, new Vector2(0f, 0f), boxTexture, UIDEPTH.H);
        tiltBar.parent = m_TouchDragContainer;
        tiltBar.horizontalAnchor = Nui.HorizontalAnchor.Right;

        m_TouchDragButton = NuiMultiButton.Create("button", m_BlendRenderer, new Vector2(55f, 0f), ToggleTextures, UIDEPTH.H);
        m_TouchDragButton.parent = tiltBar;
        m_TouchDragButton.upTouchOffset = new Nui.TouchOffset(20f, 20f, 20f, 550f);
        m_TouchDragButton.downTouchOffset = m_TouchDragButton.upTouchOffset;
        m_TouchDragButton.onTouchEnded += delegate(NuiButton a, CustomTouch b)
        {
            UIAudio.comp.Play(UIAudio.Clip.DefaultSelect);
            m_ControlType = Settings.ControlType.TouchAndDrag;
            RefreshRequired();
        };

        string touchAndDrag = TextHandler.GetString("touchdragsteeringMess");
        tiltLabel = NuiFlowingText.Create("label", smallFontRenderer, new Vector2(120f, 50f), 570f, touchAndDrag, 0.5f, Color.white, UIDEPTH.G);
        tiltLabel.parent = tiltBar;
        tiltLabel.horizontalAnchor = Nui.HorizontalAnchor.Right;
        tiltLabel.characterSpacing = -3f;
        tiltLabel.lineSpacingScale = 0.8f;
        tiltLabel.alignment = Nui.Alignment.Left;


        // Sensitivity

        m_TiltSensitivitySlider = new SettingsSlider();
        // Both sliders use the same position. Refresh shows at most one of them, so they never
        // overlap on screen.
        m_TiltSensitivitySlider.Create(m_Container, new Vector2(0f, -390f), TextHandler.GetString("tiltsensitivityMess"), m_BlendRenderer, m_SolidRenderer, m_StencilTextRenderer);

        m_TouchSensitivitySlider = new SettingsSlider();
        m_TouchSensitivitySlider.Create(m_Container, new Vector2(0f, -390f), TextHandler.GetString("touchdragsensitivityMess"), m_BlendRenderer, m_SolidRenderer, m_StencilTextRenderer);
    }

    private void Refresh()
    {
        // Index 0 shows the "on" texture. For example, Accelerometer gives the tilt toggle 0 and
        // the other two 1. The default branch covers TouchButtons and any other value, and it
        // lights the touch toggle.
        switch (m_ControlType)
        {
        case Settings.ControlType.Accelerometer:
            m_TouchDragButton.index = 1;
            m_TiltButton.index = 0;
            m_TouchButton.index = 1;
            break;
        case Settings.ControlType.TouchAndDrag:
            m_TouchDragButton.index = 0;
            m_TiltButton.index = 1;
            m_TouchButton.index = 1;
            break;
        default:
            m_TouchDragButton.index = 1;
            m_TiltButton.index = 1;
            m_TouchButton.index = 0;
            break;
        }

        // The active toggle is disabled, so tapping it again does nothing.
        m_TouchDragButton.disabled = m_ControlType == Settings.ControlType.TouchAndDrag;
        m_TiltButton.disabled = m_ControlType == Settings.ControlType.Accelerometer;
        m_TouchButton.disabled = m_ControlType == Settings.ControlType.TouchButtons;

        // The tilt slider shows only for Accelerometer and the touch slider only for TouchAndDrag.
        // With TouchButtons both are hidden.
        m_TiltSensitivitySlider.container.hiddenRecursive = !(m_ControlType == Settings.ControlType.Accelerometer);
        // Only a visible slider is refreshed from its stored value.
        if (!m_TiltSensitivitySlider.container.hidden)
        {
            m_TiltSensitivitySlider.Refresh();
        }

        m_TouchSensitivitySlider.container.hiddenRecursive = !(m_ControlType == Settings.ControlType.TouchAndDrag);
        if (!m_TouchSensitivitySlider.container.hidden)
        {
            m_TouchSensitivitySlider.Refresh();
        }
    }
}
