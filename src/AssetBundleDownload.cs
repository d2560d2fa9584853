using UnityEngine;

/// <summary>
/// One asset bundle download started by the Downloader; onDownloadCompleted is raised when the
/// request has finished, with or without a bundle.
/// </summary>
public class AssetBundleDownload
{
	public delegate void OnDownloadCompleted(Downloader.DownloadInfo info);
	public event OnDownloadCompleted onDownloadCompleted;

	AssetBundle m_AssetBundle;

	public AssetBundle assetBundle
	{
		get { return m_AssetBundle; }
	}

	public void Completed(Downloader.DownloadInfo info)
	{
		m_AssetBundle = info.m_WWW.error == null ? info.m_WWW.assetBundle : null;
		if (onDownloadCompleted != null)
		{
			onDownloadCompleted(info);
		}
	}
}
