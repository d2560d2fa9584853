/*
 * Each LateUpdate moves the camera to the car plus an offset and aims it at the car, then
 * recomputes the offset used on the next frame.
 */
using UnityEngine;

public class IntroCamera : CustomMonoBehaviour
{
	public Vector3				m_OffsetFromCar = Vector3.zero;
	
	
	protected virtual void Start()
	{
	}
	
	protected virtual void Update()
	{
	}
	
	protected virtual void LateUpdate()
	{
		transform.position = Car.comp.transform.position + m_OffsetFromCar;
		transform.LookAt(Car.comp.transform);
		
		
		// The angle a swings between about -3.14 and 3.14 radians. The radius b runs from 3.5 to
		// 10 as (cos + 1) / 2 * 6.5 + 3.5, and the height is half the radius.
		float a = Mathf.Sin(Time.fixedTime / 4.0f); a *= 3.14f;
		float b = Mathf.Cos(Time.fixedTime / 3.0f); b ++; b /= 2.0f; b *= 6.5f; b += 3.5f;
		
		m_OffsetFromCar.x = ((Mathf.Sin(a)) * b);
		m_OffsetFromCar.z = ((Mathf.Cos(a)) * b);
		m_OffsetFromCar.y = ((b / 2.0f));	
	}
}
