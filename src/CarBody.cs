/*
 * Represents a swappable car body that owns its CarWheels and registers with the body manager on
 * Start. AttachToCar moves the body and its wheels under the car, adds wheel colliders, and
 * publishes the colliders and the body itself on Car. DetachFromCar undoes this in reverse: the
 * wheels go back under the body and the body goes back, inactive, under the manager. The asserts
 * require the two calls to alternate and the car to hold one body at a time.
 */
using UnityEngine;

public class CarBody : MonoBehaviour
{
    public string m_Id = null;
    public CarWheels m_CarWheels = null;
    public GameObject m_BrakeLights = null;

    protected float m_TimeRegistered;
    protected float m_TimeLastAccessed;
    private bool m_IsAttachedToCar = false;
    private CarLocators m_CarLocators = null;

    /// Events

    protected virtual void Start()
    {
        // Wheels must be assigned in the Inspector and, as AttachToCar asserts, hang directly
        // under the body.
        Dev.Assert(m_CarWheels, "CarWheels property not set");
        // Locators come from this same GameObject; the field is null if none is present.
        m_CarLocators = gameObject.GetComponent<CarLocators>();
        if (m_BrakeLights != null)
            m_BrakeLights.active = false;
        CarBodyManager.comp.RegisterBody(this);
    }

    /// Interface

    public string id
    {
        get { return m_Id; }
    }

    public float timeRegistered
    {
        get { return m_TimeRegistered; }
        set { m_TimeRegistered = value; }
    }

    public float timeLastAccessed
    {
        get { return m_TimeLastAccessed; }
        set { m_TimeLastAccessed = value; }
    }

    public GameObject brakeLights
    {
        get { return m_BrakeLights; }
    }

    public bool isAttachedToCar
    {
        get { return m_IsAttachedToCar; }
    }

    public CarLocators locators
    {
        get { return m_CarLocators; }
    }

    public virtual void AttachToCar()
    {
        Dev.Assert(!m_IsAttachedToCar);
        Dev.Assert(Car.comp.carBody == null);
        Dev.Assert(m_CarWheels.transform.parent == transform);
        m_IsAttachedToCar = true;
        // parent me
        transform.parent = Car.comp.transform;
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity;
        gameObject.SetActiveRecursively(true);
        // parent my CarWheels and wheel colliders
        m_CarWheels.transform.parent = Car.comp.transform;
        m_CarWheels.AddWheelColliders();
        Car.comp.colliderFL = m_CarWheels.colliderFL;
        Car.comp.colliderFR = m_CarWheels.colliderFR;
        Car.comp.colliderBL = m_CarWheels.colliderBL;
        Car.comp.colliderBR = m_CarWheels.colliderBR;
        // Set last; the entry check at the top requires it to be null, so a second body cannot
        // attach over this one.
        Car.comp.carBody = this;
    }

    public virtual void DetachFromCar()
    {
        Dev.Assert(m_IsAttachedToCar);
        Dev.Assert(Car.comp.carBody == this);
        Dev.Assert(m_CarWheels.transform.parent == Car.comp.transform);
        m_IsAttachedToCar = false;
        // detach my wheel colliders
        m_CarWheels.RemoveWheelColliders();
        m_CarWheels.transform.parent = transform;
        // unparent and manage
        transform.parent = CarBodyManager.comp.transform;
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity;
        gameObject.SetActiveRecursively(false);
        Car.comp.carBody = null;
    }
}
