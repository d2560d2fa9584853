using UnityEngine;

/// <summary>
/// Sits on the car and controls all its gameplay-related input, such as accelerting,
/// alteration of pitch and roll when in the air.
/// 
/// Note:
///   
///   This script should be completely independent from physics-related characteristics
///   of the car, such as its engine RPM, velocity, gravity and acceleration. Those should
///   all be in the Car script.
///   
/// </summary>
public class CarControl : CustomMonoBehaviour, IBroadcastListener
{
	public Car m_Car;
	public float m_TiltMin = 0.05f;
	public float m_TiltMax = 0.1f;

	private float m_TiltHorizontalFactorMin;
	private float m_TiltHorizontalFactorMax;
	private float m_TiltVerticalFactorMin;
	private float m_TiltVerticalFactorMax;
	private float? m_SavedAngle;
	
	private static CarControl m_Component = null;
	
	bool IBroadcastListener.Listen(IBroadcast broadcast)
	{
		if (broadcast.name == "PauseStateChangedBroadcast")
		{
			bool flag = (bool)broadcast.content;
			enabled = !flag;
		}
		else if (broadcast.name == "StuntBroadcast")
		{
			StuntBroadcast.Content content = (StuntBroadcast.Content) broadcast.content;
			if (content == StuntBroadcast.Content.Play)
			{
				// Input is zeroed on start and end so no leftover steering carries over.
				enabled = true;
				m_Car.inputHorizontal = 0;
				m_Car.inputVertical = 0;
			}
			else if (content == StuntBroadcast.Content.Completed || content == StuntBroadcast.Content.Failed)
			{
				m_Car.inputHorizontal = 0;
				m_Car.inputVertical = 0;
				enabled = false;
			}
		}
		return false;
	}

	public static CarControl comp
	{
		get
		{
			return m_Component;
		}
	}
	
	protected virtual void Start()
	{
		m_Component = this;
			
		// Index 0 and 1 of each config entry give the sensitivity range that the user's
		// accelerometer setting interpolates between.
		m_TiltHorizontalFactorMin = Dravevia.ConfigHandler.GetFloat("hTilt", 0);
		m_TiltHorizontalFactorMax = Dravevia.ConfigHandler.GetFloat("hTilt", 1);
		m_TiltVerticalFactorMin = Dravevia.ConfigHandler.GetFloat("vTilt", 0);
		m_TiltVerticalFactorMax = Dravevia.ConfigHandler.GetFloat("vTilt", 1);
				
		m_Car = Car.comp;
		
		// Input stays off until a stunt Play broadcast enables it.
		enabled = false;
		
		broadcasts = new[] { "PauseStateChangedBroadcast", "StuntBroadcast" };
		listenToBroadcasts = true;
	}
		
	protected virtual void Update ()
	{
		if (Settings.comp.controlType == Settings.ControlType.Accelerometer)
		{
			float lerpParam = Settings.comp.accelerometerSensitivity;
			
			Vector3 acceleration = Input.acceleration;
						
			float currentAngle;
			
			//this is bad, but it does work as long as we dont auto-rotate between the two existing landscape orientations
			if (Screen.orientation == ScreenOrientation.LandscapeRight) {
				currentAngle = Mathf.Atan2(acceleration.x, acceleration.z) * Mathf.Rad2Deg;
			}
			else
			{
				currentAngle = Mathf.Atan2(-acceleration.x, acceleration.z) * Mathf.Rad2Deg;
			}
									
			float? idealAngle = null;
			// Only angles strictly between 0 and 180 count as valid; others leave no reference for
			// pitch control.
			if (currentAngle > 0 && currentAngle < 180)
				idealAngle = currentAngle;

			float horSensitivity = Mathf.Lerp(m_TiltHorizontalFactorMin, m_TiltHorizontalFactorMax, lerpParam);
			
			float newInputHorizontal;
			
			if (Screen.orientation == ScreenOrientation.LandscapeRight)
			{
				newInputHorizontal = Mathf.Clamp (acceleration.y * horSensitivity, -1f, 1f);
			}
			else
			{
				newInputHorizontal = Mathf.Clamp (-acceleration.y * horSensitivity, -1f, 1f);
			}
	
			m_Car.inputHorizontal = newInputHorizontal;
			
			// In the air, pitch input is the tilt change since takeoff; with full sensitivity 1 a
			// 15 degree change gives 0.5, clamped to -1..1.
			if (m_Car.isFlying)
			{
				if (m_SavedAngle.HasValue && idealAngle.HasValue)
				{
					float angleChange = m_SavedAngle.Value - idealAngle.Value;
					
					float verSensitivity = Mathf.Lerp(m_TiltVerticalFactorMin, m_TiltVerticalFactorMax, lerpParam);
					angleChange *= verSensitivity;
	
					float newInputVertical = Mathf.Clamp(angleChange / 30.0f, -1f, 1f);
	
					m_Car.inputVertical = newInputVertical;
				}
			}
			else
			{
				// Save input data in case we become airborn
				if (idealAngle.HasValue)
					m_SavedAngle = idealAngle.Value;
				else
					m_SavedAngle = null;
			}
		}
		else if (Settings.comp.controlType == Settings.ControlType.TouchAndDrag)
		{
			if (TouchAndDrag.comp != null)
			{
				m_Car.inputHorizontal = TouchAndDrag.comp.horizontal;
				
				if (m_Car.isFlying)
				{
					m_Car.inputVertical = TouchAndDrag.comp.vertical;
				}
			}
		}
		else if (Settings.comp.controlType == Settings.ControlType.TouchButtons)
		{
			
		}
		
	}
	
	protected virtual void OnDestroy()
	{
		m_Component = null;
		
		listenToBroadcasts = false;
	}

}
