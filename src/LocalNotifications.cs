using UnityEngine;

/// <summary>
/// Awake sets the instance so that MainMenu.Start can find it.
/// </summary>
public class LocalNotifications : MonoBehaviour
{
    static LocalNotifications m_Instance;
    public static LocalNotifications instance
    {
        get { return m_Instance; }
    }


    void Awake()
    {
        m_Instance = this;
    }


	// Use this for initialization
	void Start ()
    {
	}


    /// <summary>
    /// Empty body: calls to create or cancel notifications do nothing in this class.
    /// </summary>
    public void CreateNew(int secondsFromNow, string alertText)
    {
    }


    public void CancelAll()
    {
    }
}
