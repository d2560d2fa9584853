using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// One finger's touch in normalised screen units: centre (0, 0), edges at ±1, y up.
/// </summary>
public class CustomTouch
{
	public int fingerId { get; internal set; }
	public Vector2 position { get; internal set; }

	/// <summary>
	/// Movement since the last frame.
	/// </summary>
	public Vector2 deltaPosition { get; internal set; }
	public Vector2 startPosition { get; internal set; }
	public TouchPhase phase { get; internal set; }
}

/// <summary>
/// Touch geometry shared by all controls.
/// </summary>
public static class TouchBox
{
	/// <summary>
	/// Full orthographic size of the screen in Nui units, for renderers without a camera.
	/// </summary>
	public static Vector2 orthoSize = new Vector2(960, 640);
}

/// <summary>
/// The per-frame touch driver: turns the engine's touches into CustomTouch records and hands them
/// to every touchable control they hit (each through its own renderer's camera), and fills the
/// renderers' draw lists. A hidden object, made on first need and made again if a scene load
/// destroyed it.
/// </summary>
public class NuiInput : MonoBehaviour
{
	static NuiInput s_Instance;
	static int s_TouchCount;

	Dictionary<int, CustomTouch> m_Touches = new Dictionary<int, CustomTouch>();
	Dictionary<int, List<NuiBaseControl>> m_Held = new Dictionary<int, List<NuiBaseControl>>();

	/// <summary>
	/// Fingers down this frame.
	/// </summary>
	public static int touchCount { get { return s_TouchCount; } }

	public static void Ensure()
	{
		if (s_Instance == null)
		{
			GameObject go = new GameObject("Nui input");
			DontDestroyOnLoad(go);
			s_Instance = go.AddComponent<NuiInput>();
		}
	}

	//-------------------------------------------------------------------
	void Update()
	{
		Touch[] touches = Input.touches;
		s_TouchCount = touches.Length;
		Vector2 half = new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);

		// Holds on controls that were disabled, hidden or switched off are cancelled first.
		foreach (KeyValuePair<int, List<NuiBaseControl>> pair in m_Held)
		{
			foreach (NuiBaseControl c in pair.Value.ToArray())
			{
				if (!c.touchable)
				{
					pair.Value.Remove(c);
					c.TouchCancelled(m_Touches[pair.Key]);
				}
			}
		}

		HashSet<int> seen = new HashSet<int>();
		foreach (Touch t in touches)
		{
			seen.Add(t.fingerId);
			Vector2 position = new Vector2(t.position.x / half.x - 1.0f, t.position.y / half.y - 1.0f);
			if (t.phase == TouchPhase.Began)
			{
				EndFinger(t.fingerId, false);
				CustomTouch touch = new CustomTouch();
				touch.fingerId = t.fingerId;
				touch.position = touch.startPosition = position;
				touch.phase = TouchPhase.Began;
				List<NuiBaseControl> held = new List<NuiBaseControl>();
				foreach (NuiBaseControl c in VisibleControls(true, true))
				{
					if (c.TouchBegan(touch))
					{
						held.Add(c);
					}
				}
				m_Touches[t.fingerId] = touch;
				m_Held[t.fingerId] = held;
				continue;
			}

			CustomTouch ct;
			if (!m_Touches.TryGetValue(t.fingerId, out ct))
			{
				continue;
			}
			ct.deltaPosition = position - ct.position;
			ct.position = position;
			ct.phase = t.phase;
			if (t.phase == TouchPhase.Moved || t.phase == TouchPhase.Stationary)
			{
				List<NuiBaseControl> held = m_Held[t.fingerId];
				foreach (NuiBaseControl c in held.ToArray())
				{
					if (held.Contains(c) && !c.TouchMoved(ct))
					{
						held.Remove(c);
					}
				}
			}
			else
			{
				EndFinger(t.fingerId, t.phase == TouchPhase.Ended);
			}
		}

		// A finger that went away without an end is cancelled.
		foreach (int id in new List<int>(m_Touches.Keys))
		{
			if (!seen.Contains(id))
			{
				EndFinger(id, false);
			}
		}
	}

	void EndFinger(int fingerId, bool ended)
	{
		CustomTouch touch;
		if (!m_Touches.TryGetValue(fingerId, out touch))
		{
			return;
		}
		List<NuiBaseControl> held = m_Held[fingerId];
		m_Touches.Remove(fingerId);
		m_Held.Remove(fingerId);
		touch.phase = ended ? TouchPhase.Ended : TouchPhase.Canceled;
		foreach (NuiBaseControl c in held)
		{
			if (ended)
			{
				c.TouchEnded(touch);
			}
			else
			{
				c.TouchCancelled(touch);
			}
		}
	}

	//-------------------------------------------------------------------
	void LateUpdate()
	{
		NuiControlRenderer.FillDrawLists(VisibleControls(false, false));
	}

	/// <summary>
	/// Every drawn control of every live root (not hidden itself, its root not hidden, enabled in its
	/// chain). Ordered back to front (highest depth first), or front to back when frontFirst;
	/// touchOnly keeps the controls that take touches and are not disabled (nor their root).
	/// </summary>
	public static List<NuiBaseControl> VisibleControls(bool frontFirst, bool touchOnly)
	{
		List<NuiBaseControl> list = new List<NuiBaseControl>();
		foreach (NuiRoot root in NuiRoot.all)
		{
			Collect(root, touchOnly, list);
		}
		// A stable sort: equal depths keep tree order.
		return list.OrderBy(c => frontFirst ? c.depth : -c.depth).ToList();
	}

	static void Collect(NuiBaseControl c, bool touchOnly, List<NuiBaseControl> list)
	{
		bool root = c is NuiRoot;
		if (!c.enabled || (root && (c.hidden || (touchOnly && c.disabled))))
		{
			return;
		}
		if (!c.hidden && (!touchOnly || (c.takesTouches && !c.disabled)))
		{
			list.Add(c);
		}
		foreach (NuiBaseControl child in c.children)
		{
			Collect(child, touchOnly, list);
		}
	}

	/// <summary>
	/// The controls a touch beginning at this normalised screen point would land on, front first.
	/// </summary>
	public static List<NuiBaseControl> ControlsAt(Vector2 screenPoint)
	{
		List<NuiBaseControl> hits = new List<NuiBaseControl>();
		foreach (NuiBaseControl c in VisibleControls(true, true))
		{
			if (c.Covers(NuiControlRenderer.ScreenToWorld(c.controlRenderer, screenPoint)))
			{
				hits.Add(c);
			}
		}
		return hits;
	}
}
