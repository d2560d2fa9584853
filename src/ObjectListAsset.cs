using UnityEngine;

/// <summary>
/// A named list of assets (the data tables, audio clips). An asset missing from the list is
/// looked up in Resources under the same name.
/// </summary>
public class ObjectListAsset : ScriptableObject
{
	public Object[] m_Objects = new Object[0];

	public T GetObject<T>(string name) where T : Object
	{
		foreach (Object o in m_Objects)
		{
			T t = o as T;
			if (t != null && o.name == name)
			{
				return t;
			}
		}
		return Resources.Load(name, typeof(T)) as T;
	}
}
