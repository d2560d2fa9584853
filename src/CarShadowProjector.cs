using UnityEngine;

/// <summary>
/// Keeps a shadow projector over the car, turned with the car's heading. Without a light it looks
/// straight down from m_Height above the car (the blob shadow). With a directional light (the
/// stunt's, given to the dynamic shadow) it sits m_Height back along the light and looks the way
/// the light shines, so the shadow falls where that light would cast it.
/// </summary>
public class CarShadowProjector : MonoBehaviour
{
	public float m_Height = 10.0f;

	private Light m_DirectionalLight;

	public Light directionalLight
	{
		get { return m_DirectionalLight; }
		set { m_DirectionalLight = value; }
	}

	// After the car has moved this frame.
	void LateUpdate()
	{
		if (Car.comp == null)
		{
			return;
		}

		Transform car = Car.comp.transform;
		Vector3 direction = (m_DirectionalLight != null) ? m_DirectionalLight.transform.forward : Vector3.down;
		transform.position = car.position - (direction * m_Height);
		transform.rotation = Quaternion.LookRotation(direction, car.forward);
	}
}
