/*
 * Reads the default Java locale through Unity's Android JNI wrappers. It returns Traditional only
 * when the ISO3 country code is TWN and Simplified otherwise, so Unknown is never returned. The
 * using blocks dispose the Java wrappers after the lookups are logged.
 */
using UnityEngine;

public static class Chinese
{
	public enum Variant
	{
		Unknown = 0,
		Simplified,
		Traditional,
	}
	public static Variant GetVariant()
	{
		using (AndroidJavaClass cls_Locale = new AndroidJavaClass("java.util.Locale"))
		{
			using (AndroidJavaObject obj_Locale = cls_Locale.CallStatic<AndroidJavaObject>("getDefault"))
			{
				Debug.Log("current lang = " + obj_Locale.Call<string>("getDisplayLanguage"));
				Debug.Log("current variant = " + obj_Locale.Call<string>("getDisplayVariant"));
				Debug.Log("current iso = " + obj_Locale.Call<string>("getISO3Country"));
				string country = string.Empty;
				country = obj_Locale.Call<string>("getISO3Country");
				if (country.Equals("TWN"))
				{
					return Variant.Traditional;
				}
			}
		}
		return Variant.Simplified;
	}
}
