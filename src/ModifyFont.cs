using UnityEngine;

/// <summary>
/// Swaps the font sheet and material of child text renderers when AlternateFonts has an entry for
/// the system language. With no entry, nothing changes.
/// </summary>
public class ModifyFont : MonoBehaviour
{
	void Awake()
	{
		AlternateFontAsset alt = AlternateFonts.instance.Find(Game.systemLanguage);
		if (alt != null)
		{
			// Iterate over renderers
			NuiControlRenderer[] renderers = GetComponentsInChildren<NuiControlRenderer>();
			foreach (NuiControlRenderer x in renderers)
			{
				// Only change the font on text renderers
				if (x.compositeTextureAsset is NuiFontSheetAsset)
				{
					Dev.Log(x.name);
					x.fontSheetAsset = alt.fontSheetAsset;			// Replace the font sheet asset
					x.material = alt.material;              // Replace the material
				}
			}
		}
	}
}
