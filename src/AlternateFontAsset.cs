using UnityEngine;

/// <summary>
/// One alternate font: its sheet and material, its scale, and the text table written for it.
/// </summary>
public class AlternateFontAsset : ScriptableObject
{
	public string language;
	public NuiFontSheetAsset fontSheetAsset;
	public Material material;
	public TextAsset definitions;
	public float scale = 1.0f;
}
