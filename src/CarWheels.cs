using UnityEngine;
using Dravevia;

/// <summary>
/// Drives the four wheel roots: each gets a collider child built in Start, and a model cloned on
/// demand. Colliders and models can be added and removed independently of each other.
/// </summary>
public class CarWheels : MonoBehaviour
{
	// Public members
	public Transform m_BackLeft;
	public Transform m_BackRight;
	public Transform m_FrontLeft;
	public Transform m_FrontRight;

	// Indexes
	protected static readonly int BL = 0;
	protected static readonly int BR = 1;
	protected static readonly int FL = 2;
	protected static readonly int FR = 3;
	protected static readonly int LEFT = 0;
	protected static readonly int RIGHT = 1;
	/// <summary>
	/// BACK and FRONT index the left and right pairs, so BACK is 1 even though BL is 0 in the
	/// four-wheel array.
	/// </summary>
	protected static readonly int BACK = 1;
	protected static readonly int FRONT = 0;

	// An individual model
	protected class Wheel
	{
		public GameObject m_RootGameObject; // attached to chassis
		public GameObject m_ColliderGameObject; // attached to root game object
		public WheelCollider m_ColliderComp;

		public GameObject m_ModelGameObject; // attached to root game object
		public CarWheel m_CarWheelComp;

		public float m_ColliderRadius = 0.5f;
		public Vector3 m_Scale = Vector3.one;
	}

	// Data members
	protected Wheel m_BL = new Wheel();
	protected Wheel m_BR = new Wheel();
	protected Wheel m_FL = new Wheel();
	protected Wheel m_FR = new Wheel();
	/// <summary>
	/// Every array points at the same four Wheel objects, so a change made through one view is seen
	/// through all the others.
	/// </summary>
	protected Wheel[] m_AllWheels = new Wheel[4];
	protected Wheel[] m_FrontWheels = new Wheel[2];
	protected Wheel[] m_BackWheels = new Wheel[2];
	protected Wheel[] m_LeftWheels = new Wheel[2];
	protected Wheel[] m_RightWheels = new Wheel[2];
	protected int m_WheelColliderLayerIndex;
	
	// Public properties
	public WheelCollider colliderBL { get { return m_BL.m_ColliderComp; } }
	public WheelCollider colliderBR { get { return m_BR.m_ColliderComp; } }
	public WheelCollider colliderFL { get { return m_FL.m_ColliderComp; } }
	public WheelCollider colliderFR { get { return m_FR.m_ColliderComp; } }

	/// <summary>
	/// Wheel collider components are not made here, only their child objects. AddWheelColliders
	/// must run before CreateWheelModels, which sets radius on m_ColliderComp.
	/// </summary>
	void Start()
	{
		// Initialise the Wheel Collider layer. We do not want them
		// to collide with each other
		m_WheelColliderLayerIndex = LayerMask.NameToLayer("Wheel Collider");

		// Root game objects
		m_BL.m_RootGameObject = m_BackLeft.gameObject;
		m_BR.m_RootGameObject = m_BackRight.gameObject;
		m_FL.m_RootGameObject = m_FrontLeft.gameObject;
		m_FR.m_RootGameObject = m_FrontRight.gameObject;

		// Collections: all, front, back, left, right
		m_AllWheels[BL] = m_BL;
		m_AllWheels[BR] = m_BR;
		m_AllWheels[FL] = m_FL;
		m_AllWheels[FR] = m_FR;
		m_FrontWheels[LEFT] = m_FL;
		m_FrontWheels[RIGHT] = m_FR;
		m_BackWheels[LEFT] = m_BL;
		m_BackWheels[RIGHT] = m_BR;
		m_LeftWheels[FRONT] = m_FL;
		m_LeftWheels[BACK] = m_BL;
		m_RightWheels[FRONT] = m_FR;
		m_RightWheels[BACK] = m_BR;

		// Create the child collider game objects
		for (int wheel = 0; wheel < 4; ++wheel)
		{
			// Convenience variables
			Wheel thisWheel = m_AllWheels[wheel];
			Transform wheelTransform = thisWheel.m_RootGameObject.transform;

			// Create the collider child game object and its component
			GameObject colliderGameObject = new GameObject("Collider " + wheel);
			colliderGameObject.transform.parent = wheelTransform;
			colliderGameObject.transform.localPosition = Vector3.zero;
			colliderGameObject.transform.localRotation = Quaternion.identity;
			// Putting colliders on their own layer lets the physics matrix stop wheels from
			// hitting each other. If the layer name does not exist, NameToLayer returns -1.
			colliderGameObject.layer = m_WheelColliderLayerIndex;
			thisWheel.m_ColliderGameObject = colliderGameObject;
		}
	}

	//-------------------------------------------------------------------
	// Add and remove the wheel collider topology, but keep the model
	public void AddWheelColliders()
	{
		// Create the collider children for the car wheels
		for (int wheel = 0; wheel < 4; ++wheel)
		{
			Wheel thisWheel = m_AllWheels[wheel];
			// Each call adds another component. Calling this twice without RemoveWheelColliders in
			// between leaves an orphaned collider on each wheel.
			WheelCollider wheelCollider = thisWheel.m_ColliderGameObject.AddComponent<WheelCollider>();
			thisWheel.m_ColliderComp = wheelCollider;

			if (thisWheel.m_CarWheelComp != null)
			{
				// A model may already exist from an earlier CreateWheelModels, so it gets the new
				// collider too.
				thisWheel.m_CarWheelComp.wheelCollider = wheelCollider;
			}
		}
	}

	//-------------------------------------------------------------------
	public void RemoveWheelColliders()
	{
		// Destroy the collider components of the car wheels
		for (int wheel = 0; wheel < 4; ++wheel)
		{
			Wheel thisWheel = m_AllWheels[wheel];

			Dev.Assert(thisWheel.m_ColliderComp);
			// The model is unhooked before Destroy, so it never keeps a reference to a destroyed
			// collider.
			if (thisWheel.m_CarWheelComp != null)
			{
				thisWheel.m_CarWheelComp.wheelCollider = null;
			}

			Destroy(thisWheel.m_ColliderComp);
			thisWheel.m_ColliderComp = null;
		}
	}

	//-------------------------------------------------------------------
	// Create the wheel models
	public void CreateWheelModels(GameObject modelToClone)
	{
		CloneableWheel cw = modelToClone.GetComponent<CloneableWheel>();
		Dev.Assert((null != cw), modelToClone + " needs a CloneableWheel component.");

		for (int wheel = 0; wheel < 2; ++wheel)
		{
			Wheel thisWheel = m_BackWheels[wheel];
			thisWheel.m_Scale = new Vector3(cw.m_BackWidthScale, cw.m_BackRadiusScale, cw.m_BackRadiusScale);
		}

		for (int wheel = 0; wheel < 2; ++wheel)
		{
			Wheel thisWheel = m_FrontWheels[wheel];
			thisWheel.m_Scale = new Vector3(cw.m_FrontWidthScale, cw.m_FrontRadiusScale, cw.m_FrontRadiusScale);
		}

		// Create the individual wheel models
		for (int wheel = 0; wheel < 4; ++wheel)
		{
			Wheel thisWheel = m_AllWheels[wheel];

			// Update the scaled radius
			thisWheel.m_ColliderRadius = cw.m_Radius * thisWheel.m_Scale.y;

			// Delete any previous model
			if (thisWheel.m_ModelGameObject != null)
			{
				Destroy(thisWheel.m_ModelGameObject);
				thisWheel.m_ModelGameObject = null;
			}

			// Convenience variables
			Transform wheelTransform = thisWheel.m_RootGameObject.transform;

			// Create the model and its component
			GameObject wheelModelGameObject = Instantiate(modelToClone, Vector3.zero, Quaternion.identity) as GameObject;
			// Disabling first keeps the clone's CloneablePart.Start from registering it with the
			// manager as a duplicate ID. Destroy only takes effect at the end of the frame.
			wheelModelGameObject.GetComponent<CloneablePart>().enabled = false; // disable Start();
			Destroy(wheelModelGameObject.GetComponent<CloneablePart>());
			wheelModelGameObject.transform.parent = wheelTransform;
			wheelModelGameObject.transform.localPosition = Vector3.zero;
			wheelModelGameObject.transform.localRotation = Quaternion.identity;
			wheelModelGameObject.transform.localScale = thisWheel.m_Scale;
			CarWheel carWheel = wheelModelGameObject.AddComponent<CarWheel>();
			thisWheel.m_ModelGameObject = wheelModelGameObject;
			thisWheel.m_CarWheelComp = carWheel;
			carWheel.wheelCollider = thisWheel.m_ColliderComp;
		}

		// All right wheel models need to be flipped in X
		for (int wheel = 0; wheel < 2; ++wheel)
		{
			Wheel thisWheel = m_RightWheels[wheel];
			// This runs after all four models exist, because the m_CarWheelComp of the right
			// wheels is only set in the loop above.
			thisWheel.m_CarWheelComp.isFlipped = true;
		}

		// Set up the radius of the wheel collider
		for (int wheel = 0; wheel < 4; ++wheel)
		{
			Wheel thisWheel = m_AllWheels[wheel];
			thisWheel.m_ColliderComp.radius = thisWheel.m_ColliderRadius;
		}
	}

	//-------------------------------------------------------------------
	public void DestroyWheelModels()
	{
		// Destroy the models in each wheel
		for (int wheel = 0; wheel < 4; ++wheel)
		{
			Wheel thisWheel = m_AllWheels[wheel];
			// The collider stays in place. Scale is reset so that a later CreateWheelModels starts
			// again from 1.
			Destroy(thisWheel.m_ModelGameObject);
			thisWheel.m_ModelGameObject = null;
			thisWheel.m_CarWheelComp = null;
			thisWheel.m_Scale = Vector3.one;
		}
	}
}
