/*
 * Switches each given object and all its children on or off in one call; null entries are skipped.
 */
using UnityEngine;

public static class GameObjectUtils
{
	public static void ActivateRecursively(params GameObject[] objects)
	{
		SetActiveRecursively(objects, true);
	}

	public static void DeactivateRecursively(params GameObject[] objects)
	{
		SetActiveRecursively(objects, false);
	}

	static void SetActiveRecursively(GameObject[] objects, bool active)
	{
		foreach (GameObject go in objects)
		{
			if (go != null)
			{
				go.SetActiveRecursively(active);
			}
		}
	}
}
