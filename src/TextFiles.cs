/*
 * Loads the game's text and object data as an ObjectListAsset, preferring a versioned download and
 * falling back to the built-in asset, then passes each named TextAsset to its parser. Start must
 * run first to build the URL roots and PlayerPrefs keys from the built-in asset's name.
 * WaitUntilReady then starts a download and polls until OnDownloadCompleted, or the no-download
 * path, sets m_ObjectListAssetToUse; ParseAll reads only from that field. A failed request for a
 * non-zero version is retried with the last version that succeeded, and requested and downloaded
 * version numbers persist in PlayerPrefs between runs.
 */
using UnityEngine;

///<summary>
/// The top-level script for loading and parsing text/object assets
///
/// 1. Try to download AssetBundle containing text/object assets based on version from PlayerPrefs (starting from 0)
/// 2. If downloading text fails then try built-in version of assets
/// 3. Parse text/asset files
///</summary>
public class TextFiles : MonoBehaviour
{
  public ObjectListAsset m_iOS;
  public ObjectListAsset m_Android;

  ObjectListAsset m_ObjectListAsset;
  /// <summary>
  /// Stays null until a download result or the built-in path picks a source, and WaitUntilReady
  /// spins on that null.
  /// </summary>
  ObjectListAsset m_ObjectListAssetToUse;
  string m_DataVersion;

  /// <summary>
  /// Incremented in AttemptDownload before each request, so OnDownloadCompleted sees 1 for the
  /// first result and 2 after a retry.
  /// </summary>
  int  m_DownloadCount;

  string AssetName;
  string AssetBundleName;
  string S3BucketUrl;
  string DevUrlRoot;
  string CloudBucketUrl;
  string ReleaseUrlRoot;
  string PrefsKey_LastRequested;
  string PrefsKey_LastDownloaded;

  public string dataVersion { get { return m_DataVersion; } }
  public string prefsKey_LastRequested { get { return PrefsKey_LastRequested; } }
  public string prefsKey_LastDownloaded { get { return PrefsKey_LastDownloaded; } }

  void Start()
  {
    m_ObjectListAsset = m_Android;
    AssetName = m_ObjectListAsset.name;
    AssetBundleName = AssetName + ".unity3d";

    // The URL layout is root + "Data/android/" + asset name + "/dev/" or "/release/";
    // WaitUntilReady appends the bundle file name.
    string dataPath = "Data/";
    string platformString = "android/";

	S3BucketUrl = "https://data.example/stunts-development/";
    DevUrlRoot = S3BucketUrl + dataPath + platformString + AssetName + "/dev/";

	CloudBucketUrl = "https://cdn.example/";
    ReleaseUrlRoot = CloudBucketUrl + dataPath + platformString + AssetName + "/release/";

    PrefsKey_LastRequested = "TextFiles." + AssetName + ".LastVersionRequested";
    PrefsKey_LastDownloaded = "TextFiles." + AssetName + ".LastVersionDownloaded";

    Dev.Log("TextFiles: AssetName = {0}", AssetName);
    Dev.Log("TextFiles: AssetBundleName = {0}", AssetBundleName);
    Dev.Log("TextFiles: DevUrlRoot = {0}", DevUrlRoot);
    Dev.Log("TextFiles: ReleaseUrlRoot = {0}", ReleaseUrlRoot);
  }

  //-----------------------------------------------------------------------------
  // Load
  //-----------------------------------------------------------------------------
  T LoadFromAssetBundle<T>(AssetBundle assetBundle, string assetName) where T : Object
  {
    return assetBundle.Load (assetName, typeof(T)) as T;
  }

  ObjectListAsset LoadAsset(AssetBundleDownload download, string assetName)
  {
    Dev.Log("LoadAsset: " + assetName);

    return LoadFromAssetBundle<ObjectListAsset> (download.assetBundle, assetName);
  }

  void OnDownloadCompleted(Downloader.DownloadInfo info, AssetBundleDownload download)
  {
    int    version = info.m_Version;
    string url     = info.m_Url;
    string error   = info.m_WWW.error;
    string assetName = AssetName;

    Dev.Log(string.Format("count={0}, version={1}, error={2}",
        m_DownloadCount, version, error == null ? "NONE" : error));

    // A missing bundle after the first attempt means the retry also failed, so the built-in data
    // is used.
    if (download.assetBundle == null && m_DownloadCount > 1)
    {
      m_ObjectListAssetToUse = m_ObjectListAsset;

      Dev.Log("Using built-in data");
    }
    else if (error == null && download.assetBundle != null)
    {
      Dev.Log("Setting PrefsKey_LastDownloaded to {0}", version);

      // Recorded so that a later failed request for a newer version can fall back to this one.
      PlayerPrefs.SetInt(PrefsKey_LastDownloaded, version);

      m_ObjectListAssetToUse = LoadAsset(download, assetName);
    }
    else if (version == 0)
    {
      // A failed request for version 0 has no earlier version to fall back on.
      m_ObjectListAssetToUse = m_ObjectListAsset;

      Dev.Log("Using built-in data");
    }
    else
    {
      Dev.Log("Attempting to download previous data from cache/web");

      // Example: if a request for version 5 fails and the last success was 3, the same URL is
      // requested again with version 3; with no success recorded, the retry uses 0.
      version = PlayerPrefs.GetInt(PrefsKey_LastDownloaded, 0);

      AttemptDownload(url, version);
    }
  }

  void AttemptDownload(string url, int version)
  {
    Dev.Log("AttemptDownload url={0} version={1}", url, version);

    m_DownloadCount++;

    AssetBundleDownload download = Game.comp.downloadManager.StartAssetBundleDownload(url, version);

    // The lambda captures download so the handler can read the bundle this particular request
    // produced.
    download.onDownloadCompleted += (Downloader.DownloadInfo info) =>
    {
      OnDownloadCompleted(info, download);
    };
  }

  string UrlRoot()
  {
    return Debug.isDebugBuild ? DevUrlRoot : ReleaseUrlRoot;
  }

  public System.Collections.IEnumerator WaitUntilReady()
  {
    Spinner.Show();

    string url = UrlRoot() + AssetBundleName;
    Dev.Log("TextFiles URL = {0}", url);

    int version = 0;

    if (PlayerPrefs.HasKey(PrefsKey_LastRequested))
    {
      // If a previous download was attempted then try that one first
      int lastVersionRequested = PlayerPrefs.GetInt(PrefsKey_LastRequested);

      Dev.Log("PrefsKey_LastRequested found, value={0}", lastVersionRequested);

      // Example: a stored value of 3 leads to a request for version 4; with no key, the request is
      // for version 0.
      version = lastVersionRequested + 1;
    }
    else
    {
      Dev.Log("PrefsKey_LastRequested not found");
    }

    Dev.Log("Setting PrefsKey_LastRequested to {0}", version);

    // Saved before the download starts, so the next run asks for one higher whether or not this
    // request succeeds.
    PlayerPrefs.SetInt(PrefsKey_LastRequested, version);

    if (AndroidUtils.downloadText)
    {
      AttemptDownload(url, version);
    }
    else
    {
      // With downloads turned off, the built-in asset is chosen and the loop below exits on its
      // first check.
      m_ObjectListAssetToUse = m_ObjectListAsset;
    }

    // Wait here until OnDownloadCompleted received
    while (m_ObjectListAssetToUse == null)
    {
      // Yields one frame per check, so the caller resumes only after a data source has been set.
      yield return null;
    }

    Spinner.Hide();
  }

  //-----------------------------------------------------------------------------
  // Parse
  //-----------------------------------------------------------------------------
  public void ParseAll()
  {
    ObjectListAsset tfa = m_ObjectListAssetToUse;

    TextAsset ta = tfa.GetObject<TextAsset>("config");

    Dravevia.ConfigHandler.Init(ta);

    System.String systemLanguage = Game.systemLanguage;
    AlternateFontAsset alternateFontAsset = AlternateFonts.instance.Find(Game.systemLanguage);

    // Without an alternate font for the system language, the default "TGtext" table is used.
    // Otherwise the table named by the font's definitions is loaded, and NuiText.globalScale takes
    // the font's scale.
    if (alternateFontAsset == null)
    {
      ta = tfa.GetObject<TextAsset>("TGtext");
    }
    else
    {
      // used for localisation
      string alternateTextAssetName = alternateFontAsset.definitions.name;
      float  scale                  = alternateFontAsset.scale;

      Dev.Log("Using AlternateFontAsset {0} with scale {1}", alternateTextAssetName, scale);

      ta = tfa.GetObject<TextAsset>(alternateTextAssetName);

      NuiText.globalScale = scale;
    }

    Dravevia.TextHandler.SetUpTextFile(ta, systemLanguage);

    ta = tfa.GetObject<TextAsset>("TG_CarAssets");
    CarPartData.PreParseTG_CarAssets(ta);

    ta = tfa.GetObject<TextAsset>("TG_ViewerstoXPlink");
    VFtoXP.PreParseTG_ViewerstoXPlink(ta);

    ta = tfa.GetObject<TextAsset>("TG_Stunts");
    StuntDataManager.PreParseTGStunts(ta);

    ta = tfa.GetObject<TextAsset>("TG_StuntsPartsAccess");
    StuntCarPartDataManager.PreParseTGStuntsPartsAccess(ta);

    ta = tfa.GetObject<TextAsset>("TG_StuntsRecommendedParts");
    StuntCarPartRecommended.PreParseTGStuntsRecommendedParts(ta);

    ta = tfa.GetObject<TextAsset>("TG_Goals");
    Goals.PreParseTGGoals(ta);

    ta = tfa.GetObject<TextAsset>("TG_HardAds");
    HardAds.PreParseTGHardAds(ta);

    ta = tfa.GetObject<TextAsset>("TG_Rewards");
    RewardHandler.PreParseTGRewards(ta);

    ta = tfa.GetObject<TextAsset>("TG_ViewerRewards");
    RewardHandler.PreParseTGViewerRewards(ta);

    ta = tfa.GetObject<TextAsset>("TG_Exchange");
    ExchangeData.Parse(ta);

    ta = tfa.GetObject<TextAsset>("IdToSceneMap");
    IdToSceneMap.Parse(ta);

    ta = tfa.GetObject<TextAsset>("EngageBuyMoreJson");
    Engage.instance.LoadProducts(ta);

    ta = tfa.GetObject<TextAsset>("StigStoreJson");
    StigStore.instance.Load(ta);

    STWData.textAsset = tfa.GetObject<TextAsset>("STW");

    // if using built in data version then set to a versionCode of 0
    if (m_ObjectListAssetToUse == m_ObjectListAsset)
    {
      m_DataVersion = "0";
    }
    // otherwise get dataVersion from ObjectAsset...
    else
    {
      // Downloaded data reads its version from a "DataVersion" StringAsset; if that asset is
      // absent, the value is empty and the assertion below fails.
      StringAsset stringAsset = tfa.GetObject<StringAsset>("DataVersion");
      if (stringAsset != null)
      {
        m_DataVersion = stringAsset.m_Value;
      }
      else
      {
        m_DataVersion = string.Empty;
      }
    }

    Dev.Log("Data Version = {0}", m_DataVersion);

    Dev.Assert(!string.IsNullOrEmpty(m_DataVersion));
  }
}
