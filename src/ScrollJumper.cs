/*
 * Records the vertical screen position where a touch begins inside a fixed rectangle, then raises
 * onTouchStarted. When the touch ends or is aborted, the position resets to 0 and onTouchEnded is
 * raised. The touch area is built disabled in Awake and responds only between Enable and Disable.
 */
using System;
using UnityEngine;


/// <summary>
/// Touch area that records where a swipe started
/// </summary>
public class ScrollJumper : MonoBehaviour
{
    protected NuiRoot m_Root;
    
    public NuiControlRenderer m_Renderer;

    public Rect m_Rect;

    private NuiTouchArea m_TouchArea;

    private float m_Posy;

    /// <summary>
    /// Both events start with an empty delegate so they can be raised with no subscribers.
    /// </summary>
    public event Action onTouchStarted = delegate { };

    public event Action onTouchEnded = delegate { };

    
    public NuiRoot root
    {
        get
        {
            return m_Root;
        }
    }
    

    void Awake()
    {
        m_Root = NuiRoot.Create("scrolljumper root", transform);

        CreateTouchArea();

        // Touches register only after Enable is called.
        m_TouchArea.disabled = true;
    }

    void Start()
    {
        
    }

    public void Enable()
    {
        if (m_TouchArea != null)
        {
            m_TouchArea.disabled = false;
        }
    }

    public void Disable()
    {
        if (m_TouchArea != null)
        {
            m_TouchArea.disabled = true;
        }
    }

    /// <summary>
    /// Returns 0 while no touch is active or after a touch ends.
    /// </summary>
    public float GetPosY()
    {
        return m_Posy;
    }

    private void CreateTouchArea()
    {
        // m_Rect must be set before Awake, since the area's centre and size are taken from it
        // here.
        m_TouchArea = NuiTouchArea.Create("touch area", m_Renderer, m_Rect.center, new Vector2(m_Rect.width, m_Rect.height));

        m_TouchArea.parent = m_Root;
        m_TouchArea.horizontalAnchor = Nui.HorizontalAnchor.Center;
        m_TouchArea.verticalAnchor = Nui.VerticalAnchor.Middle;

        m_TouchArea.onTouchBegan += delegate(NuiTouchArea sender, CustomTouch touch)
        {
            SwipeStarted(touch.position.y);
        };

        m_TouchArea.onTouchAborted += delegate(NuiTouchArea a, CustomTouch b)
        {
            SwipeEnded();
        };

        m_TouchArea.onTouchEnded += delegate(NuiTouchArea a, CustomTouch b)
        {
            SwipeEnded();
        };
    }

    private void SwipeStarted(float posy)
    {
        m_Posy = posy;

        onTouchStarted();
    }

    private void SwipeEnded()
    {
        m_Posy = 0f;

        onTouchEnded();
    }
}
