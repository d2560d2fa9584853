/*
 * Synthesises a vehicle engine sound from seven looping layers plus one-shot effects. It is driven
 * by state that other code sets through static calls such as setSpeed, SetMode, SetAccelerating
 * and the Trigger methods. Each Update runs a fixed pipeline: any pending engine swap, then gear
 * and rpm simulation, load estimation and one-shot playback. Loop volumes are then built from rev
 * crossfades, split by load, gated by channel flags and scaled by the effects setting and a global
 * fade. Pitch follows revs divided by each layer's sweet spot, and most state is static, so all
 * instances share it.
 */
using UnityEngine;
using System;

public class EnginePlayer : CustomMonoBehaviour, IBroadcastListener
{
		#region Public Variables 
		/// <summary>
		/// Stored as ints in mode and prevMode; by declaration order Neutral is 0, Driving 1,
		/// Flying 2 and Reverse 3.
		/// </summary>
		public enum EngineModes  {
				Neutral,
				Driving,
				Flying,
				Reverse
		};
		/// <summary>
		/// Engine presets indexed by the type passed to setEngineType; Start queues index 1, so at
		/// least two entries must be set.
		/// </summary>
		public EnginePropertiesClass[] m_EngineProperties;
		private AudioClip idleLoop;
		private AudioClip lowOff;
		private AudioClip lowOn;
		private AudioClip midOff;
		private AudioClip midOn;
		private AudioClip highOff;
		private AudioClip highOn;
		public AudioClip collisionClip;
		public AudioClip landingClip;
		public AudioClip splashClip;
		public AudioClip takeOffClip;
		public AudioClip explosionClip;
		public AudioClip skidClip;
		
		/// <summary>
		/// Rev range of the loaded engine; rpm and engineRevs are clamped into it. LowerRevLimit is
		/// static, so loading an engine changes it for every instance.
		/// </summary>
		private int UpperRevLimit;
		private static int LowerRevLimit = 0;
		/// <summary>
		/// Centre revs of each fade; a layer rises around one spot and falls around the next, e.g.
		/// the low layers span idleCrossFadeSpot to lowCrossFadeSpot.
		/// </summary>
		private int idleCrossFadeSpot;
		private int lowCrossFadeSpot;
		private int midCrossFadeSpot;
		private int highCrossFadeSpot;   
		/// <summary>
		/// Full width in revs of the fade centred on the matching spot, half of it on each side.
		/// </summary>
		private int idlecrossFadeSize;
		private int lowcrossFadeSize;
		private int midcrossFadeSize;
		private int highcrossFadeSize;
		/// <summary>
		/// Revs at which each layer plays at pitch 1; they are the divisors in GetSweetSpotPitch.
		/// </summary>
		private int idleSweetSpot;
		private int lowSweetSpot;
		private int midSweetSpot;
		private int highSweetSpot;
		/// <summary>
		/// ID of the loaded preset; UpdateCollisions compares it with 4 to quieten the take-off
		/// sound.
		/// </summary>
		private int currentID = 0;
		
		public GameObject audioHost;
		/// <summary>
		/// Per-gear multiplier for the rpm rise when accelerating outside Driving, indexed by gear
		/// 0 to 5; Flying uses 0 and Reverse uses 3.
		/// </summary>
		private float[] gearRatios =  { 5f, 2.4f, 1f, 0.7f, 0.6f, 0.55f };

		/// <summary>
		/// While shifting, rpm falls until it is below the current gear's value here, and then the
		/// gear advances.
		/// </summary>
		private int[] gearlimitsLower =  { 1000, 2300, 3000, 3200, 3400, 3500};
		/// <summary>
		/// Upshift thresholds; setEngineType overwrites all six with the engine's UpperRevLimit.
		/// </summary>
		private int[] gearlimitsUpper =  { 7000, 7000, 7000, 7000, 7000, 7000};
		/// <summary>
		/// Revs added per unit of speed in each gear when rpm is derived from speed, so a higher
		/// gear gives lower revs at the same speed.
		/// </summary>
		private float[] speedRpmGradients = {  212, 127.5f, 94.4f, 73.4f, 58.3f, 45.1f };
		private AudioSource audioPlayerIdle;
		private AudioSource audioPlayerLowOn;
		private AudioSource audioPlayerMidOn;
		private AudioSource audioPlayerHighOn;
		private AudioSource audioPlayerLowOff;
		private AudioSource audioPlayerMidOff;
		private AudioSource audioPlayerHighOff;
		private AudioSource audioPlayerCollision;
		private AudioSource audioPlayerExplosion;
		private AudioSource audioPlayerLanding;
		private AudioSource audioPlayerSplash;
		private AudioSource audioPlayerTakeOff;
		private AudioSource audioPlayerSkids;

		private float audioPlayerIdleTargetVolume; 
		private float audioPlayerLowOnTargetVolume; 
		private float audioPlayerMidOnTargetVolume; 
		private float audioPlayerHighOnTargetVolume; 
		private float audioPlayerLowOffTargetVolume; 
		private float audioPlayerMidOffTargetVolume; 
		private float audioPlayerHighOffTargetVolume; 
		
		/// <summary>
		/// Targets written by ManagePitches every frame before each source is eased toward its own.
		/// </summary>
		private float audioPlayerIdleTargetPitch;
		private float audioPlayerLowOnTargetPitch; 
		private float audioPlayerMidOnTargetPitch; 
		private float audioPlayerHighOnTargetPitch; 
		private float audioPlayerLowOffTargetPitch; 
		private float audioPlayerMidOffTargetPitch; 
		private float audioPlayerHighOffTargetPitch; 
		#endregion
	
		#region Private Variables
		/// <summary>
		/// Load in [0,1] read by ManageLoadFades; it is clamped from engineLoadApplied, which
		/// ranges from -0.15 to 1.15.
		/// </summary>
		private static float engineLoad;
		private static float engineLoadApplied;
		/// <summary>
		/// Float revs set from rpm through setRPM; engineRevsPrev keeps last frame's value so
		/// UpdateRevs can tell rising, falling or steady.
		/// </summary>
		private static float engineRevs;
		private static float engineRevsPrev;
		/// <summary>
		/// Gates checked by ManageFaders; static bools start false, so every layer stays silent
		/// until they are switched on.
		/// </summary>
		private static bool idleChannelOn;
		private static bool lowChannelOn;
		private static bool midChannelOn;
		private static bool highChannelOn;
		private static bool lowChannelOff;
		private static bool midChannelOff;
		private static bool highChannelOff;
		/// <summary>
		/// Set through the static setters; brakePressed only matters in Reverse.
		/// </summary>
		private static bool accelPressed;
		private static bool brakePressed;
		private static int mode = (int) EngineModes.Neutral;
		private static int prevMode = (int)EngineModes.Neutral;
		private static float speed = 0f;
		/// <summary>
		/// -1 means no swap is pending; any other value is the preset index UpdateEngineType loads
		/// on the next Update.
		/// </summary>
		private static int resetEngineID = -1; 
		private int rpm;
		private static int gear = 1;
		/// <summary>
		/// True during an upshift; UpdateGears then lets rpm fall instead of recomputing it.
		/// </summary>
		private bool shifting = false;
		/// <summary>
		/// Exposes the idle layer's final volume after each Update.
		/// </summary>
		public float idleVOL;
		/// <summary>
		/// A trigger flag requests a one-shot in UpdateCollisions; the enable flags limit landing,
		/// splash and explosion to one play each time they are armed.
		/// </summary>
		private static bool enableLanding;
		private static bool triggerLanding;
		private static bool enableSplash;
		private static bool triggerSplash;
		private static bool triggerTakeOff;
		private static bool triggerCollision;
		private static bool enableExplosion;
		private static bool triggerExplosion;
		private static float collisionVol;
		private static float skidVol;
		#endregion

		/// <summary>
		/// Gain used by the volume stages; ManageOverallVolume sets it to 0 or 1 every frame, so
		/// earlier stages use last frame's value.
		/// </summary>
		private static float overAllVolume;
		/// <summary>
		/// globalFadeUp moves by globalFadeStep every frame within [0,1]; globalFadeUpVol is the
		/// gain taken from it, zero while it is below 0.2.
		/// </summary>
		private static float globalFadeUp;
		private static float globalFadeUpVol;
		private static float globalFadeStep;

	/// <summary>
	/// Creates a child object to hold every AudioSource, queues engine preset 1 and builds the
	/// one-shot sources. The loop sources are created only when the first Update applies the queued
	/// preset.
	/// </summary>
	private void Start()
	{
		// Sets the inherited fields that name the broadcasts Listen handles.
		broadcasts = new string[] { "PauseStateChangedBroadcast", "StuntBroadcast" };
		listenToBroadcasts = true;

		
		audioHost = new GameObject("Audio Host Object");
		audioHost.transform.parent = this.gameObject.transform;
		ResetEngineType(1);
		setClips();
		SetMode((int)EngineModes.Neutral);
		SetPrevMode((int)EngineModes.Neutral);

		// Full gain and the fast fade step to begin; the preset loaded on the first Update resets
		// globalFadeUp to 0, so output fades in from silence.
		overAllVolume = 1f;
		globalFadeStep = 0.05f;
	}
	
	/// <summary>
	/// Order matters here. The engine swap recreates the sources before any stage uses them,
	/// UpdateGears feeds engineRevs to UpdateRevs, and ManageCrossFades overwrites every loop
	/// volume so later stages scale a fresh value. ManageOverallVolume runs last, so its gain is
	/// applied once per frame.
	/// </summary>
	private void Update()
	{
		// Mode change
		UpdateModeChangeVars(prevMode, mode);
		
		// Type
		UpdateEngineType();
		AudioHelper.UpdateTransforms(audioHost);
		
		// Gears
		UpdateGears();
		
		// Revs
		UpdateRevs();

		// Collisions
		UpdateCollisions();
		UpdateSkids();
		
		// Crossfades
		ManageCrossFades();
		
		// Pitch
		ManagePitches();
		// Load Crossfades
		ManageLoadFades();
		ManageFaders();

		ManageOverallVolume();
		
		idleVOL = audioPlayerIdle.volume;
		
		// Recording the mode last means the next frame's UpdateModeChangeVars sees a mode change
		// exactly once.
		SetPrevMode(GetMode());
	}
	
	/// <summary>
	/// Applies a swap queued by ResetEngineType and then clears the sentinel so the swap runs only
	/// once.
	/// </summary>
	private void UpdateEngineType()
	{
		if (resetEngineID != -1)
		{
			setEngineType(resetEngineID);
			resetEngineID = -1;
		}
		
	}
	
	/// <summary>
	/// Simulates rpm and gear. Outside a shift, Driving and braking in Reverse derive rpm from
	/// speed, other modes add a step while accelerating, and Flying decays without throttle. During
	/// a shift rpm drops until it is below the gear's lower limit, and then the gear advances.
	/// </summary>
	private void UpdateGears()
	{
		// Scales per-frame steps to a 120 fps baseline: at 60 fps deltaTime is about 0.0167,
		// giving a factor of 2, so rpm changes at the same rate per second.
		float updateFPSfix = Time.deltaTime * 120f;

		// The mode forces the gear every frame: Neutral 1, Flying 0, Reverse 3; Driving keeps
		// whatever the shift logic left.
		if (mode == (int)EngineModes.Neutral)
		{
			gear = 1;
			
		}
		
		if (mode == (int)EngineModes.Flying)
		{
			gear = 0;
		}

		if (mode == (int)EngineModes.Reverse)
		{
			gear = 3; // reverse gear
		}

		
		if (shifting == false)
		{
			
			if (accelPressed)
			{
				if (mode == (int)EngineModes.Driving)
				{
					// Example: LowerRevLimit 800 and speed 20 in gear 1 give 800 + 20 × 127.5 =
					// 3350.
					rpm = LowerRevLimit + (int)(speed * speedRpmGradients [gear]);
				}
				else
				{
					// Free revving: at 120 fps this adds 150 per frame in Flying (gear 0, ratio 5)
					// and 72 in Neutral (gear 1, ratio 2.4).
					rpm = rpm + (int)(30f * gearRatios [gear] * updateFPSfix);
				}
			}
			else
			{
				// Without throttle, Reverse follows speed only while braking; otherwise rpm keeps
				// last frame's value.
				if (mode == (int)EngineModes.Reverse)
				{
					if (brakePressed == true)
					{
						rpm = LowerRevLimit + (int)(speed * speedRpmGradients [gear]);
					}
				}
				else
				{
					if (mode == (int)EngineModes.Flying)
					{
						// Flying without throttle winds down 30 per frame at 120 fps until the
						// lower-limit clamp holds it.
						rpm = rpm - (int)(30f * updateFPSfix);
					}
					else
					{
						// Coasting on the ground follows speed and drops back to first gear.
						rpm = LowerRevLimit + (int)(speed * speedRpmGradients [gear]);
						gear = 1;
					}
				}
			}

			// An upshift starts only in Driving, below top gear 5, once rpm passes the gear's
			// upper limit.
			if ((rpm > gearlimitsUpper [gear]) && (gear < 5) && mode == (int)EngineModes.Driving)
			{
				shifting = true;
			}
		}
		else
		{
			// Example at 120 fps: from 7000 in gear 1, rpm falls 400 per frame and drops below
			// 2300 after 12 frames (2200), when the gear becomes 2.
			rpm = rpm - (int)(400f * updateFPSfix);
			
			if (rpm < gearlimitsLower [gear])
			{
				shifting = false;
				gear++;
			}
		}

    		
		// These clamps keep rpm inside the engine's range and keep gear inside the six-entry
		// tables.
		if (rpm < LowerRevLimit)
		{
			rpm = LowerRevLimit;
		}
		
		if (rpm > UpperRevLimit)
		{
			rpm = UpperRevLimit;
		}
		
		if (gear > 5)
		{
			gear = 5;
		}
		setRPM(rpm);
	}
	
	/// <summary>
	/// Estimates load from the direction of rev change: +0.05 per frame while revs rise, -0.05
	/// while they fall, and a drift of 0.0075 toward 0.5 while they are steady.
	/// </summary>
	private void UpdateRevs()
	{
		if (engineRevs > UpperRevLimit)
		{
			engineRevs = UpperRevLimit;
		}
		
		if (engineRevs < LowerRevLimit)
		{
			engineRevs = LowerRevLimit;
		}



		if (engineRevs > engineRevsPrev)
		{
			engineLoadApplied += 0.05f;
		}
		
		if (engineRevs < engineRevsPrev)
		{
			engineLoadApplied -= 0.05f;
		}
		
		if (engineRevs == engineRevsPrev)
		{
			if (engineLoadApplied > 0.5f)
			{
				engineLoadApplied -= 0.0075f;
			}
			
			if (engineLoadApplied < 0.5f)
			{
				engineLoadApplied += 0.0075f;
			}
		}
		
		// The applied value may run 0.15 past [0,1] so that the clamped load stays pinned for a
		// while: from 1.15 with steady revs it takes 20 frames (0.15 / 0.0075) before engineLoad
		// drops below 1.
		if (engineLoadApplied > 1.15f)
		{
			engineLoadApplied = 1.15f;
		}
		
		if (engineLoadApplied < -0.15f)
		{
			engineLoadApplied = -0.15f;
		}
		
		engineLoad = engineLoadApplied;
		
		if (engineLoad > 1f)
		{
			engineLoad = 1f;
		}
		
		if (engineLoad < 0)
		{
			engineLoad = 0;
		}
	
		// Stored last so the next frame compares against the clamped revs.
		engineRevsPrev = engineRevs;
	}
	
	/// <summary>
	/// Queues a collision sound for the next UpdateCollisions, with volume clamped to [0.3, 1]; 0.1
	/// becomes 0.3 and 2 becomes 1. A second call before then only replaces the volume.
	/// </summary>
	public static void TriggerCollision(float vol)
	{
			
		if (vol > 1f)
		{
			vol = 1f;
		}
		
		if (vol < 0.3f)
		{
			vol = 0.3f;
		}

		collisionVol = vol;
		triggerCollision = true;
	}

	/// <summary>
	/// Requests a landing sound only above 20 mph and only once per arming; enableLanding is
	/// re-armed when the mode changes to Flying.
	/// </summary>
	public static void TriggerLanding()
	{
		if ((Car.comp.carSpeed.milesPerHour > 20) && (enableLanding == true))
		{
			triggerLanding = true;
			enableLanding = false;
		}
		
	}
	
	/// <summary>
	/// Same gating as TriggerLanding, using its own enableSplash flag.
	/// </summary>
	public static void TriggerSplash()
	{
		if ((Car.comp.carSpeed.milesPerHour > 20) && (enableSplash == true))
		{
			triggerSplash = true;
			enableSplash = false;
		}
		
	}


	
	public static void TriggerTakeOff()
	{	
	}
	
	/// <summary>
	/// Ignored unless a StuntBroadcast Play has armed enableExplosion.
	/// </summary>
	public static void TriggerExplosion()
	{
		if (enableExplosion == true)
		{
			triggerExplosion = true;
		}
	}	

	/// <summary>
	/// Plays the queued one-shots, each scaled by the effects setting and the global fade. Landing,
	/// splash, take-off and explosion wait while their source is still playing, and their flag
	/// stays set until it can fire; a collision restarts at once.
	/// </summary>
	private void UpdateCollisions()
	{
		if (triggerCollision == true)
		{
			audioPlayerCollision.volume = collisionVol * Settings.comp.sfxVolume * globalFadeUpVol * overAllVolume;
			// Random pitch in [1, 1.5] so repeated hits sound different.
			audioPlayerCollision.pitch = 1f + UnityEngine.Random.value * 0.5f;
			audioPlayerCollision.Play();
			triggerCollision = false;
		}
		
		// Landing vars
		if ((triggerLanding == true) && (audioPlayerLanding.isPlaying == false))
		{
			audioPlayerLanding.volume = (1f) * Settings.comp.sfxVolume * globalFadeUpVol * overAllVolume;
			audioPlayerLanding.Play();
			triggerLanding = false;
		}
		
		if ((triggerSplash == true) && (audioPlayerSplash.isPlaying == false))
		{
			audioPlayerSplash.volume = (1f) * Settings.comp.sfxVolume * globalFadeUpVol * overAllVolume;
			audioPlayerSplash.Play();
			triggerSplash = false;
		}
		
		// Take off vars

		if ((triggerTakeOff == true) && (audioPlayerTakeOff.isPlaying == false))
		{
			float vol = 0.75f;

			if (currentID == 4)    // helicopter
			{
				vol = 0.25f;
			}


			audioPlayerTakeOff.volume = (vol) * Settings.comp.sfxVolume * globalFadeUpVol * overAllVolume;
			audioPlayerTakeOff.Play();
			triggerTakeOff = false;
		}

		if ((triggerExplosion == true) && (audioPlayerExplosion.isPlaying == false) && (enableExplosion == true))
		{
			audioPlayerExplosion.volume = (1f) * Settings.comp.sfxVolume * globalFadeUpVol * overAllVolume;
			audioPlayerExplosion.Play();
			// Clearing enableExplosion allows no further explosion until the next Play broadcast.
			enableExplosion = false;
			triggerExplosion = false;
		}

		
		
	}

	/// <summary>
	/// Halves the input, takes its magnitude and caps it at 1: -3 gives 1.5 and then 1, while 0.8
	/// gives 0.4.
	/// </summary>
	public static void SetSkidVolume(float vol)
	{
		vol = vol * 0.5f;


		if (vol < 0f)
		{
			vol = vol * -1f;
		}


		if (vol > 1f)
		{
			vol = 1f;
		}
		
		skidVol = vol;

		
		// Zero out if we are flying
		if (mode == (int)EngineModes.Flying)
		{
			skidVol = 0;
		}
	}

	/// <summary>
	/// Applies skidVol every frame, and ManageOverallVolume later multiplies it by the effects
	/// setting and fade. Pitch is also reset every frame, so it cannot stay at 0.4 after the
	/// chassis changes.
	/// </summary>
	private void UpdateSkids()
	{
		audioPlayerSkids.volume = skidVol * overAllVolume;

		if (PlayerProgress.WhichChassisSelected[2, Game.comp.selectedStunt] == (int)Chassis.ChassisTypes.UFO)  // UFO
		{
			audioPlayerSkids.pitch = 0.4f;
		}
		else
		{
			audioPlayerSkids.pitch = 1f;
		}
	}
	
	/// <summary>
	/// Builds each layer's base volume from engineRevs alone and overwrites last frame's values.
	/// The on and off layers of a band share one envelope, which ManageLoadFades then splits by
	/// load. Idle rises at 0 with zero width, so it is full from the bottom of the range until it
	/// fades around idleCrossFadeSpot.
	/// </summary>
	private void ManageCrossFades()
	{
		audioPlayerIdle.volume = GetCrossFadeEnvelope(0, idleCrossFadeSpot, 0,  idlecrossFadeSize) * overAllVolume;
		audioPlayerLowOn.volume = GetCrossFadeEnvelope(idleCrossFadeSpot, lowCrossFadeSpot , idlecrossFadeSize, lowcrossFadeSize) * overAllVolume;   
		audioPlayerMidOn.volume = GetCrossFadeEnvelope(lowCrossFadeSpot, midCrossFadeSpot , lowcrossFadeSize, midcrossFadeSize) * overAllVolume; 
		audioPlayerHighOn.volume = GetCrossFadeEnvelope(midCrossFadeSpot, highCrossFadeSpot , midcrossFadeSize, highcrossFadeSize) * overAllVolume;     
		
		audioPlayerLowOff.volume = GetCrossFadeEnvelope(idleCrossFadeSpot, lowCrossFadeSpot , idlecrossFadeSize, lowcrossFadeSize)* overAllVolume;   
		audioPlayerMidOff.volume = GetCrossFadeEnvelope(lowCrossFadeSpot, midCrossFadeSpot , lowcrossFadeSize, midcrossFadeSize)* overAllVolume; 
		audioPlayerHighOff.volume = GetCrossFadeEnvelope(midCrossFadeSpot, highCrossFadeSpot , midcrossFadeSize, highcrossFadeSize)* overAllVolume;   

	}
	
	/// <summary>
	/// Returns a band gain: 0 outside onPt - halfOn to offPt + halfOff, a sine rise across onPt ±
	/// halfOn, a fall across offPt ± halfOff, and 1 in between. With onPt 2000, offPt 4000 and
	/// sizes 400: 0 at 1700, 1 from 2200 to 3800, and 0 again at 4200.
	/// </summary>
	private float GetCrossFadeEnvelope(float onPt, float offPt, float crossfadesizeOn, float crossfadesizeOff)
	{
		float halfOn = crossfadesizeOn / 2.0f;
		float halfOff = crossfadesizeOff / 2.0f;
		
		if (engineRevs < onPt - halfOn)
		{
			return 0;
		}
		
		if (engineRevs > offPt + halfOff)
		{
			return 0;
		}
		
		if (engineRevs < onPt + halfOn)
		{
			return GetCrossFadeVolumeOn(onPt, crossfadesizeOn);
		}
		
		if (engineRevs > offPt - halfOff)
		{
			return GetCrossFadeVolumeOff(offPt, crossfadesizeOff); 
		}
		return 1;
	}
	
	/// <summary>
	/// Maps revs across the fade window onto a quarter sine, 90 degrees spread over crossfadesize
	/// revs. With point 2000 and size 400 the window is 1800 to 2200 at 0.225 degrees per rev; at
	/// 2000 the angle is 45 and the gain is about 0.707.
	/// </summary>
	private float GetCrossFadeVolumeOn(float crossfadePoint, float crossfadesize)
	{
		// Create a playback point between 0 and crossfade size

		float xEnvPos = 0;
		float halfFadeSize = crossfadesize / 2.0f;
		float crossFadeSpot = crossfadePoint;
		float crossFadeStart = (crossFadeSpot - halfFadeSize);
		float crossFadeEnd = (crossFadeSpot + halfFadeSize);
		float crossFadeYvalue = 1;
		
		float stepsize = 90.0f / crossfadesize; 
		
		if (engineRevs < crossFadeStart)
		{
			return 0;
		}
		
		if (engineRevs > crossFadeEnd)
		{
			return crossFadeYvalue;
		}
		
		float posInCrossFade = (engineRevs - crossFadeStart) * stepsize;
		
		xEnvPos = Mathf.Sin(posInCrossFade * Mathf.Deg2Rad);

		if (xEnvPos > 1)
		{
			xEnvPos = 1;
		}

		if (xEnvPos < 0)
		{
			xEnvPos = 0;
		}

        return xEnvPos;
	}
	
	/// <summary>
	/// One minus the rising curve, so where one layer falls and the next rises over the same spot
	/// and size, their gains sum to 1; at the centre they are 0.293 and 0.707.
	/// </summary>
	private float GetCrossFadeVolumeOff(float crossfadePoint, float crossfadesize)
	{
		return 1.0f - GetCrossFadeVolumeOn(crossfadePoint, crossfadesize);
	}
	
	/// <summary>
	/// Splits each band between its on-load and off-load layer: on layers get volume × load and off
	/// layers volume × (1 - load). Example: volume 0.8 and load 0.75 target 0.6 on and 0.2 off
	/// before smoothing. Idle is not split.
	/// </summary>
	private void ManageLoadFades()
	{       
		// Get Load Targets
		float onLoad = engineLoad;
		float offLoad = (1f - engineLoad);
		
		audioPlayerLowOnTargetVolume = audioPlayerLowOn.volume * onLoad;   
		audioPlayerMidOnTargetVolume = audioPlayerMidOn.volume * onLoad; 
		audioPlayerHighOnTargetVolume = audioPlayerHighOn.volume * onLoad;     
		audioPlayerLowOffTargetVolume = audioPlayerLowOff.volume * offLoad;   
		audioPlayerMidOffTargetVolume = audioPlayerMidOff.volume * offLoad; 
		audioPlayerHighOffTargetVolume = audioPlayerHighOff.volume * offLoad;   
		
		float smoothVal = 0.075f;
		
		// Smooth to Targets & Set Values
		audioPlayerLowOn.volume = AudioHelper.Smooth(audioPlayerLowOnTargetVolume, audioPlayerLowOn.volume, smoothVal) * overAllVolume;   
		audioPlayerMidOn.volume = AudioHelper.Smooth(audioPlayerMidOnTargetVolume, audioPlayerMidOn.volume, smoothVal) * overAllVolume; 
		audioPlayerHighOn.volume = AudioHelper.Smooth(audioPlayerHighOnTargetVolume, audioPlayerHighOn.volume, smoothVal) * overAllVolume;     
		audioPlayerLowOff.volume = AudioHelper.Smooth(audioPlayerLowOffTargetVolume, audioPlayerLowOff.volume, smoothVal) * overAllVolume;   
		audioPlayerMidOff.volume = AudioHelper.Smooth(audioPlayerMidOffTargetVolume, audioPlayerMidOff.volume, smoothVal) * overAllVolume; 
		audioPlayerHighOff.volume = AudioHelper.Smooth(audioPlayerHighOffTargetVolume, audioPlayerHighOff.volume, smoothVal) * overAllVolume;   
	}
	
	/// <summary>
	/// Targets pitch = revs / sweet spot for every layer, with the on and off layers of a band
	/// sharing a target, and eases each source toward it through AudioHelper.Smooth.
	/// </summary>
	private void ManagePitches()
	{      
		// Get Sweet Spot Targets
		audioPlayerIdleTargetPitch = this.GetSweetSpotPitch(idleSweetSpot);
		audioPlayerLowOnTargetPitch = this.GetSweetSpotPitch(lowSweetSpot);
		audioPlayerMidOnTargetPitch = this.GetSweetSpotPitch(midSweetSpot);    
		audioPlayerHighOnTargetPitch = this.GetSweetSpotPitch(highSweetSpot);     
		audioPlayerLowOffTargetPitch = this.GetSweetSpotPitch(lowSweetSpot);   
		audioPlayerMidOffTargetPitch = this.GetSweetSpotPitch(midSweetSpot);    
		audioPlayerHighOffTargetPitch = this.GetSweetSpotPitch(highSweetSpot);   
		
		float smoothVal = 0.075f;
		
		// Smooth to Targets & Set Values
		audioPlayerIdle.pitch = AudioHelper.Smooth(audioPlayerIdleTargetPitch, audioPlayerIdle.pitch, smoothVal);
		audioPlayerLowOn.pitch = AudioHelper.Smooth(audioPlayerLowOnTargetPitch, audioPlayerLowOn.pitch, smoothVal);  
		audioPlayerMidOn.pitch = AudioHelper.Smooth(audioPlayerMidOnTargetPitch, audioPlayerMidOn.pitch, smoothVal);  
		audioPlayerHighOn.pitch = AudioHelper.Smooth(audioPlayerHighOnTargetPitch, audioPlayerHighOn.pitch, smoothVal);    
		audioPlayerLowOff.pitch = AudioHelper.Smooth(audioPlayerLowOffTargetPitch, audioPlayerLowOff.pitch, smoothVal); 
		audioPlayerMidOff.pitch = AudioHelper.Smooth(audioPlayerMidOffTargetPitch, audioPlayerMidOff.pitch, smoothVal);   
		audioPlayerHighOff.pitch = AudioHelper.Smooth(audioPlayerHighOffTargetPitch, audioPlayerHighOff.pitch, smoothVal);  
	}

	/// <summary>
	/// Applies the final gain and advances the global fade. Below a fade of 0.2 everything is
	/// muted; otherwise the gain is the fade times the effects setting, and it is 0 outside the
	/// Stunt game state. Earlier stages rebuild these volumes every frame, so the multiplication
	/// does not compound.
	/// </summary>
	private void ManageOverallVolume()
	{

		if (globalFadeUp < 0.2f)
		{
			globalFadeUpVol = 0f;
			overAllVolume = 0f;
		}
	
		else
		{
			globalFadeUpVol = globalFadeUp;
			overAllVolume = 1f;
		}

		float allVol = Settings.comp.sfxVolume * globalFadeUpVol;

		if(Game.comp.GetGameState() != Game.GameState.Stunt)
		{
			allVol = 0;
			overAllVolume = 0.0f;
		}

		audioPlayerIdle.volume = audioPlayerIdle.volume * allVol;
		audioPlayerLowOn.volume = audioPlayerLowOn.volume * allVol;
		audioPlayerMidOn.volume = audioPlayerMidOn.volume * allVol;
		audioPlayerHighOn.volume = audioPlayerHighOn.volume * allVol;
		audioPlayerLowOff.volume = audioPlayerLowOff.volume * allVol;
		audioPlayerMidOff.volume = audioPlayerMidOff.volume * allVol;
		audioPlayerHighOff.volume = audioPlayerHighOff.volume * allVol;
		audioPlayerSkids.volume = audioPlayerSkids.volume * allVol;


		// At step 0.0025, sound starts after about 80 frames and is full after about 400; at 0.05
		// this takes about 4 and 20 frames. A negative step fades out and stops at 0.
		globalFadeUp = globalFadeUp + globalFadeStep;

		if(globalFadeUp > 1f)
		{
			globalFadeUp = 1f;
		}

		if(globalFadeUp < 0f)
		{
			globalFadeUp = 0f;
		}

	}
	
	/// <summary>
	/// Example: revs 3000 against a sweet spot of 2000 give pitch 1.5.
	/// </summary>
	private float GetSweetSpotPitch(float sweetSpot)
	{
		float currentPitch = (float)engineRevs / (float)sweetSpot;
		return currentPitch;
	}
	
	/// <summary>
	/// Zeros any layer whose channel flag is off, after load fading and before the final gain.
	/// </summary>
	private void ManageFaders()
	{
		if (idleChannelOn == false) 
		{
			audioPlayerIdle.volume = 0;
		} 
		
		if (lowChannelOn == false) 
		{
			audioPlayerLowOn.volume = 0;
		} 
		
		if (midChannelOn == false)
		{
			audioPlayerMidOn.volume = 0;
		}       
		
		if (highChannelOn == false) 
		{
			audioPlayerHighOn.volume = 0;
		} 
		
		if (lowChannelOff == false) 
		{
			audioPlayerLowOff.volume = 0;
		} 
		
		if (midChannelOff == false)
		{
			audioPlayerMidOff.volume = 0;
		}   
		
		if (highChannelOff == false) 
		{
			audioPlayerHighOff.volume = 0;
		}

	}
	
	private AudioDistortionFilter InitAudioDistortionFilter()
	{
		AudioDistortionFilter currentAudio;

		currentAudio = (AudioDistortionFilter)this.audioHost.AddComponent(typeof(AudioDistortionFilter)); 
		
		return currentAudio;
	}
	
	/// <summary>
	/// Copies a preset's clips, rev limits, crossfade values and sweet spots into fields; the clips
	/// take effect only when setEngineType builds new sources from them.
	/// </summary>
	private void ImportEngineProperties(EnginePropertiesClass engineProperties) 
	{
		
		idleLoop = engineProperties.idleLoop;       
		lowOff = engineProperties.lowOff; 
		lowOn = engineProperties.lowOn; 
		midOff = engineProperties.midOff;  
		midOn = engineProperties.midOn;     
		highOff = engineProperties.highOff; 
		highOn = engineProperties.highOn;   
		
		UpperRevLimit = engineProperties.UpperRevLimit; 
		LowerRevLimit = engineProperties.LowerRevLimit;   
		
		idleCrossFadeSpot = engineProperties.idleCrossFadeSpot;
		lowCrossFadeSpot = engineProperties.lowCrossFadeSpot;
		midCrossFadeSpot = engineProperties.midCrossFadeSpot;
		highCrossFadeSpot = engineProperties.highCrossFadeSpot;   
		idlecrossFadeSize = engineProperties.idlecrossFadeSize;
		lowcrossFadeSize = engineProperties.lowcrossFadeSize;
		midcrossFadeSize = engineProperties.midcrossFadeSize;
		highcrossFadeSize = engineProperties.highcrossFadeSize;
		
		idleSweetSpot = engineProperties.idleSweetSpot;
		lowSweetSpot = engineProperties.lowSweetSpot;
		midSweetSpot = engineProperties.midSweetSpot;
		highSweetSpot = engineProperties.highSweetSpot;
		

	}
	
	/// <summary>
	/// UpdateGears calls this every frame, so a value set from outside is replaced on the next
	/// Update.
	/// </summary>
	public static void setRPM(int rpm)
	{
		engineRevs = (float)rpm;
	}
	
	/// <summary>
	/// Only queues the swap; UpdateEngineType performs it, so static callers need no instance.
	/// </summary>
	public static void ResetEngineType(int type)
	{
		resetEngineID = type;
	}
	
	/// <summary>
	/// Loads preset type from m_EngineProperties, stops and destroys the seven loop sources and
	/// recreates them on audioHost with the new clips. It then resets revs, load, rpm, speed,
	/// throttle and mode, and sets globalFadeUp to 0 so the new engine fades in.
	/// </summary>
	public  void setEngineType(int type)
	{
		EnginePropertiesClass engineProperties;
		engineProperties = this.m_EngineProperties[type];
		this.ImportEngineProperties(engineProperties);
		
		if (audioPlayerIdle) 
		{
			audioPlayerIdle.Stop();
			Destroy(audioPlayerIdle);
		}
		
		if (audioPlayerLowOn) 
		{
			audioPlayerLowOn.Stop();
			Destroy(audioPlayerLowOn);
		}
		
		if (audioPlayerMidOn) 
		{
			audioPlayerMidOn.Stop();
			Destroy(audioPlayerMidOn);
		}
		
		if (audioPlayerHighOn) 
		{
			audioPlayerHighOn.Stop();
			Destroy(audioPlayerHighOn);
		}
		
		if (audioPlayerLowOff) 
		{
			audioPlayerLowOff.Stop();
			Destroy(audioPlayerLowOff);
		}
		
		if (audioPlayerMidOff) 
		{
			audioPlayerMidOff.Stop();
			Destroy(audioPlayerMidOff);
		}
		
		if (audioPlayerHighOff) 
		{
			audioPlayerHighOff.Stop();
			Destroy(audioPlayerHighOff);
		}
		
		
		audioPlayerIdle = AudioHelper.InitAudioSource(this.idleLoop, 0, this.audioHost);
		audioPlayerLowOn = AudioHelper.InitAudioSource(this.lowOn, 0, this.audioHost);
		audioPlayerMidOn = AudioHelper.InitAudioSource(this.midOn, 0, this.audioHost);
		audioPlayerHighOn = AudioHelper.InitAudioSource(this.highOn, 0, this.audioHost);
		audioPlayerLowOff = AudioHelper.InitAudioSource(this.lowOff, 0, this.audioHost);
		audioPlayerMidOff = AudioHelper.InitAudioSource(this.midOff, 0, this.audioHost);
		audioPlayerHighOff = AudioHelper.InitAudioSource(this.highOff, 0, this.audioHost);
		
		// Every gear uses the engine's upper limit as its upshift point.
		for (int i = 0; i < 6; i++)
		{
			this.gearlimitsUpper[i] = m_EngineProperties [type].UpperRevLimit;
		}

		currentID = engineProperties.ID;

		engineLoad = 0f;
		engineLoadApplied = 0f;
		engineRevs = (float) LowerRevLimit;
		engineRevsPrev = (float) LowerRevLimit;
		rpm = LowerRevLimit;

		EnginePlayer.SetAccelerating(false);
		EnginePlayer.SetMode((int)EngineModes.Neutral);
		EnginePlayer.setSpeed(0);
		globalFadeUp = 0f;

	}

	/// <summary>
	/// Stops any existing one-shot and skid sources and then creates new ones on audioHost from the
	/// inspector clips; skids use the same helper as the engine loops, the rest the NoLoop variant.
	/// </summary>
	private void setClips()
	{

		// Cleanup old stuff
		if (audioPlayerCollision) 
		{
			audioPlayerCollision.Stop();
		}

		if (audioPlayerLanding) 
		{
			audioPlayerLanding.Stop();
		}

		if (audioPlayerSplash) 
		{
			audioPlayerSplash.Stop();
		}

		if (audioPlayerTakeOff) 
		{
			audioPlayerTakeOff.Stop();
		}

		if (audioPlayerSkids) 
		{
			audioPlayerSkids.Stop();
		}

		if (audioPlayerExplosion) 
		{
			audioPlayerExplosion.Stop();
		}

		audioPlayerCollision = AudioHelper.InitAudioSourceNoLoop(collisionClip, 0, this.audioHost);
		audioPlayerLanding = AudioHelper.InitAudioSourceNoLoop(landingClip, 0, this.audioHost);
		audioPlayerSplash = AudioHelper.InitAudioSourceNoLoop(splashClip, 0, this.audioHost);
		audioPlayerTakeOff = AudioHelper.InitAudioSourceNoLoop(takeOffClip, 0, this.audioHost);
		audioPlayerSkids = AudioHelper.InitAudioSource(skidClip, 0, this.audioHost);
		audioPlayerExplosion = AudioHelper.InitAudioSourceNoLoop(explosionClip, 0, this.audioHost);
	}


    public int getEngineType() 
    {
		return currentID;
    }
        
	public float getEngineRevs()
	{
		return engineRevs;
	}
        
	public static float getEngineLoad()
	{
		return engineLoad;
	}
        
	/// <summary>
	/// Instance setters that write static flags, so they change the state shared by all instances.
	/// </summary>
	public void setIdleChannel(bool on)
	{
		idleChannelOn = on;
	}
        public void setLowChannelOn(bool on)
	{
		lowChannelOn = on;
	}
        public void setMidChannelOn(bool on)
	{
		midChannelOn = on;
	}
        public void setHighChannelOn(bool on)
	{
		highChannelOn = on;
	}
        public void setLowChannelOff(bool on)
	{
		lowChannelOff = on;
	}
        public void setMidChannelOff(bool on)
	{
		midChannelOff = on;
	}
        public void setHighChannelOff(bool on)
	{
		highChannelOff = on;
	}
	
	public static void SetAccelerating(bool isAccelerating)
	{
			accelPressed = isAccelerating;
	}

	public static void SetBraking(bool isBraking)
	{
		brakePressed = isBraking;
	}


	
	public static void SetMode(int modeIn)
	{
		mode = modeIn;
	}

	public static void SetPrevMode(int modeIn)
	{
		prevMode = modeIn;
	}

	public static int GetMode()
	{
		return mode;
	}
	
	/// <summary>
	/// Acts only on a frame where the mode changed; entering Flying re-arms landing and splash, so
	/// each flight can play one of each.
	/// </summary>
	public static void UpdateModeChangeVars(int prevMode, int newMode)
	{
		
		if (prevMode == newMode)
		{
			
		}
		else
		{
			// Flying Vars
			if (newMode == (int)EngineModes.Flying)
			{
				EnginePlayer.TriggerTakeOff();
				enableLanding = true;
				enableSplash = true;
			}
				
		}
	}
	
	public static void setSpeed(float speedIn)
	{
		speed = speedIn;
	}

	public static float GetSpeed()
	{
		return speed;
	}

	/// <summary>
	/// Opens or closes all seven channel gates and resets revs, speed, gear and mode to idle.
	/// Switching on makes the loops audible, because the gates start closed.
	/// </summary>
	public static void SwitchOnOffEngine(bool onoroff)
	{
		idleChannelOn = onoroff;
		lowChannelOn = onoroff;
		midChannelOn = onoroff;
		highChannelOn = onoroff;
		lowChannelOff = onoroff;
		midChannelOff = onoroff;
		highChannelOff = onoroff;
		setRPM(LowerRevLimit);
		setSpeed(0);
		gear = 1;
		SetMode((int)EngineModes.Neutral);
	}

	/// <summary>
	/// Silences output and restarts the slow fade-in at 0.0025 per frame.
	/// </summary>
	public static void ResetVolumes()
	{
		globalFadeUp = 0f;
		globalFadeStep = 0.0025f;
	}

	/// <summary>
	/// Pause sets a negative fade step so the sound fades out, and unpause fades it back in at
	/// 0.05. Stunt Play and Restart fade in slowly, and Play also arms the explosion; Completed and
	/// Failed fade out. ManageOverallVolume recomputes overAllVolume every frame, so the fade step
	/// is what carries these changes forward.
	/// </summary>
	public bool Listen(IBroadcast broadcast)
	{
				
		if(broadcast.name == "PauseStateChangedBroadcast")
		{
			bool state = (bool)broadcast.content;
			
			// Paused
			if(state)
			{
				overAllVolume = 0.0f;
				globalFadeStep = -0.05f;
			}
			
			else // Unpaused
			{
				overAllVolume = 1.0f;
				globalFadeStep = 0.05f;
			}

		}

		if(broadcast.name == "StuntBroadcast")
		{
			StuntBroadcast.Content state =  (StuntBroadcast.Content) broadcast.content;
			
			if(state == StuntBroadcast.Content.Play)
			{
				globalFadeStep = 0.0025f;   // Fade in slower
				enableExplosion = true;
			}

			if(state == StuntBroadcast.Content.Completed)
			{
				globalFadeStep = -0.05f;
			}

			if(state == StuntBroadcast.Content.Restart)
			{
				globalFadeStep = 0.0025f;
			}

			if(state == StuntBroadcast.Content.Failed)
			{
				globalFadeStep = -0.05f;
			}
			
		}
		
		return false;
	}
}
