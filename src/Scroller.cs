/*
 * Scrolls a camera vertically by turning touch drags into a scrolling speed, which a per-frame
 * coroutine applies to the camera's local y. Touch moves set the speed, while a stationary touch
 * or the end of a touch zeroes it. The coroutine runs from Enable until Disable, and the camera
 * moves only within the bounds set through minScrollingCameraY and maxScrollingCameraY.
 */
using System;
using System.Collections;
using UnityEngine;


/// <summary>
/// Scrolls a camera vertically by touch
/// </summary>
public class Scroller : MonoBehaviour
{
    protected NuiRoot m_Root;

    public Camera m_Camera;

    private Transform m_CameraTransform;

    public Rect m_Rect;
    
    public NuiControlRenderer m_Renderer;

    private NuiTouchArea m_TouchArea;

    private float m_Factor;

    private float m_SwipeFactor = 90f;

    /// <summary>
    /// Scrolling speed in local units per second. It keeps its last value between move events until
    /// a stationary, ended or aborted touch zeroes it.
    /// </summary>
    private float m_ScrollingCameraDelta;

    private float m_ScrollingCameraDeltaAmount = 300f;

    /// <summary>
    /// Both bounds default to 0. Movement needs the new y strictly between them, so nothing scrolls
    /// until min is set below max.
    /// </summary>
    private float m_MaxScrollingCameraY;

    private float m_MinScrollingCameraY;

    private float m_FactorThreshold = 0.5f;

    public event Action onTouchStarted = delegate { };

    public event Action onTouchEnded = delegate { };

    public event Action onScrolling = delegate { };

    
    public NuiRoot root
    {
        get
        {
            return m_Root;
        }
    }


    public float maxScrollingCameraY
    {
        set
        {
            m_MaxScrollingCameraY = value;
        }
    }

    
    public float minScrollingCameraY
    {
        set
        {
            m_MinScrollingCameraY = value;
        }
    }

    void Awake()
    {
        m_Root = NuiRoot.Create("scroller root", transform);

        // m_Camera must be assigned before Awake, as its transform is cached here.
        m_CameraTransform = m_Camera.transform;

        CreateTouchArea();

        m_TouchArea.disabled = true;
    }

    void Start()
    {
        
    }

    public void Enable ( bool resetCamera = true )
    {
        if (m_TouchArea != null)
        {
            m_TouchArea.disabled = false;
        }

        if ( resetCamera )
        {
            ResetCamera();
        }

        // Started by name so that Disable can stop it with StopCoroutine by the same name.
        StartCoroutine("PositionCamera");
    }

    public void Disable()
    {
        if (m_TouchArea != null)
        {
            m_TouchArea.disabled = true;
        }

        StopCoroutine("PositionCamera");
    }

    private void ResetCamera()
    {
        Vector3 p = m_CameraTransform.localPosition;

        p.y = 0f;

        m_CameraTransform.localPosition = p;
    }

    private IEnumerator PositionCamera()
    {
        while (true)
        {
            Vector3 p = m_CameraTransform.localPosition;

            float offset = Time.deltaTime * m_ScrollingCameraDelta;

            // A step that would reach or pass a bound is dropped whole rather than clamped, so the
            // camera halts short of the limit.
            if ((p.y + offset < m_MaxScrollingCameraY) && (p.y + offset > m_MinScrollingCameraY))
            {
                p.y += offset;

                m_CameraTransform.localPosition = p;
            }

            yield return null;
        }
    }

    private void CreateTouchArea ()
    {
        m_TouchArea = NuiTouchArea.Create("touch area", m_Renderer, m_Rect.center, new Vector2(m_Rect.width, m_Rect.height));

        m_TouchArea.parent = m_Root;
        m_TouchArea.horizontalAnchor = Nui.HorizontalAnchor.Center;
        m_TouchArea.verticalAnchor = Nui.VerticalAnchor.Middle;

        m_TouchArea.onTouchBegan += delegate ( NuiTouchArea a, CustomTouch b )
        {
            SwipeStarted();
        };

        m_TouchArea.onTouchMoved += delegate(NuiTouchArea sender, CustomTouch touch)
        {
            // A drag of dy gives a factor of 90 * dy * 1.5 = 135 * dy. For dy = 2 the factor is
            // 270 and the speed is -300 * 270 = -81000, about -1350 per frame at 60 fps; the
            // speed's sign is opposite to the drag.
            m_Factor = m_SwipeFactor * touch.deltaPosition.y;

            m_Factor *= 1.5f;

            // A drag with |factor| at or below 0.5 (|dy| up to about 0.0037) leaves the previous
            // speed in place.
            if ( Mathf.Abs ( m_Factor ) > m_FactorThreshold )
            {
                m_ScrollingCameraDelta = -m_ScrollingCameraDeltaAmount * m_Factor;

                onScrolling();
            }
        };

        // Holding a finger still stops the camera at once.
        m_TouchArea.onTouchNotMoved += delegate(NuiTouchArea a, CustomTouch b)
        {
            m_Factor = 0f;

            m_ScrollingCameraDelta = 0f;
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

    private void SwipeStarted()
    {
        m_Factor = 0f;

        onTouchStarted();
    }

    private void SwipeEnded()
    {
        m_Factor = 0f;

        m_ScrollingCameraDelta = 0f;

        onTouchEnded();
    }
}
