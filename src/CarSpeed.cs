using UnityEngine;

/// <summary>
/// The car's speed along its own forward axis, read from the rigidbody, so it is negative while
/// reversing. Car adds this at runtime.
/// </summary>
public class CarSpeed : MonoBehaviour
{
	// Metres per second to miles and kilometres per hour.
	private static readonly float MPS_TO_MPH = 2.236936f;
	private static readonly float MPS_TO_KPH = 3.6f;

	private Rigidbody m_Rigidbody;

	public float milesPerHour { get { return metresPerSecond * MPS_TO_MPH; } }

	public float kilometresPerHour { get { return metresPerSecond * MPS_TO_KPH; } }

	private float metresPerSecond { get { return Vector3.Dot(m_Rigidbody.velocity, transform.forward); } }

	void Awake()
	{
		m_Rigidbody = rigidbody;
	}
}
