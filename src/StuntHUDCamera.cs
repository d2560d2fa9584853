/*
 * On screens taller than 640 pixels, sets the HUD camera's orthographic size at startup: 320
 * becomes 384, and any other size becomes 768.
 */
using UnityEngine;

public class StuntHUDCamera : CustomMonoBehaviour
{
protected virtual void Start()
{
	if (Screen.height > 640)
	{
		float heightoriginal = camera.orthographicSize;
		float heightmax = 768.0f;

		if (heightoriginal == 320.0f)
			heightmax = 384.0f;
		
		camera.orthographicSize = heightmax;
	}
}
}
