/*
 * Draws the settings title and a column of five selection buttons, and reports each click by its
 * index through onButtonClicked. The owner sets selectedButton to mark the active entry. The
 * setter only raises a refresh flag, and Update applies it on the next frame by giving the
 * selected button the second texture row and disabling it. Start loads the localized strings
 * before Create because Create reads them for the title and the labels.
 */
using UnityEngine;
using Dravevia;

public class SettingsMenuMainButtons : MonoBehaviour
{
    public NuiControlRenderer m_BlendRenderer;
    public NuiControlRenderer m_StencilTextRenderer;
    
    private NuiRoot m_Root;
    private NuiContainer m_Container;

    private NuiText m_Title;
    private NuiContainer m_ElementsContainer;

    private Element[] m_Elements;

    public delegate void EventHandler(int index);
    /// <summary>
    /// Starts with an empty handler, so ButtonClicked can invoke it when nothing has subscribed.
    /// </summary>
    public event EventHandler onButtonClicked = delegate(int a) {};
    
    /// <summary>
    /// Index of the selected entry. It defaults to 0, which matches SettingsMenu starting on
    /// sub-menu 0.
    /// </summary>
    private int m_CurrentElement;
    /// <summary>
    /// Starts true so the first Update draws the buttons.
    /// </summary>
    private bool m_RefreshRequired = true;
    
    private static readonly int NUM_ELEMENTS = 5;

    private string SETTINGS;
    private string CONTROLS;
    private string SOUND;
    private string STATS;
    private string CREDITS;
    private string NOTICES;

    public int selectedButton
    {
        set
        {
            // Setting the same value again leaves the refresh flag untouched, so no redraw
            // happens.
            if (m_CurrentElement != value)
            {
                m_CurrentElement = value;
                m_RefreshRequired = true;
            }
        }
    }

    #region Unity

    protected virtual void Start()
    {
        SETTINGS = TextHandler.GetString("settingsMess");
        CONTROLS = TextHandler.GetString("controlsMess");
        SOUND = TextHandler.GetString("soundMess");
        STATS = TextHandler.GetString("statsMess");
        CREDITS = TextHandler.GetString("creditsMess");
        NOTICES = TextHandler.GetString("noticesMess");

        m_Root = NuiRoot.Create("main buttons", transform);

        m_Container = NuiContainer.Create("container", new Vector2(-370f, 250f));
        m_Container.parent = m_Root;

        Create();

        m_Root.hiddenRecursive = true;
    }
    
    protected virtual void Update()
    {
        if (m_RefreshRequired)
        {
            Refresh();
            m_RefreshRequired = false;
        }
    }

    #endregion

    public virtual void Open()
    {
        m_Root.hiddenRecursive = false;
        // Forces a redraw on every open, even when the selection has not changed.
        m_RefreshRequired = true;
    }

    public virtual void Close()
    {
        m_Root.hiddenRecursive = true;
    }

    private void Create()
    {
        m_Title = NuiText.Create("title", m_StencilTextRenderer, new Vector2(0f, 0f), SETTINGS, 0.4f, Color.white, UIDEPTH.G);
        m_Title.parent = m_Container;
        m_Title.spacing = 0f;

        m_ElementsContainer = NuiContainer.Create("elements container", new Vector2(0f, -100f));
        m_ElementsContainer.parent = m_Container;

        m_Elements = new Element[NUM_ELEMENTS];

        for (int index = 0; index < NUM_ELEMENTS; index++)
        {
            Element element = CreateElement(index);
            m_Elements[index] = element;
        }
    }

    private void Refresh()
    {
        for (int index = 0; index < NUM_ELEMENTS; index++)
        {
            Element element = m_Elements[index];
            RefreshElement(element, index);
        }
    }

    private Element CreateElement(int index)
    {
        float x = 0f;
        // Rows step down 110 units each. Index 4 sits at y = -440 inside the elements container,
        // which itself sits 100 below the title.
        float y = -110f * index;

        Element element = new Element();

        // Row 0 is green and row 1 is yellow; RefreshElement picks the row through button.index.
        string[,] textures = 
        {
            { "ButtonGreen_544x192_Normal.png", "ButtonGreen_544x192_Pressed.png", "ButtonGreen_544x192_Normal.png" },
            { "ButtonYellow_544x192_Normal.png", "ButtonYellow_544x192_Pressed.png", "ButtonYellow_544x192_Normal.png" }
        };

        element.button = NuiMultiButton.Create("button", m_BlendRenderer, new Vector2(x, y), textures, UIDEPTH.H);
        element.button.parent = m_ElementsContainer;
        // index is this method's parameter, so each button's handler keeps its own row number.
        element.button.onTouchEnded += delegate(NuiButton sender, CustomTouch touch)
        {
            UIAudio.comp.Play(UIAudio.Clip.DefaultSelect);
            ButtonClicked(index);
        };

        // This label order must match SettingsMenu's sub-menu array, because the clicked index is
        // used there directly.
        string[] labels = 
        {
            CONTROLS,
            SOUND,
            STATS,
            CREDITS,
            NOTICES
        };

        element.buttonLabel = NuiText.Create("label", m_StencilTextRenderer, new Vector2(0f, 20f), labels[index], 0.45f, Color.white, UIDEPTH.G);
        element.buttonLabel.horizontalAnchor = Nui.HorizontalAnchor.Center;
        element.buttonLabel.parent = element.button;

        return element;
    }

    private void RefreshElement(Element e, int index)
    {
        // The selected entry shows yellow and is disabled so it cannot be clicked again. Every
        // other entry shows green and stays active.
        if (m_CurrentElement == index)
        {
            e.button.index = 1;
            e.button.disabled = true;
        }
        else
        {
            e.button.index = 0;
            e.button.disabled = false;
        }
    }

    private void ButtonClicked(int index)
    {
        onButtonClicked(index);
    }

    private class Element
    {
        public NuiMultiButton button;

        public NuiText buttonLabel;
    }
}
