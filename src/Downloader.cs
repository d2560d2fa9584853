using UnityEngine;
using System.Collections;

/// <summary>
/// Downloads asset bundles through the cache, one coroutine each. Its DownloadInfo is the one
/// AndroidBootup keeps for the expansion file's bundle.
/// </summary>
public class Downloader : MonoBehaviour
{
	public class DownloadInfo : AndroidBootup.DownloadInfo
	{
	}

	public AssetBundleDownload StartAssetBundleDownload(string url, int version)
	{
		DownloadInfo info = new DownloadInfo();
		info.m_StartTime = Time.time;
		info.m_StartFrame = Time.frameCount;
		info.m_Url = url;
		info.m_Version = version;
		info.m_WWW = WWW.LoadFromCacheOrDownload(url, version);

		AssetBundleDownload download = new AssetBundleDownload();
		StartCoroutine(DownloadCR(info, download));
		return download;
	}

	IEnumerator DownloadCR(DownloadInfo info, AssetBundleDownload download)
	{
		Dev.Log("Downloader: Starting download of version {0} from {1}", info.m_Version, info.m_Url);
		yield return info.m_WWW;

		info.m_EndTime = Time.time;
		info.m_EndFrame = Time.frameCount;
		if (info.m_WWW.error != null)
		{
			Dev.Log("Downloader: {0}", info.m_WWW.error);
		}
		download.Completed(info);
	}
}
