/*
 * Orbits the garage camera around a look point near the world origin and eases it toward a
 * viewpoint chosen by the currently selected car part. Each Update turns the part into a target
 * heading, height and horizontal distance. It then moves three separate speeds (heading, height,
 * distance) toward those targets, with acceleration, a speed cap, braking near the target and a
 * small dead zone. Start is the only place the static instance is set, so comp stays null until it
 * has run.
 */
using UnityEngine;

public class GarageCamera : MonoBehaviour 
{
	// singleton instance
	static GarageCamera m_Component = null;	

	// instance accessor
	public static GarageCamera comp { get{ return m_Component; } }
	
	/// <summary>
	/// Per-frame step sizes for heading (radians added to cameraangle), height and distance; each
	/// stays within -0.1..0.1 and persists across frames, so movement eases in and out.
	/// </summary>
	float camspeed;
	float camyspeed;
	float camdspeed;
	/// <summary>
	/// Heading in radians; 3.925 converts to 225 degrees, the chassis view, so the camera starts
	/// already facing that target.
	/// </summary>
	float cameraangle;

	CarPartData.carpartType m_SelectedPartType;
	
	/// <summary>
	/// Write-only; Update reads the value every frame, and part types not listed in its switch keep
	/// the default view of 180 degrees, height 2.43 and distance 6.5.
	/// </summary>
	public CarPartData.carpartType selectedPartType{ set{ m_SelectedPartType = value; } }
	
	protected virtual void Start() 
	{
		m_Component = this;

		camspeed = 0.0f;
		camyspeed = 0.0f;
		camdspeed = 0.0f;
		cameraangle = 3.925f;	
	}
	
	
	protected virtual void Update() 
	{
		GameObject car = Car.go;
		float x_to_look_at = 180;
		float y_to_look_at=2.43f;
		float camera_distance = 6.5f;
		
		// Converts radians to degrees using 6.28 as a full turn, e.g. 3.925 * 360 / 6.28 = 225.
		float angle = cameraangle*360/6.28f;
		switch(m_SelectedPartType)
		{
			case CarPartData.carpartType.T_Chassis:
				
				x_to_look_at = 225;
				break;
			
			case CarPartData.carpartType.T_Roof:
				
				x_to_look_at = 200;
				y_to_look_at=9;
				break;
			
			case CarPartData.carpartType.T_Rear:
			
				x_to_look_at = 0;
				break;
			
			case CarPartData.carpartType.T_Engine:
				
				x_to_look_at = 0;
				break;
			
			case CarPartData.carpartType.T_Sides:
				
				x_to_look_at = 100;
				break;
			
			case CarPartData.carpartType.T_Tyres:
				
				x_to_look_at = 280;
				y_to_look_at=1.75f;
				camera_distance = 4.5f;
				break;
			
			case CarPartData.carpartType.T_Brakes:
				
				x_to_look_at = 260;
				y_to_look_at=1.75f;
				camera_distance = 4.5f;
				break;
		}
		
		float dif;
		dif=x_to_look_at-angle;
		// Takes the shorter way round: with target 0 and current 350, dif -350 becomes 10, so the
		// camera turns forward instead of back.
		if (dif >180) dif -= 360;
		if (dif <-180) dif += 360;
		
		if (dif > 1)
		{
			camspeed+=Time.deltaTime*0.1f;
			
			if (camspeed >0.1f) camspeed = 0.1f;
			
			// Brakes when the travel at this speed (scaled by 1500) would pass the remaining
			// angle. The reducer is 0.8 plus at most 0.0005, so speed drops by about a fifth on
			// each braking frame. Example: speed 0.1, dif 100 gives 150 > 100, and speed becomes
			// about 0.08.
			if (camspeed*1500f > dif) 
			{
				float speedreducer = camspeed /200;
				speedreducer += 0.8f;
				if (speedreducer >1) speedreducer = 1;
				camspeed *= speedreducer; 
			}
		}
		else if (dif < -1)
		{
			camspeed-=Time.deltaTime*0.1f;
			
			if (camspeed <-0.1f) camspeed = -0.1f;
			
			if (camspeed*1500 < dif) 
			{
				float speedreducer = -camspeed /200;
				speedreducer += 0.8f;
				if (speedreducer >1) speedreducer = 1;
				camspeed *= speedreducer; 
			}
		}
		else
		{
			// Inside the one-degree dead zone the speed decays by 10% per frame and snaps to zero
			// below 0.01 in size, so the camera settles.
			camspeed *= 0.9f;
			if (camspeed < 0.01f && camspeed > -0.01f) 
				camspeed = 0.0f;
		}	
		
		cameraangle+=camspeed;
		
		Vector3 position = transform.position;
		dif=y_to_look_at-position.y;
		
		if (dif > 0.01f)
		{
			camyspeed+=Time.deltaTime*0.1f;
			
			if (camyspeed >0.1f) camyspeed = 0.1f;
			
			// Same braking rule as for heading, with a scale of 15 and a reducer of speed/2 + 0.8.
			if (camyspeed*15f > dif) 
			{
				float speedreducer = camyspeed /2;
				speedreducer += 0.8f;
				if (speedreducer >1) speedreducer = 1;
				camyspeed *= speedreducer; 
			}
		}
		else if (dif < -0.01f)
		{
			camyspeed-=Time.deltaTime*0.1f;
			
			if (camyspeed <-0.1f) camyspeed = -0.1f;
			
			if (camyspeed*15f < dif) 
			{
				float speedreducer = -camyspeed /2;
				speedreducer += 0.8f;
				if (speedreducer >1) speedreducer = 1;
				camyspeed *= speedreducer;
			}
		}
		else
		{
			camyspeed *= 0.95f;
			if (camyspeed < 0.01f && camyspeed > -0.01f) 
				camyspeed = 0.0f;
		}	
		
		position.y += camyspeed*2;
		
		// Only the copy is used; x, y and z are all overwritten below, so the look target is a
		// point at height 1.5 on a circle around the world origin.
		Vector3 nodepos = car.transform.localPosition;
		nodepos.y=1.5f;
		
		float sine = Mathf.Sin(cameraangle);
		float cosine = Mathf.Cos(cameraangle);
		
		// The radius grows with camera height, e.g. y 2.43 gives 1.1 + 0.486 = 1.586.
		float yclamp = 1.1f + position.y/5;
		nodepos.x = cosine*yclamp;
		nodepos.z = -sine*yclamp;
		Vector2 flatvector;
		flatvector.x = nodepos.x - position.x;
		flatvector.y = nodepos.z - position.z;
		// Horizontal distance from the current camera to the new target, measured after the
		// heading step, so the distance easing also corrects for the target having moved.
		float dist = flatvector.magnitude;
		
		dif=camera_distance-dist;
		if (dif > 0.01f)
		{
			camdspeed+=Time.deltaTime*0.1f;
			
			if (camdspeed >0.1f) camdspeed = 0.1f;
			
			if (camdspeed*15f > dif) 
			{
				float speedreducer = camdspeed /2;
				speedreducer += 0.8f;
				if (speedreducer >1) speedreducer = 1;
				camdspeed *= speedreducer; 
			}
		}			
		else if (dif < -0.01f)
		{
			camdspeed-=Time.deltaTime*0.1f;
			
			if (camdspeed <-0.1f) camdspeed = -0.1f;
			
			if (camdspeed*15f < dif) 
			{
				float speedreducer = -camdspeed /2;
				speedreducer += 0.8f;
				if (speedreducer >1) speedreducer = 1;
				camdspeed *= speedreducer;
			}
		}
		else
		{
			camdspeed *= 0.9f;
			if (camdspeed < 0.01f && camdspeed > -0.01f) 
				camdspeed = 0.0f;
		}	
		
		dist += camdspeed*2;
		
		// Places the camera dist away from the target along (sin, cos) of the heading; LookAt then
		// aims it at the target.
		position.x = nodepos.x + sine*dist;
		position.z = nodepos.z + cosine*dist;

		transform.position = position;


		transform.LookAt(nodepos);
		
	}
}
