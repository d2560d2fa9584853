/*
 * Holds a single editable string as a ScriptableObject asset.
 */
using UnityEngine;

public class StringAsset : ScriptableObject
{
	public string m_Value;
}
