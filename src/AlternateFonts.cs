using UnityEngine;

/// <summary>
/// The fonts that replace the default one for languages it cannot show (Chinese, Japanese,
/// Korean), one asset per language.
/// </summary>
public class AlternateFonts : MonoBehaviour
{
	static AlternateFonts m_Instance;

	public AlternateFontAsset[] m_Fonts = new AlternateFontAsset[0];

	public static AlternateFonts instance
	{
		get { return m_Instance; }
	}

	void Awake()
	{
		m_Instance = this;
	}

	/// <summary>
	/// The alternate font for a language as Game.systemLanguage names it, or null.
	/// </summary>
	public AlternateFontAsset Find(string language)
	{
		foreach (AlternateFontAsset font in m_Fonts)
		{
			if (font != null && font.language == language)
			{
				return font;
			}
		}
		return null;
	}
}
