using UnityEngine;

public static class GameObjectUtils
{
	public static void ActivateRecursively(GameObject go)
	{
		go.SetActiveRecursively(true);
	}

	public static void DeactivateRecursively(GameObject go)
	{
		go.SetActiveRecursively(false);
	}
}
