/*
 * Gets the Android expansion (OBB) archive onto the device and loads the asset bundle packed
 * inside it, then moves to scene index 1. Progress is an int-valued state machine. Start restores
 * the saved state and then does one of three things: jumps straight on, asks GooglePlayDownloader
 * to fetch the archive, or begins loading the bundle. Update then advances the downloadingOBB,
 * OBBReady and assetBundleReady states each frame. The bundle loads in DownloadCR, the only place
 * that sets assetBundleReady. Each transition made in Update is saved to preferences so a relaunch
 * resumes there; the states set in Start are not saved.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class AndroidBootup : MonoBehaviour
{
	/// <summary>
	/// The states are persisted as their int values (idle 0 through readyToRun 5), so reordering or
	/// inserting members changes the meaning of values already saved on a device; BootUp writes 0
	/// directly.
	/// </summary>
	private enum states
	{
		idle,
		downloadingOBB,
		OBBReady,
		settingUpAssetBundle,
		assetBundleReady,
		readyToRun
	}
	
    /// <summary>
    /// Static, so it outlives this component, but Start always replaces it with the value read from
    /// preferences.
    /// </summary>
    static int loadingState=(int)states.idle; //we want to start downloading the obb file if required and make sure it is available before showing the splash screens...
	
	string expPath=string.Empty;
	string mainPath=string.Empty;

	public delegate void OnDownloadedCB( DownloadInfo info );
	/// <summary>
	/// Bookkeeping for one bundle load: the WWW request, its start and end time and frame, and an
	/// optional callback with caller context.
	/// </summary>
	[System.Serializable] 
	public class DownloadInfo
	{
		public int m_Id;
		public WWW m_WWW;
		public string m_Url;
		public int m_Version;
		public float m_StartTime;
		public float m_EndTime;
		public int m_StartFrame;
		public int m_EndFrame;
		public OnDownloadedCB m_OnDownloadedCB;
		public System.Object m_Context;

		public DownloadInfo() {
			// Ids come from one counter shared by every instance, so the first load gets 1, the
			// next 2, and so on.
			m_Id = m_NextDownloadInfoId++;
		}
	}

	/// <summary>
	/// Holds only loads still in progress: DownloadCR adds an entry when it starts and removes it
	/// when the request finishes.
	/// </summary>
	List<DownloadInfo> m_DownloadInfoList = new List<DownloadInfo>();
	static int m_NextDownloadInfoId = 1;
	
	private void Awake()
	{
        Debug.Log("AndroidBootup Awake Called loading state = "+loadingState);
	    GooglePlayDownloader.setLicenseString(AndroidUtils.licenseKey);
        GooglePlayDownloader.bootLicenseService();
        GooglePlayDownloader.setObbVersion(AndroidUtils.obbversion);
        Debug.Log("AndroidBootup Awake Called time since last boot = " + AndroidUtils.getTimeSinceLastBoot());
        // Both bounds are strict, so a value of exactly 0 or 10 clears the flag rather than saving
        // it.
        if (AndroidUtils.getTimeSinceLastBoot() > 0d && AndroidUtils.getTimeSinceLastBoot() < 10d)
            AndroidUtils.saveHasRebootedToPreferences();
        else
            AndroidUtils.clearHasRebootedFromPreferences();
	}
	
	private void Start ()
	{	
        Debug.Log("AndroidBootup Start Called loading state = " + loadingState);
        // Overwrites whatever the static held, so the saved state decides the path taken below.
        loadingState = AndroidUtils.getLoadingStateFromPreferences();
        Debug.Log("AndroidBootup Start Called loading state after restore= " + loadingState);
        // A previous run already finished setup, so the splash flag is set for BootUp's Android
        // sequence and the loading scene is left immediately.
        if (loadingState == (int)states.readyToRun)
        {
            AndroidUtils.skipPastMovie = true;
            Application.LoadLevel(1);
            return;
        }

		// On a failed check Start returns with the restored state still in place, and nothing is
		// fetched or loaded.
		if (!doSystemChecks()) return;
		if (!checkForExternalStorage()) return;
		
		updatePaths ();
		
		// A null main path means the archive is not on the device yet.
		if (!checkForOBBData())
		{
			//no obb file so we download it...
			loadingState=(int)states.downloadingOBB;
            Debug.Log("Start FetchObb");
			GooglePlayDownloader.FetchOBB();
            Debug.Log("End FetchObb");
		}
		else
		{
            //we can use the asset bundle in the obb file to set it up and then move on...
            Debug.Log("SetUpAssetsFromOBB " + mainPath);
            // The wait dialog is shown only when this bundle version is not already in Unity's
            // cache, so a cached load shows no message.
            if (!Caching.IsVersionCached("jar:file://" + mainPath + "!/StuntsAssetBundle.unity3d", AndroidUtils.bundleVersionCode))
                EtceteraAndroid.showProgressDialog(getSetupString(), getSetupMessString());
            SetUpAssetsFromOBB("jar:file://" + mainPath + "!/StuntsAssetBundle.unity3d", AndroidUtils.bundleVersionCode, null, null);
			// Set after the load has started; Update has no case for this state, so it waits until
			// DownloadCR changes it.
			loadingState=(int)states.settingUpAssetBundle;
        }
	}
	
	private void Update ()
	{
        Debug.Log("update state = " + loadingState);
		switch (loadingState)
		{
			case((int)states.downloadingOBB):
                Debug.Log("update state = downloadingOBB A");
                // Paths are queried again every frame until the downloader reports a main archive
                // path.
                updatePaths();
                Debug.Log("update state = downloadingOBB B");
                if (checkForOBBData())
                {
                    Debug.Log("update state = downloadingOBB C");
                    loadingState=(int)states.OBBReady;
                    Debug.Log("update state = downloadingOBB D");
                    AndroidUtils.saveLoadingStateToPreferences(loadingState);
                    Debug.Log("update state = downloadingOBB E");
                }
                Debug.Log("update state = downloadingOBB F");    
				break;

			// Reached only from downloadingOBB. Unlike Start, this path shows the dialog without
			// checking the cache.
			case((int)states.OBBReady):
                SetUpAssetsFromOBB("jar:file://" + mainPath + "!/StuntsAssetBundle.unity3d", AndroidUtils.bundleVersionCode, null, null);
                EtceteraAndroid.showProgressDialog(getSetupString(), getSetupMessString());
                loadingState = (int)states.settingUpAssetBundle;
                AndroidUtils.saveLoadingStateToPreferences(loadingState);
				break;

			// Only DownloadCR sets this state, after a request finishes without error.
			case((int)states.assetBundleReady):
                EtceteraAndroid.hideProgressDialog();
                Application.LoadLevel(1);
                // Saved so that the next Start takes the readyToRun shortcut instead of repeating
                // setup.
                loadingState=(int)states.readyToRun;
                AndroidUtils.saveLoadingStateToPreferences(loadingState);
				break;

		}
	}

	bool doSystemChecks()
	{
		if (!GooglePlayDownloader.RunningOnAndroid())
		{
			Dev.Log ("Android downloader only runs on an Android device!");
			return false;
		}
		return true;
	}

	bool checkForExternalStorage()
	{
		if(expPath == null)
		{
			Dev.Log ("External storage is not available!");
			return false;
		}
		return true;
	}
	
	void updatePaths()
	{
		Debug.Log("Getting Paths");
        expPath=GooglePlayDownloader.GetExpansionFilePath();
        Debug.Log("Getting Paths expPath " + expPath);
        // mainPath is derived from expPath, so the two queries must run in this order.
        mainPath=GooglePlayDownloader.GetMainOBBPath(expPath);
        Debug.Log("Getting Paths mainPath " + mainPath);		
	}
	
	bool checkForOBBData()
	{
		// Existence is judged only by the path being non-null; the file itself is not opened here.
		if(mainPath == null)
		{
			return false;
		}
		return true;
	}
	
    /// <summary>
    /// Starts loading the bundle at the given version and returns the new DownloadInfo id at once;
    /// completion is handled by DownloadCR. Both calls in this class pass a null context and
    /// callback.
    /// </summary>
    public int SetUpAssetsFromOBB( string url, int version, object context, OnDownloadedCB callback )
    {
	    DownloadInfo info = new DownloadInfo();
        info.m_Context = context;
        info.m_OnDownloadedCB = callback;
        info.m_StartTime = Time.time;
        info.m_StartFrame = Time.frameCount;
        info.m_Url = url;
        info.m_Version = version;
        // LoadFromCacheOrDownload serves the bundle from Unity's cache when that version is stored
        // there, and otherwise reads it and caches it under that version.
        info.m_WWW = WWW.LoadFromCacheOrDownload( url, version );

        StartCoroutine( DownloadCR( info ) );
		
		Dev.Log ("Downloader: Version requested is " + version);
        return info.m_Id;
    }
	
	IEnumerator DownloadCR( DownloadInfo info )
	{
		Dev.Log("Downloader: Starting download from " + info.m_Url);
        m_DownloadInfoList.Add(info);
		
        // Completion is polled once a second, so it can be noticed up to a second after the
        // request finishes.
        while (!info.m_WWW.isDone)
        {
            yield return new WaitForSeconds(1f);
			Dev.Log("Downloader: Progress = " + info.m_WWW.progress);
        }
		
        info.m_EndTime = Time.time;
        info.m_EndFrame = Time.frameCount;
        Dev.Assert( m_DownloadInfoList.Contains( info ) );
        m_DownloadInfoList.Remove( info );
		
        if( info.m_WWW.error != null)
        {
            Dev.LogError(info.m_WWW.error);
        }
	
        // The callback runs whether or not the request failed, and before the state changes.
        if( info.m_OnDownloadedCB != null )
        {
            info.m_OnDownloadedCB( info );
        }
		
        // On error loadingState is left as it was, so the flow does not advance.
        if( info.m_WWW.error == null)
        {
            loadingState = (int)states.assetBundleReady;
        }
	}

    /// <summary>
    /// Returns the dialog title for Game.systemLanguage, which is matched against upper-case
    /// English language names; any language not listed gets the English default.
    /// </summary>
    string getSetupString()
    {
        string ret="Setup";
        switch (Game.systemLanguage)
        {
            case "FRENCH":
                ret = "Preparer";
                break;
            case "GERMAN":
                ret = "Setup";
                break;
            case "ITALIAN":
                ret = "Configurazione";
                break;
            case "SPANISH":
                ret = "Configuracion";
                break;
            case "PORTUGUESE":
                ret = "Configura\u00C3\u0083\u00C2\u00A7\u00C3\u0083\u00C2\u00B5es";
                break;
            case "RUSSIAN":
                ret = "\u00D0\u00A3\u00D0\u00BA\u00D0\u00BB\u00D0\u00B0\u00D0\u00B4\u00D0\u00BA\u00D0\u00B0";
                break;
            case "POLISH":
                ret = "Instalacja";
                break;
            case "CZECH":
                ret = "Nastaveni";
                break;
        }
        return ret;
    }

    /// <summary>
    /// Same matching as getSetupString, but for the dialog body text.
    /// </summary>
    string getSetupMessString()
    {
        string ret = "Please wait while we set up the game. This will only happen once.";
        switch (Game.systemLanguage)
        {
            case "FRENCH":
                ret = "Veuillez attendre pendant que nous preparons le jeu. Ceci ne se reproduira pas.";
                break;
            case "GERMAN":
                ret = "Bitte warte die Einrichtung des Spieles ab. Das geschieht nur einmal.";
                break;
            case "ITALIAN":
                ret = "Attendi mentre configuriamo il gioco. Sara necessario farlo una sola volta.";
                break;
            case "SPANISH":
                ret = "Espera mientras configuramos el juego. Esta operacion solo se realiza una vez.";
                break;
            case "PORTUGUESE":
                ret = "Por favor aguarde enquanto configuramos o jogo. Isto so vai acontecer uma vez.";
                break;
            case "RUSSIAN":
                ret = "\u00D0\u009F\u00D0\u00BE\u00D0\u00B6\u00D0\u00B0\u00D0\u00BB\u00D1\u0083\u00D0\u00B9\u00D1\u0081\u00D1\u0082\u00D0\u00B0, \u00D0\u00BF\u00D0\u00BE\u00D0\u00BA\u00D0\u00B0 \u00D0\u00BC\u00D1\u008B \u00D0\u00BD\u00D0\u00B0\u00D1\u0081\u00D1\u0082\u00D1\u0080\u00D0\u00B0\u00D0\u00B8\u00D0\u00BC \u00D0\u00B8\u00D0\u00B3\u00D1\u0080\u00D1\u0083. \u00D0\u00AD\u00D1\u0082\u00D0\u00BE \u00D0\u00BF\u00D1\u0080\u00D0\u00BE\u00D0\u00B8\u00D0\u00B7\u00D0\u00BE\u00D0\u00B9\u00D0\u00B4\u00D0\u00B5\u00D1\u0082 \u00D1\u0082\u00D0\u00BE\u00D0\u00BB\u00D1\u008C\u00D0\u00BA\u00D0\u00BE \u00D0\u00BE\u00D0\u00B4\u00D0\u00B8\u00D0\u00BD \u00D1\u0080\u00D0\u00B0\u00D0\u00B7.";
                break;
            case "POLISH":
                ret = "Poczekaj chwile, az gra zostanie zainstalowana. Proces ten odbywa sie tylko raz.";
                break;
            case "CZECH":
                ret = "Pockej prosim, nez nastav\u00C3\u0083\u00C2\u00ADme hru. To se provadi pouze jednou.";
                break;
        }
        return ret;
    }
}
