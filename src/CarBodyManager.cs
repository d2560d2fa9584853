/*
 * Keeps the pool of car bodies that are not on the car and finds them by id through a list search.
 * Bodies register in their Start, which needs this manager's Awake to have run first. Attaching
 * removes a body from the pool, detaching returns it, and GetBody stamps the access time.
 */
using System.Collections.Generic;
using UnityEngine;

public class CarBodyManager : CustomMonoBehaviour
{
	private static CarBodyManager m_Component;

	private static GameObject m_GameObject = null;
	public static GameObject go { get { return m_GameObject; } }

	public static CarBodyManager comp { get { return m_Component; } }

	protected List<CarBody> m_Bodies = new List<CarBody>();

	/// Events

	protected override void Awake()
	{
		m_GameObject = gameObject;
		m_Component = this;
		base.Awake();
	}

	protected virtual void Update()
	{
	}

	protected virtual void OnDestroy()
	{
	}

	/// Interface

	public virtual void RegisterBody(CarBody body)
	{
		// A duplicate id fails the assertion and the later body is destroyed; the first one
		// registered stays.
		CarBody existingBody = m_Bodies.Find(other => other.id == body.id);
		Dev.Assert(null == existingBody, "Duplicated Body ID: " + body.id);
		if (existingBody == null)
		{
			m_Bodies.Add(body);
			body.gameObject.SetActiveRecursively(false);
			body.gameObject.transform.parent = transform;
			body.timeRegistered = Time.time;
		}
		else
		{
			Destroy(body.gameObject);
		}
	}

	public virtual CarBody GetBody(string id)
	{
		// Only pooled bodies are found; the body on the car returns null.
		CarBody body = m_Bodies.Find(b => b.id == id);
		if (body != null)
		{
			body.timeLastAccessed = Time.time;
		}
		return body;
	}

	public virtual void AttachBodyToCar(CarBody body)
	{
		Dev.Assert(m_Bodies.Contains(body), "Body '" + body.id + "' not in manager");
		m_Bodies.Remove(body);
		body.AttachToCar();
	}

	public virtual void DetachBodyFromCar(CarBody body)
	{
		// Detaching reparents the body under this manager before it rejoins the list.
		body.DetachFromCar();
		m_Bodies.Add(body);
	}

	public void Purge()
	{
		foreach (CarBody body in m_Bodies)
		{
			// Destruction is deferred to the end of the frame, and the list is cleared only after
			// the loop.
			Destroy(body.gameObject);
		}
		m_Bodies.Clear();
	}
}
