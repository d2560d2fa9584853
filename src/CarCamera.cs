/*
 * Chase camera that follows the car's camera target from behind and above, easing toward its
 * heading and height, and switches to a rising fixed-point view when a challenge fails. Update
 * places the target object from StuntCommon settings, then LateUpdate positions the camera
 * relative to it, so the target's offset is already current when the camera reads it. Heading and
 * height only ease on frames where the car's ticker has changed, using the time gathered since the
 * last change. Challenge broadcasts either snap the camera behind the car or start the fail view,
 * whose state is static and shared.
 */
using UnityEngine;

public class CarCamera : CustomMonoBehaviour, IBroadcastListener
{
	protected Transform target;
	protected float distance = 10.0f;
	protected float height = 5.0f;
	/// <summary>
	/// Ticker value seen on the previous LateUpdate; a difference means the car advanced since
	/// then.
	/// </summary>
	private int lastticker = 0;
	/// <summary>
	/// Time gathered across frames without a ticker change, spent and cleared on the next change.
	/// </summary>
	private float deltatime = 0;
	/// <summary>
	/// Last heading gap in degrees (0 to 180); larger gaps make the camera turn faster next time.
	/// </summary>
	private float lastrotdiff = 0;
	private float ideallocalY;
	private float lastlocalY;
	/// <summary>
	/// Smoothed extra height from two-wheel driving and the vehicle shape.
	/// </summary>
	private float heightadder = 0.0f;
	
	/// <summary>
	/// Fail-view state lives in statics so the static setup methods can switch it on; 1 means the
	/// fail view is active.
	/// </summary>
	private static int failcamera = 0;
	private static Vector3 failcameracentre;
	private static float failcameracounter = 0;

	int idChassisHashCode;
	int idRoofHashCode;
	int idmotorhomehashcode;
	int idwhitevanhashcode;
	int idtractorhashcode;
	int idgardenshedhashcode;
	int idcanoehashcode;

	/// <summary>
	/// Activation and restart snap the camera behind the car; failure starts the fail view.
	/// </summary>
	bool IBroadcastListener.Listen(IBroadcast broadcast)
	{
		if (broadcast.name == "ChallengeManagerBroadcast") {
			ChallengeManagerBroadcast.Content content = (ChallengeManagerBroadcast.Content) broadcast.content;

			if (content == ChallengeManagerBroadcast.Content.ActivatedChallenge) {
				Restart();
			}
			else if (content == ChallengeManagerBroadcast.Content.RestartedChallenge) {
				Restart();
			}
			else if (content == ChallengeManagerBroadcast.Content.ChallengeFailed) {
				SetupFailCamera();
			}
		}

		return false;
	}

	protected virtual void Start()
	{
		target = Car.comp.cameraTarget;
		lastlocalY = StuntCommon.comp.cameraLookAt.y;
		
		m_BroadcastListenerHelper = new BroadcastListenerHelper(BroadcastManager.comp, this, new[] { "ChallengeManagerBroadcast" });	
		m_BroadcastListenerHelper.Attach();
		
		failcamera = 0;
		Restart();

		// Hash codes of the ID strings, compared with the selected chassis and roof in
		// UseHigherCamera.
		string val = "ID_motorhome";
		idmotorhomehashcode = val.GetHashCode();
		val = "ID_whitevan";
		idwhitevanhashcode = val.GetHashCode();
		val = "ID_tractor";
		idtractorhashcode = val.GetHashCode();
		val = "ID_gardenshed";
		idgardenshedhashcode = val.GetHashCode();
		val = "ID_canoe";
		idcanoehashcode = val.GetHashCode();
		// Chassis and roof codes are only filled while playing a goal, which is also the only
		// branch that reads them.
		if (Game.comp.IsPlayingGoal()) {
			val = Goals.GetChassisIDstring(Game.comp.selectedGoal);
			idChassisHashCode = val.GetHashCode();
			
			val = Goals.GetRoofIDstring(Game.comp.selectedGoal);
			idRoofHashCode = val.GetHashCode();
		}
	}
	
	protected virtual void Update()
	{
		height = StuntCommon.comp.cameraHeight;
		distance = StuntCommon.comp.cameraDistance;

		ideallocalY = StuntCommon.comp.cameraLookAt.y;

		// Barrel rolls and two-wheel driving bring the look-at point down to the target's own
		// height.
		if (Car.comp.GetIsBarrelRolling()) {
			ideallocalY = 0.0f;
		}

		if (Car.comp.GetIsDrivingOnTwoWheels()) {
			ideallocalY = 0.0f;
		}

		// Eases at rate deltaTime*5; at 60 fps each frame covers about 8% of the remaining gap.
		lastlocalY = Mathf.Lerp(lastlocalY, ideallocalY, Time.deltaTime * 5);

		Vector3 pos = StuntCommon.comp.cameraLookAt;
		pos.y = lastlocalY;

		target.transform.localPosition = pos;
	}

	protected virtual void LateUpdate()
	{
		// Early out if we don't have a target
		if (!target)
			return;

		// Calculate the current rotation angles
		float targetRotationAngle = target.eulerAngles.y;
		float targetHeight = target.position.y + height;
		float currentRotationAngle = transform.eulerAngles.y;
		float currentHeight = transform.position.y;

		float extraheight = 0;

		if (Car.comp.GetIsDrivingOnTwoWheels()) {
			extraheight += 2.0f;
		}

		// The added height is eased rather than applied at once, so switching to two wheels lifts
		// the camera smoothly.
		extraheight += UseHigherCamera();

		heightadder = Mathf.Lerp(heightadder, extraheight, Time.deltaTime * 5);

		targetHeight += heightadder;
		
		float slowness = 0.5f;
		float howquickwhengoingdown = 2.5f;
		
		float newfactor;
		float newfactor2;
		
		// On a ticker change the time gathered so far, including this frame, becomes the step and
		// is then cleared. For example 0.02 s gives height factor 2.5*0.02 = 0.05.
		if (lastticker != Car.comp.m_ticker)
		{
			deltatime += Time.deltaTime;
			newfactor = slowness * deltatime;
			newfactor2 = howquickwhengoingdown * deltatime;
			deltatime = 0;
		}
		else {
			deltatime += Time.deltaTime;
			newfactor = slowness * deltatime;
			newfactor2 = howquickwhengoingdown * deltatime;			
		}
		
		// The turn rate grows with last frame's gap: 0.5*0.02 s*30 degrees = 0.3, capped at 1 so
		// the lerp never overshoots.
		newfactor *= lastrotdiff;
	
		if (newfactor > 1)
		{
			newfactor = 1;
		}		
		
		
		if (lastticker != Car.comp.m_ticker)
		{
			currentRotationAngle = Mathf.LerpAngle(currentRotationAngle, targetRotationAngle, newfactor);
		}
		
		// While flying with world rotation on, the camera takes the target's heading directly.
		if (StuntCommon.comp.worldrotatecamera && Car.comp.isFlying)
		{
			currentRotationAngle = targetRotationAngle;
		}
		
		// The absolute gap is folded into 0 to 180, so 350 against 10 gives 340, then 20.
		float rotdiff = currentRotationAngle - targetRotationAngle;
		if (rotdiff < 0) { rotdiff = -rotdiff; }
		if (rotdiff > 180) { rotdiff = 360 - rotdiff; }		
		lastrotdiff = rotdiff;

		// The camera climbs 1.5 times faster than it drops, so 0.05 becomes 0.075.
		if (currentHeight < targetHeight) {
			newfactor2 *= 1.5f;
		}
		
		if (newfactor2 > 1) {
			newfactor2 = 1;
		}
		
		if (lastticker != Car.comp.m_ticker)
		{
			currentHeight = Mathf.Lerp(currentHeight, targetHeight, newfactor2);
		}

		lastticker = Car.comp.m_ticker;
				
		if (failcamera == 1)
		{
			// On the first fail frame the current position is captured as the fixed point.
			if (failcameracounter == 0)
				failcameracentre = transform.position;
			
			Vector3 pos = failcameracentre;
			
			transform.position = pos;
			transform.LookAt(target);
			
			// The fixed point rises 3 units per second for the first 5 seconds, then holds while
			// the camera keeps looking at the target.
			if (failcameracounter < 5)
			{
				failcameracentre.y += Time.deltaTime * 3;
			}			
			
			failcameracounter += Time.deltaTime;
		}
		else
		{
			// Convert the angle into a rotation, by which we then reposition the camera
			if (StuntCommon.comp.worldrotatecamera)
			{
				// Takes pitch and roll from the target, so the offset tilts with the car; the
				// height is still replaced by the eased height, and up follows the target.
				Quaternion currentRotation = Quaternion.Euler(target.eulerAngles.x, currentRotationAngle, target.eulerAngles.z);
			
				// Set the position of the camera on the x-z plane to:
				// distance meters behind the target
				transform.position = target.position;
				transform.position -= currentRotation * Vector3.forward * distance;
				
				// Set the height of the camera
				Vector3 hambob = new Vector3(transform.position.x, currentHeight, transform.position.z);
				transform.position = hambob;
			
				transform.LookAt(target, target.up);
			}
			else
			{
				// Only the heading is used, so the camera stays level with world up.
				Quaternion currentRotation = Quaternion.Euler(0, currentRotationAngle, 0);
			
				// Set the position of the camera on the x-z plane to:
				// distance meters behind the target
				transform.position = target.position;
				transform.position -= currentRotation * Vector3.forward * distance;
				
				// Set the height of the camera
				Vector3 hambob = new Vector3(transform.position.x, currentHeight, transform.position.z);
				transform.position = hambob;
			
				transform.LookAt(target);
			}
		}
	}

	/// <summary>
	/// Returns extra height for certain chassis on car 2 and roofs on car 1, identified by hash in
	/// goals or by index otherwise. The tractor case also sets distance to 11, which lasts until
	/// Update reloads distance on the next frame.
	/// </summary>
	private float UseHigherCamera() {

		float result = 0.0f;

		if (Game.comp.selectedCar == 2u)
		{
			if (Game.comp.IsPlayingGoal ()) {
				if (idChassisHashCode == idmotorhomehashcode) {
					result = 2.0f;
				} else if (idChassisHashCode == idwhitevanhashcode) {
					result = 1.0f;
				} else if (idChassisHashCode == idtractorhashcode) {
					distance = 11.0f;
					result = 1.5f;
				}
			}
			else
			{
				if (PlayerProgress.WhichChassisSelected[2, Game.comp.selectedStunt] == 1)
				{
					result = 2.0f;
				}
				if (PlayerProgress.WhichChassisSelected[2, Game.comp.selectedStunt] == 3)
				{
					result = 1.0f;
				}
				if (PlayerProgress.WhichChassisSelected[2, Game.comp.selectedStunt] == 7)
				{
					distance = 11.0f;
					result = 1.5f;
				}
			}
		}
		if (Game.comp.selectedCar == 1u)
		{
			if (Game.comp.IsPlayingGoal ()) {
				if (idRoofHashCode == idgardenshedhashcode) {
					result = 1.0f;
				} else if (idRoofHashCode == idcanoehashcode) {
					result = 1.0f;
				}
			}
			else
			{
				if (PlayerProgress.WhichRoofSelected[1, Game.comp.selectedStunt] == 3)
				{
					result = 1.0f;
				}
				if (PlayerProgress.WhichRoofSelected[1, Game.comp.selectedStunt] == 4)
				{
					result = 1.0f;
				}
			}
		}
		return result;
	}

	protected virtual void OnDestroy()
	{
		m_BroadcastListenerHelper.Detach();
	}
	
	/// <summary>
	/// Places the camera behind the target at once, with no easing, and ends any fail view. Called
	/// from Start before any Update, so it uses the field defaults for distance and height.
	/// </summary>
	protected virtual void Restart()
	{		

		failcamera = 0;
		
		// Calculate the current rotation angles
		float currentRotationAngle = target.eulerAngles.y;
		float currentHeight = target.position.y + height;
		
		// Convert the angle into a rotation, by which we then reposition the camera
		Quaternion currentRotation = Quaternion.Euler(0, currentRotationAngle, 0);
		
		// Set the position of the camera on the x-z plane to:
		// distance meters behind the target
		transform.position = target.position;
		transform.position -= currentRotation * Vector3.forward * distance;
		
		// Set the height of the camera
		Vector3 hambob = new Vector3(transform.position.x, currentHeight, transform.position.z);
		transform.position = hambob;
		
		transform.LookAt(target);
		
	}
	
	/// <summary>
	/// Only starts the fail view when it is off, so repeat calls don't restart the rise timer.
	/// </summary>
	public static void SetupFailCamera()
	{
		if (failcamera == 0)
		{
			failcamera = 1;
			failcameracounter = 0;
		}
	}
	
	//just for the basketball
	public static void SetupBasketBallCamera()
	{
		if (failcamera == 0)
		{
			failcamera = 1;
			failcameracounter = 0;
		}		
	}
}
