/*
 * Keeps static handles to the last started instance and its GameObject, so other code can look up
 * audio clips by name without holding a reference.
 */
using UnityEngine;

public class AddOnAudio : MonoBehaviour
{
    private static AddOnAudio m_Component;

    public AudioClip[] clips;

    private static GameObject m_GameObject = null;

    public static GameObject go
    {
        get { return m_GameObject; }
    }

    public static AddOnAudio comp
    {
        get { return m_Component; }
    }
    
    // Use this for initialization
    void Start()
    {
        m_GameObject = gameObject;
        m_Component = this;
    }

    protected virtual void OnDestroy()
    {
        m_GameObject = null;
    }

    /// <summary>
    /// Scans clips in order and returns the first whose name matches clipName exactly, comparing
    /// case-sensitively; returns null when none matches.
    /// </summary>
    public AudioClip getClipByName(string clipName)
    {
        for (int i = 0; i < clips.Length; i++)
        {
            if (clips[i].name == clipName)
            {
                return clips[i];
            }
        }
        return null;
    }
}
