using UnityEngine;
using System.Runtime.InteropServices;

public class MoreFromTheEVLEDEX : MonoBehaviour
{
	private static MoreFromTheEVLEDEX m_Instance;
	
	public static MoreFromTheEVLEDEX instance
	{
		get { return m_Instance; }
	}

	/// <summary>
	/// Native call that is only bound in iOS builds. ShowMoreFromEVLEDEX makes the call only on
	/// IPhonePlayer.
	/// </summary>
	[DllImport ("__Internal")]
	private static extern void MFBBCShow(int loc);
	
	void Awake()
	{
		m_Instance = this;
	}
	
	// Use this for initialization
	void Start()
	{

	}
	
	void OnDestroy()
	{
		m_Instance = null;
	}

	/// <summary>
	/// Records analytics and shows the native panel. NoGameEndOnApplicationPause is called first
	/// because the player may leave the app.
	/// </summary>
	public void Show()
	{
		Game.comp.analytics.NoGameEndOnApplicationPause();
		Game.comp.analytics.AccessMoreFromTheEVLEDEX(string.Empty);
		ShowMoreFromEVLEDEX(0);
	}
	
	private static void ShowMoreFromEVLEDEX ( int loc )
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			MFBBCShow(loc);
		}
	}
}
