/*
 * Asset holding materials looked up by index, which gives null for any index past the end.
 */
using UnityEngine;

public class StuntImageLUT : ScriptableObject
{
public StuntImageLUT()
{
}

public Material[] m_Material;

public Material GetMaterial(int index)
{
	// A negative int becomes a large uint, for example -1 becomes 4294967295, so it fails the
	// range check and returns null.
	return GetMaterial((uint)index);
}

public Material GetMaterial(uint index)
{
	if (index < m_Material.Length)
		return m_Material[index];

	return null;
}
}
