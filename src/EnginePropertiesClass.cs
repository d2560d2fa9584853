/*
 * Inspector data for one engine sound: seven loop clips, rev limits, crossfade centres and widths,
 * sweet-spot revs and an ID, all copied by EnginePlayer.
 */
using UnityEngine;

public class EnginePropertiesClass : MonoBehaviour 
{

	public AudioClip idleLoop;       
	public AudioClip lowOff;    
	public AudioClip lowOn;     
	public AudioClip midOff;    
	public AudioClip midOn;     
	public AudioClip highOff;    
	public AudioClip highOn;     
	
	public int UpperRevLimit;    
	public int LowerRevLimit;   
	
	public int idleCrossFadeSpot;// Idle to Low transition
	public int lowCrossFadeSpot;
	public int midCrossFadeSpot;
	public int highCrossFadeSpot;   
	public int idlecrossFadeSize;
	public int lowcrossFadeSize;
	public int midcrossFadeSize;
	public int highcrossFadeSize;
	
	/// <summary>
	/// A layer's pitch is revs divided by this value, so 3000 revs over 2000 play at 1.5.
	/// </summary>
	public int idleSweetSpot;			// Where the engine is at it's perfect sound
	public int lowSweetSpot;
	public int midSweetSpot;
	public int highSweetSpot;
	public int ID;
	
}
