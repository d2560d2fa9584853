/*
 * A MonoBehaviour whose Awake, Start and Update hooks do nothing.
 */
using UnityEngine;

public class ShareCollectionCamera : MonoBehaviour 
{
	void Awake()
	{
	
	}
	
	void Start()
	{
	
	}
	
	void Update()
	{
	}
}
