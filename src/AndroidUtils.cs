using UnityEngine;
using System;
using System.Globalization;

/// <summary>
/// Facts about the Android build, and the boot state that survives a restart of the app, kept in
/// the player prefs.
/// </summary>
public static class AndroidUtils
{
	const string LoadingStateKey = "AndroidUtils.LoadingState";
	const string SystemTimeKey = "AndroidUtils.SystemTime";
	const string RebootedKey = "AndroidUtils.HasRebooted";

	// The Google Play build: not Amazon, data built in.
	public static readonly bool isAmazonBuild = false;
	public static readonly bool isGameCircleReady = false;
	public static readonly bool downloadText = false;
	public static readonly bool includecalltoactioncode = true;
	public static readonly bool useStigRecommends = true;

	public static readonly string bundleName = "com.dravevia.tgssr";
	public static readonly string bundleVersionNum = "1.0.0";
	public static readonly int bundleVersionCode = 1;
	public static readonly int obbversion = 1;
	public static readonly string licenseKey = "LICENSE-KEY";

	/// <summary>
	/// Set when the boot goes straight to the splash scene, so that it skips the movie.
	/// </summary>
	public static bool skipPastMovie = false;

	public static int getLoadingStateFromPreferences()
	{
		return PlayerPrefs.GetInt(LoadingStateKey, 0);
	}

	public static void saveLoadingStateToPreferences(int state)
	{
		PlayerPrefs.SetInt(LoadingStateKey, state);
	}

	public static void saveSystemTimeToPreferences()
	{
		PlayerPrefs.SetString(SystemTimeKey, SecondsNow().ToString(CultureInfo.InvariantCulture));
	}

	/// <summary>
	/// Seconds since the splash last saved the system time, or 0 if it never did.
	/// </summary>
	public static double getTimeSinceLastBoot()
	{
		double saved;
		if (!double.TryParse(PlayerPrefs.GetString(SystemTimeKey, ""), NumberStyles.Float, CultureInfo.InvariantCulture, out saved))
		{
			return 0d;
		}
		return SecondsNow() - saved;
	}

	public static void saveHasRebootedToPreferences()
	{
		PlayerPrefs.SetInt(RebootedKey, 1);
	}

	/// <summary>
	/// A start that is not a quick restart clears the flag, so that it lasts only for the boot
	/// that set it.
	/// </summary>
	public static void clearHasRebootedFromPreferences()
	{
		PlayerPrefs.SetInt(RebootedKey, 0);
	}

	public static int getRebootState()
	{
		return PlayerPrefs.GetInt(RebootedKey, 0);
	}

	static double SecondsNow()
	{
		return (DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
	}

	/// <summary>
	/// The ISO currency code of a store price such as "$0.99", from its symbol; the device's
	/// region's currency when the price shows none.
	/// </summary>
	public static string GetCurrencyCode(string price)
	{
		string symbol = (price ?? "").Trim().TrimEnd("0123456789.,  ".ToCharArray()).TrimStart("0123456789.,  ".ToCharArray());
		if (symbol.Length > 0 && symbol != RegionInfo.CurrentRegion.CurrencySymbol)
		{
			foreach (CultureInfo culture in CultureInfo.GetCultures(CultureTypes.SpecificCultures))
			{
				RegionInfo region = new RegionInfo(culture.Name);
				if (region.CurrencySymbol == symbol || region.ISOCurrencySymbol == symbol)
				{
					return region.ISOCurrencySymbol;
				}
			}
		}
		return RegionInfo.CurrentRegion.ISOCurrencySymbol;
	}

	/// <summary>
	/// The price's amount written with two decimals and its currency symbol, as the store page
	/// shows it.
	/// </summary>
	public static string FormatPrice(string price)
	{
		string code = GetCurrencyCode(price);
		string digits = "";
		foreach (char c in price ?? "")
		{
			if (char.IsDigit(c) || c == '.' || c == ',')
			{
				digits += c == ',' ? '.' : c;
			}
		}
		decimal amount;
		if (!decimal.TryParse(digits, NumberStyles.Number, CultureInfo.InvariantCulture, out amount))
		{
			return price;
		}
		foreach (CultureInfo culture in CultureInfo.GetCultures(CultureTypes.SpecificCultures))
		{
			if (new RegionInfo(culture.Name).ISOCurrencySymbol == code)
			{
				return amount.ToString("C2", culture);
			}
		}
		return amount.ToString("F2", CultureInfo.InvariantCulture) + " " + code;
	}
}
