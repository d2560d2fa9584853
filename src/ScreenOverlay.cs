/*
 * Shows a full-screen tinted picture whose visibility, depth, colour and camera depth are set
 * through write-only properties. Each setter stores its value and, only if the value changed,
 * flags a refresh and enables the component. The next Update applies everything at once, and
 * Refresh then disables the component so Update stops running until another change arrives.
 */
using UnityEngine;


/// <summary>
/// Full-screen tinted overlay
/// </summary>
public class ScreenOverlay : MonoBehaviour
{
    protected NuiRoot m_Root;

    private NuiPicture m_Picture;

    public NuiControlRenderer m_Renderer;
    
    private Camera m_Camera;
    
    /// <summary>
    /// Starts true so the first Update applies the initial hidden state.
    /// </summary>
    private bool m_RefreshRequired = true;

    private bool m_Hidden = true;

    public static readonly float DefaultDepth = Dravevia.UIDEPTH.J;

    private float m_Depth = DefaultDepth;

    public static readonly Color DefaultColour = new Color(0, 0, 0, 0.65F);

    private Color m_Colour = DefaultColour;

    public static readonly int DefaultCameraDepth = 70;

    private int m_CameraDepth = DefaultCameraDepth;

    
    public NuiRoot root
    {
        get
        {
            return m_Root;
        }
    }

    
    public bool hidden
    {
        set
        {
            if (m_Hidden != value)
            {
                m_Hidden = value;

                RefreshRequired();
            }
        }
    }
    

    public float depth
    {
        set
        {
            if (m_Depth != value)
            {
                m_Depth = value;

                RefreshRequired();
            }
        }
    }
    

    public Color colour
    {
        set
        {
            if (m_Colour != value)
            {
                m_Colour = value;

                RefreshRequired();
            }
        }
    }


    public int cameraDepth
    {
        set
        {
            if (m_CameraDepth != value)
            {
                m_CameraDepth = value;

                RefreshRequired();
            }
        }
    }

    /// <summary>
    /// Holds all four settings so currentState can save the overlay and restore it later.
    /// </summary>
    public struct State
    {
        public float depth;

        public int cameraDepth;
        
        public Color colour;

        public bool hidden;
    }

    
    public State currentState
    {
        get
        {
            return new State()
            {
                cameraDepth = m_CameraDepth,
                colour = m_Colour,
                depth = m_Depth,
                hidden = m_Hidden
            };
        }
        // Restores through the property setters, so only values that differ trigger a refresh.
        set
        {
            cameraDepth = value.cameraDepth;
            colour = value.colour;
            depth = value.depth;
            hidden = value.hidden;
        }
    }

    void Start()
    {
        m_Root = NuiRoot.Create("screen overlay root", transform);

        m_Picture = NuiPicture.Create("overlay", m_Renderer, Vector2.zero, null, m_Depth);
        m_Picture.parent = m_Root;
        // Covers a fixed 1366 by 768 area.
        m_Picture.size = new Vector2(1366, 768);

        m_Camera = m_Renderer.renderingCamera.camera;
    }

    void Update()
    {
        if (m_RefreshRequired)
        {
            Refresh();

            m_RefreshRequired = false;
        }        
    }
    
    private void Refresh()
    {
        m_Root.hiddenRecursive = m_Hidden;

        // Depth, colour and camera depth are pushed only while visible. Changes made while hidden
        // stay in the fields and are applied when unhiding, because the hidden setter also flags a
        // refresh.
        if (m_Hidden == false)
        {
            m_Picture.depth = m_Depth;

            m_Picture.colour = m_Colour;

            m_Camera.depth = m_CameraDepth;
        }

        // Disabling the component stops Update calls until RefreshRequired turns it back on.
        enabled = false;  
    }


    private void RefreshRequired()
    {
        m_RefreshRequired = true;

        enabled = true;
    }
}
