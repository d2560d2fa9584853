// Stands in for the Google Play downloader plugin (licence check and expansion-file download). The
// licence is always refused and nothing reads that verdict. The expansion folder is
// <data folder>/obb; FetchOBB puts the main OBB there on a later frame, as the store's download
// would: a zip holding StuntsAssetBundle.unity3d, itself an empty zip bundle of text assets.
using System.IO;
using System.IO.Compression;
using StandIn;

public static class GooglePlayDownloader
{
	const string PackageName = "com.dravevia.tgssr";

	static int s_ObbVersion;
#pragma warning disable 414 // the key and the verdict are kept, never read
	static string s_LicenseKey;
	static string s_LicenseVerdict;
#pragma warning restore 414

	public static void setLicenseString(string licenseKey)
	{
		s_LicenseKey = licenseKey;
	}

	public static void bootLicenseService()
	{
		s_LicenseVerdict = "not licensed";
	}

	public static void setObbVersion(int version)
	{
		s_ObbVersion = version;
	}

	public static bool RunningOnAndroid()
	{
		return true;
	}

	public static string GetExpansionFilePath()
	{
		return Directory.CreateDirectory(Path.Combine(Plugin.DataFolder, "obb")).FullName;
	}

	public static string GetMainOBBPath(string expansionFilePath)
	{
		if (expansionFilePath == null)
		{
			return null;
		}
		string[] found = Directory.GetFiles(expansionFilePath, "main." + s_ObbVersion + ".*.obb");
		return found.Length > 0 ? found[0] : null;
	}

	public static void FetchOBB()
	{
		string path = Path.Combine(GetExpansionFilePath(), "main." + s_ObbVersion + "." + PackageName + ".obb");
		Plugin.Later(() =>
		{
			using (ZipArchive obb = ZipFile.Open(path, ZipArchiveMode.Create))
			using (Stream entry = obb.CreateEntry("StuntsAssetBundle.unity3d").Open())
			using (ZipArchive bundle = new ZipArchive(entry, ZipArchiveMode.Create))
			{
			}
		});
	}
}
