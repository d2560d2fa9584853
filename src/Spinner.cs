public static class Spinner
{
	public static void Show()
	{
		Dev.Log("Showing native activity indicator");

#if UNITY_ANDROID
		EtceteraAndroid.showProgressDialog(string.Empty, "Loading");
#endif
	}
	
	public static void ShowBezeled(string label)
	{
		Dev.Log("Showing native activity indicator");
	}
	
	public static void Hide()
	{
		Dev.Log("Hiding native activity indicator");
		
#if UNITY_ANDROID
		EtceteraAndroid.hideProgressDialog();
#endif
	}
}
