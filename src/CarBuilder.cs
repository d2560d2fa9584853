/*
 * Assembles the car from part ids set through write-only properties: a body, a wheel prefab and up
 * to five add-ons. Build checks that each part is on the car or pooled in its manager, starts
 * loading the scene for any part that is missing, and every finished load calls Rebuild again.
 * Once all parts are ready, it detaches the current add-ons and wheel models, swaps the body if
 * its id changed, creates the wheels, attaches the add-ons and raises onBuildCompleted.
 * buildInProgress stays true from the first call until that completion.
 */
using UnityEngine;

public class CarBuilder : CustomMonoBehaviour
{
	public delegate void EventHandler();
	/// <summary>
	/// Starts with an empty handler, so raising the event needs no null check.
	/// </summary>
	public event EventHandler onBuildCompleted = () => { };

	protected string m_BodyId = null;
	protected string m_WheelId = null;
	protected string m_RoofId = null;
	protected string m_FrontId = null;
	protected string m_BackId = null;
	protected string m_SideId = null;
	protected string m_EngineId = null;
	private bool m_BuildInProgress = false;

	/// Interface

	public string bodyId
	{
		set { m_BodyId = value; }
	}

	public string wheelId
	{
		set { m_WheelId = value; }
	}

	public string roofId
	{
		// The no-part id clears the slot to null, and Rebuild skips a null slot when checking
		// readiness.
		set { m_RoofId = (value == "ID_nopartroof") ? null : value; }
	}

	public string frontId
	{
		set { m_FrontId = (value == "ID_nopartfront") ? null : value; }
	}

	public string backId
	{
		set { m_BackId = (value == "ID_nopartrear") ? null : value; }
	}

	public string sideId
	{
		set { m_SideId = (value == "ID_nopartsides") ? null : value; }
	}

	public string engineId
	{
		set { m_EngineId = value; }
	}

	public bool buildInProgress
	{
		get { return m_BuildInProgress; }
	}

	/// Events

	private void Start()
	{
	}

	private void OnDestroy()
	{
	}

	private void Update()
	{
	}

	/// Interface
	public void Build()
	{
		Rebuild();
	}

	/// Private

	private void Rebuild()
	{
		m_BuildInProgress = true;
		string id = null;
		// Every check runs even after one fails, so all missing scenes start loading in the same
		// pass.
		bool isReady = true;

		// search for all our parts in the game's managers
		// if not, start loading scenes for the missing parts
		id = m_BodyId;
		if (!IsBodyReady(id))
		{
			isReady = false;
		}
		id = m_WheelId;
		if (!IsCloneableWheelReady(id))
		{
			isReady = false;
		}
		id = m_RoofId;
		if ((id != null) && !IsAddOnReady(id, CarLocators.Location.Top))
		{
			isReady = false;
		}
		id = m_FrontId;
		if ((id != null) && !IsAddOnReady(id, CarLocators.Location.Front))
		{
			isReady = false;
		}
		id = m_BackId;
		if ((id != null) && !IsAddOnReady(id, CarLocators.Location.Back))
		{
			isReady = false;
		}
		id = m_SideId;
		if ((id != null) && !IsAddOnReady(id, CarLocators.Location.Sides))
		{
			isReady = false;
		}
		id = m_EngineId;
		if (!IsAddOnReady(id, CarLocators.Location.Engine))
		{
			isReady = false;
		}

		// If any part is not ready, nothing changes; each scene-load callback reruns this method
		// until all parts are found.
		if (isReady)
		{
			// give up existing parts
			DetachAddOns();
			// Existing add-ons go back to the pool before the body changes, since they hang under
			// the current body's locators.
			DestroyWheelModels();

			// body gets some special treatment:
			bool hasDifferentBody = Car.comp.carBody != null && Car.comp.carBody.id != m_BodyId;
			bool hasNoBody = Car.comp.carBody == null || Car.comp.carBody.id != m_BodyId;

			// detach the old body
			if (hasDifferentBody)
			{
				CarBodyManager.comp.DetachBodyFromCar(Car.comp.carBody);
			}

			// attach the new body
			if (hasNoBody)
			{
				CarBody body = CarBodyManager.comp.GetBody(m_BodyId);
				CarBodyManager.comp.AttachBodyToCar(body);
			}
			else
			{
				// reuse the existing body
			}

			// add new things
			CreateWheelModels();
			// Wheels are created only after the body is attached, because CreateWheelModels uses
			// the body now on the car; add-ons attach last, under that body's locators.
			AttachAddOns();

			// we're done
			m_BuildInProgress = false;
			onBuildCompleted();
		}
	}

	private void OnBodySceneLoaded(SceneLoader.LoadInfo info)
	{
		Rebuild();
	}

	private void StartBodyLoad(string scene)
	{
		SceneLoader sceneLoader = Game.comp.sceneLoader;
		SceneLoader.OnLoadedCB onLoaded = new SceneLoader.OnLoadedCB(OnBodySceneLoaded);
		sceneLoader.LoadScene(scene, null, onLoaded);
	}

	private void AttachAddOns()
	{
		string id = null;
		CarAddOn addOn = null;
		id = m_RoofId;
		// A null id, or an id with no mapped scene, finds nothing here, so no add-on is attached
		// at that location.
		addOn = CarAddOnManager.comp.GetAddOn(id);
		if (addOn)
		{
			CarAddOnManager.comp.AttachAddOnToCar(addOn, CarLocators.Location.Top);
		}
		id = m_FrontId;
		addOn = CarAddOnManager.comp.GetAddOn(id);
		if (addOn)
		{
			CarAddOnManager.comp.AttachAddOnToCar(addOn, CarLocators.Location.Front);
		}
		id = m_BackId;
		addOn = CarAddOnManager.comp.GetAddOn(id);
		if (addOn)
		{
			CarAddOnManager.comp.AttachAddOnToCar(addOn, CarLocators.Location.Back);
		}
		id = m_SideId;
		addOn = CarAddOnManager.comp.GetAddOn(id);
		if (addOn)
		{
			CarAddOnManager.comp.AttachAddOnToCar(addOn, CarLocators.Location.Sides);
		}
		id = m_EngineId;
		addOn = CarAddOnManager.comp.GetAddOn(id);
		if (addOn)
		{
			CarAddOnManager.comp.AttachAddOnToCar(addOn, CarLocators.Location.Engine);
		}
	}

	private void DetachAddOns()
	{
		CarAddOn addOn = null;
		// Reads the quick-access fields; each detach clears its field through CarAddOns.Remove.
		addOn = Car.comp.addOns.top;
		if (addOn)
		{
			CarAddOnManager.comp.DetachAddOnFromCar(addOn);
		}
		addOn = Car.comp.addOns.front;
		if (addOn)
		{
			CarAddOnManager.comp.DetachAddOnFromCar(addOn);
		}
		addOn = Car.comp.addOns.back;
		if (addOn)
		{
			CarAddOnManager.comp.DetachAddOnFromCar(addOn);
		}
		addOn = Car.comp.addOns.sides;
		if (addOn)
		{
			CarAddOnManager.comp.DetachAddOnFromCar(addOn);
		}
		addOn = Car.comp.addOns.engine;
		if (addOn)
		{
			CarAddOnManager.comp.DetachAddOnFromCar(addOn);
		}
	}

	private void CreateWheelModels()
	{
		if (Car.comp.carBody != null)
		{
			string id = m_WheelId;
			CloneablePart part = CloneablePartManager.comp.GetPart(id);
			Dev.Assert(part, "CloneablePart '" + id + "' not found.");
			GameObject prefab = part.gameObject;
			Car.comp.carBody.m_CarWheels.CreateWheelModels(prefab);
		}
	}

	private void DestroyWheelModels()
	{
		if (Car.comp.carBody != null)
		{
			Car.comp.carBody.m_CarWheels.DestroyWheelModels();
		}
	}

	private bool IsBodyReady(string id)
	{
		// body is on the car
		if ((Car.comp.carBody != null) && (Car.comp.carBody.id == id))
		{
			return true;
		}
		// body is managed
		bool bodyInManager = CarBodyManager.comp.GetBody(id) != null;
		if (bodyInManager)
		{
			Dev.Log(id + " in manager");
			return true;
		}
		// find out which scene contains this body
		// and load it
		string scene = IdToSceneMap.GetScene(id);
		bool sceneLoading = Game.comp.sceneLoader.IsSceneLoading(scene);
		// Starts only one load per scene; Rebuild calls made while that load runs just wait for
		// it.
		if (!sceneLoading)
		{
			Dev.Log(id + " needs loading");
			StartLoad(scene);
		}
		else
		{
			Dev.Log(id + " is loading");
		}
		return false;
	}

	private bool IsCloneableWheelReady(string id)
	{
		bool wheelInManager = CloneablePartManager.comp.GetPart(id) != null;
		if (wheelInManager)
		{
			Dev.Log(id + " in manager");
			return true;
		}
		// find out which scene contains this wheel
		// and load it
		string scene = IdToSceneMap.GetScene(id);
		bool sceneLoading = Game.comp.sceneLoader.IsSceneLoading(scene);
		if (!sceneLoading)
		{
			Dev.Log(id + " needs loading");
			StartLoad(scene);
		}
		else
		{
			Dev.Log(id + " is loading");
		}
		return false;
	}

	private bool IsAddOnReady(string id, CarLocators.Location location)
	{

		// add-on is on the car
		CarAddOn addOn = Car.comp.addOns.Get(location);
		// Counts as on the car only when the add-on at the requested location has the same id.
		if ((addOn != null) && (addOn.id == id))
		{
			Dev.Log(id + " on car");
			return true;
		}
		// add-on is managed
		bool addOnInManager = CarAddOnManager.comp.GetAddOn(id) != null;
		if (addOnInManager)
		{
			Dev.Log(id + " in manager");
			return true;
		}
		string scene = IdToSceneMap.GetScene(id);
		// An id with no mapped scene is reported ready, so the build goes on without that add-on.
		if (scene == null)
		{
			Dev.Log(id + " has no scene");
			return true;
		}
		// find out which scene contains this add-on
		// and load it
		bool sceneLoading = Game.comp.sceneLoader.IsSceneLoading(scene);
		if (!sceneLoading)
		{
			Dev.Log(id + " needs loading");
			StartLoad(scene);
		}
		else
		{
			Dev.Log(id + " is loading");
		}
		return false;
	}

	private void OnSceneLoaded(SceneLoader.LoadInfo info)
	{
		// Each finished part scene reruns the whole readiness check.
		Rebuild();
	}

	private void StartLoad(string scene)
	{
		SceneLoader sceneLoader = Game.comp.sceneLoader;
		SceneLoader.OnLoadedCB onLoaded = new SceneLoader.OnLoadedCB(OnSceneLoaded);
		sceneLoader.LoadScene(scene, null, onLoaded);
	}
}
