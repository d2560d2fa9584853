/*
 * Shares this component's GameObject through static go, set on Start and cleared to null when
 * destroyed.
 */
using UnityEngine;

public class EngineAudio : MonoBehaviour
{
    private static GameObject m_GameObject = null;

    public  static GameObject go
    {
        get { return m_GameObject; }
    }

	void Start () 
	{
        m_GameObject = gameObject;
	}
    
    protected virtual void OnDestroy()
    {
        m_GameObject = null;
    }
}
