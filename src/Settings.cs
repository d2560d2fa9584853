/*
 * Holds the control scheme, accelerometer and touch sensitivity, and music and sfx volumes in one
 * component exposed through the static comp. Awake sets comp to the most recently awakened
 * instance. Volume setters raise a change event only when the value differs, while the other
 * setters store silently.
 */
using UnityEngine;


/// <summary>
/// Handles variables stored in player preferences
/// </summary>
public class Settings : MonoBehaviour
{
    /// <summary>
    /// Available control schemes
    /// </summary>
    public enum ControlType
    {
        Accelerometer,

        TouchButtons,

        TouchAndDrag
    }

    /// <summary>
    /// Event handler "delegate"
    /// </summary>
    public delegate void EventHandler();

    public static readonly ControlType DefaultControlType = ControlType.Accelerometer;

    private ControlType m_ControlType = DefaultControlType;

    public static readonly float DefaultAccelerometerSensitivity = 0.5f;

    private float m_AccelerometerSensitivity = DefaultAccelerometerSensitivity;

    public static readonly float DefaultTouchSensitivity = 0.5f;

    private float m_TouchSensitivity = DefaultTouchSensitivity;

    public static readonly float DefaultMusicVolume = 0.5f;

    private float m_MusicVolume = DefaultMusicVolume;

    public static readonly float DefaultSfxVolume = 0.5f;

    private float m_SfxVolume = DefaultSfxVolume;

    /// <summary>
    /// Events start with an empty delegate so the setters can raise them when nothing is
    /// subscribed.
    /// </summary>
    public event EventHandler onMusicVolumeChanged = delegate { };

    public event EventHandler onSfxVolumeChanged = delegate { };

    private static Settings m_Component;

    
    /// <summary>
    /// Null until some instance's Awake has run.
    /// </summary>
    public static Settings comp
    {
        get
        {
            return m_Component;
        }
    }

    
    public ControlType controlType
    {
        get
        {
            return m_ControlType;
        }
        set
        {
            m_ControlType = value;
        }
    }

    
    public float accelerometerSensitivity
    {
        get
        {
            return m_AccelerometerSensitivity;
        }
        set
        {
            m_AccelerometerSensitivity = value;
        }
    }

    
    public float touchSensitivity
    {
        get
        {
            return m_TouchSensitivity;
        }
        set
        {
            m_TouchSensitivity = value;
        }
    }

    
    public float musicVolume
    {
        get
        {
            return m_MusicVolume;
        }
        set
        {
            // Exact float comparison, so setting the same value again raises no event and
            // listeners are not notified twice.
            if (m_MusicVolume != value)
            {
                m_MusicVolume = value;

                onMusicVolumeChanged();
            }
        }
    }

    
    public float sfxVolume
    {
        get
        {
            return m_SfxVolume;
        }
        set
        {
            if (m_SfxVolume != value)
            {
                m_SfxVolume = value;

                onSfxVolumeChanged();
            }
        }
    }

    protected virtual void Awake()
    {
        // A later instance replaces an earlier one as comp.
        m_Component = this;
    }
}
