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
    /// No notification service on this build: creating or cancelling notifications is only logged.
    /// </summary>
    public void CreateNew(int secondsFromNow, string alertText)
    {
        Dev.Log("LocalNotifications: in {0} s: {1}", secondsFromNow, alertText);
    }


    public void CancelAll()
    {
        Dev.Log("LocalNotifications: all cancelled");
    }
}
