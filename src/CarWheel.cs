using UnityEngine;

/// <summary>
/// Turns a wheel model to match its collider: spin from the collider's rpm, steering from its
/// steer angle. A flipped (right-hand) model is mirrored in X. CarWheels adds this to each model.
/// </summary>
public class CarWheel : MonoBehaviour
{
	private WheelCollider m_WheelCollider;
	private bool m_IsFlipped;
	private float m_SpinAngle;

	public WheelCollider wheelCollider
	{
		get { return m_WheelCollider; }
		set { m_WheelCollider = value; }
	}

	/// <summary>
	/// Mirroring goes through the scale, so spin and steering need no change of sign.
	/// </summary>
	public bool isFlipped
	{
		get { return m_IsFlipped; }
		set
		{
			m_IsFlipped = value;
			Vector3 scale = transform.localScale;
			scale.x = m_IsFlipped ? -Mathf.Abs(scale.x) : Mathf.Abs(scale.x);
			transform.localScale = scale;
		}
	}

	void Update()
	{
		// Without a collider (removed by CarWheels) the model keeps its last pose.
		if (m_WheelCollider == null)
		{
			return;
		}

		// rpm * 360 / 60 gives degrees per second.
		m_SpinAngle = Mathf.Repeat(m_SpinAngle + (m_WheelCollider.rpm * 6.0f * Time.deltaTime), 360.0f);
		transform.localRotation = Quaternion.Euler(m_SpinAngle, m_WheelCollider.steerAngle, 0.0f);
	}
}
