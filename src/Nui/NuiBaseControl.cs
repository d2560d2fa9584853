using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A node of a Nui control tree. Position and rotation are relative to the parent's anchor point;
/// scale is the control's own (not inherited). hidden and disabled are the control's own (the
/// *Recursive setters set them on a subtree), except on a root, where they hide or disable the whole
/// tree; a control that is not enabled hides its subtree. Lower depth is drawn in front.
/// </summary>
public abstract class NuiBaseControl
{
	public delegate void ControlEventHandler(NuiBaseControl control);

	public event ControlEventHandler onHiddenChanged = delegate {};
	public event ControlEventHandler onDisabledChanged = delegate {};

	string m_Name;
	NuiBaseControl m_Parent;
	List<NuiBaseControl> m_Children = new List<NuiBaseControl>();
	NuiControlRenderer m_Renderer;

	Vector2 m_LocalPosition;
	float m_LocalRotation;
	Vector2 m_Scale = Vector2.one;
	float m_Depth;
	Nui.HorizontalAnchor m_HorizontalAnchor = Nui.HorizontalAnchor.Center;
	Nui.VerticalAnchor m_VerticalAnchor = Nui.VerticalAnchor.Middle;
	Color m_Colour = Color.white;

	bool m_Hidden;
	bool m_Disabled;
	bool m_Enabled = true;

	protected NuiBaseControl(string name, NuiControlRenderer renderer, Vector2 position, float depth)
	{
		m_Name = name ?? string.Empty;
		m_Renderer = renderer;
		m_LocalPosition = position;
		m_Depth = depth;
	}

	public string name { get { return m_Name; } }
	public NuiControlRenderer controlRenderer { get { return m_Renderer; } }
	public IList<NuiBaseControl> children { get { return m_Children.AsReadOnly(); } }

	/// <summary>
	/// Detaches from the old parent and appends to the new one; localPosition is kept and so becomes
	/// relative to the new parent.
	/// </summary>
	public NuiBaseControl parent
	{
		get { return m_Parent; }
		set
		{
			Dev.Assert(value != this, "Nui control {0} cannot be its own parent", m_Name);
			if (m_Parent != null)
			{
				m_Parent.m_Children.Remove(this);
			}
			m_Parent = value;
			if (m_Parent != null)
			{
				m_Parent.m_Children.Add(this);
			}
		}
	}

	//-------------------------------------------------------------------
	// Transform
	//-------------------------------------------------------------------
	public Vector2 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
	public float localPositionX { get { return m_LocalPosition.x; } set { m_LocalPosition.x = value; } }
	public float localPositionY { get { return m_LocalPosition.y; } set { m_LocalPosition.y = value; } }

	/// <summary>
	/// World position in Nui units: the parent chain composed.
	/// </summary>
	public Vector2 position
	{
		get { return m_Parent == null ? m_LocalPosition : m_Parent.position + Rotate(m_LocalPosition, m_Parent.rotation); }
		set { m_LocalPosition = m_Parent == null ? value : Rotate(value - m_Parent.position, -m_Parent.rotation); }
	}

	public float localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }

	/// <summary>
	/// World rotation in degrees, counter-clockwise.
	/// </summary>
	public float rotation { get { return m_Parent == null ? m_LocalRotation : m_Parent.rotation + m_LocalRotation; } }

	public Vector2 scale { get { return m_Scale; } set { m_Scale = value; } }
	public float depth { get { return m_Depth; } set { m_Depth = value; } }
	public Nui.HorizontalAnchor horizontalAnchor { get { return m_HorizontalAnchor; } set { m_HorizontalAnchor = value; } }
	public Nui.VerticalAnchor verticalAnchor { get { return m_VerticalAnchor; } set { m_VerticalAnchor = value; } }
	public virtual Color colour { get { return m_Colour; } set { m_Colour = value; } }

	//-------------------------------------------------------------------
	// Flags
	//-------------------------------------------------------------------
	public bool hidden
	{
		get { return m_Hidden; }
		set
		{
			if (m_Hidden != value)
			{
				m_Hidden = value;
				onHiddenChanged(this);
			}
		}
	}

	/// <summary>
	/// Sets hidden on the whole subtree.
	/// </summary>
	public bool hiddenRecursive
	{
		set
		{
			hidden = value;
			foreach (NuiBaseControl c in m_Children.ToArray())
			{
				c.hiddenRecursive = value;
			}
		}
	}

	public bool disabled
	{
		get { return m_Disabled; }
		set
		{
			if (m_Disabled != value)
			{
				m_Disabled = value;
				onDisabledChanged(this);
			}
		}
	}

	public bool disabledRecursive
	{
		set
		{
			disabled = value;
			foreach (NuiBaseControl c in m_Children.ToArray())
			{
				c.disabledRecursive = value;
			}
		}
	}

	/// <summary>
	/// Master switch beside hidden and disabled: false means neither drawn nor touchable.
	/// </summary>
	public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

	/// <summary>
	/// Drawn now: not hidden itself, its root not hidden, and enabled along the whole chain up to a
	/// live root.
	/// </summary>
	public bool visible
	{
		get
		{
			for (NuiBaseControl c = this; c != null; c = c.m_Parent)
			{
				if ((c.m_Hidden && (c == this || c.m_Parent == null)) || !c.m_Enabled)
				{
					return false;
				}
				if (c.m_Parent == null)
				{
					NuiRoot r = c as NuiRoot;
					return r != null && r.alive;
				}
			}
			return false;
		}
	}

	/// <summary>
	/// Visible and not disabled anywhere along the chain.
	/// </summary>
	public bool touchable
	{
		get
		{
			for (NuiBaseControl c = this; c != null; c = c.m_Parent)
			{
				if (c.m_Disabled && (c == this || c.m_Parent == null))
				{
					return false;
				}
			}
			return visible;
		}
	}

	//-------------------------------------------------------------------
	// Box
	//-------------------------------------------------------------------

	/// <summary>
	/// Drawn size in Nui units, scale applied. Zero for controls that draw nothing.
	/// </summary>
	public virtual Vector2 boxSize { get { return Vector2.zero; } }

	/// <summary>
	/// The box's corners relative to the anchor point, before rotation.
	/// </summary>
	public void GetLocalBox(out Vector2 min, out Vector2 max)
	{
		Vector2 s = boxSize;
		s = new Vector2(Mathf.Abs(s.x), Mathf.Abs(s.y));
		min.x = m_HorizontalAnchor == Nui.HorizontalAnchor.Left ? 0 : m_HorizontalAnchor == Nui.HorizontalAnchor.Center ? -s.x * 0.5f : -s.x;
		min.y = m_VerticalAnchor == Nui.VerticalAnchor.Bottom ? 0 : m_VerticalAnchor == Nui.VerticalAnchor.Middle ? -s.y * 0.5f : -s.y;
		max = min + s;
	}

	/// <summary>
	/// World centre of the box.
	/// </summary>
	public Vector2 boxCentre
	{
		get
		{
			Vector2 min, max;
			GetLocalBox(out min, out max);
			return position + Rotate((min + max) * 0.5f, rotation);
		}
	}

	/// <summary>
	/// Whether a world point lies in the box grown by the offset.
	/// </summary>
	public bool BoxContains(Vector2 worldPoint, Nui.TouchOffset offset)
	{
		Vector2 min, max;
		GetLocalBox(out min, out max);
		Vector2 p = Rotate(worldPoint - position, -rotation);
		return p.x >= min.x - offset.left && p.x <= max.x + offset.right && p.y >= min.y - offset.bottom && p.y <= max.y + offset.top;
	}

	public static Vector2 Rotate(Vector2 v, float degrees)
	{
		if (degrees == 0)
		{
			return v;
		}
		float r = degrees * Mathf.Deg2Rad;
		float c = Mathf.Cos(r);
		float s = Mathf.Sin(r);
		return new Vector2(v.x * c - v.y * s, v.x * s + v.y * c);
	}

	//-------------------------------------------------------------------
	// Touch (driven by NuiInput; touchable kinds override)
	//-------------------------------------------------------------------

	/// <summary>
	/// True for the kinds that take touches (buttons, text buttons, touch areas, sliders).
	/// </summary>
	public virtual bool takesTouches { get { return false; } }

	/// <summary>
	/// Whether a touch starting at this world point would land on the control (geometry only).
	/// </summary>
	public virtual bool Covers(Vector2 worldPoint) { return false; }

	/// <summary>
	/// A touch began anywhere; returns true when the control takes it.
	/// </summary>
	internal virtual bool TouchBegan(CustomTouch touch) { return false; }

	/// <summary>
	/// A held touch moved or stayed; returns false when the control lets it go.
	/// </summary>
	internal virtual bool TouchMoved(CustomTouch touch) { return true; }

	internal virtual void TouchEnded(CustomTouch touch) {}

	/// <summary>
	/// The touch was cancelled, or the control stopped being touchable while it was held.
	/// </summary>
	internal virtual void TouchCancelled(CustomTouch touch) {}

	/// <summary>
	/// The touch's point in this control's world frame, through its renderer's camera.
	/// </summary>
	protected Vector2 WorldPoint(CustomTouch touch)
	{
		return NuiControlRenderer.ScreenToWorld(m_Renderer, touch.position);
	}
}

/// <summary>
/// The top of a control tree, bound to a GameObject's Transform: the tree lives while that object
/// does. The owner's placement does not move the tree.
/// </summary>
public class NuiRoot : NuiBaseControl
{
	static List<NuiRoot> s_Roots = new List<NuiRoot>();

	Transform m_Owner;

	NuiRoot(string name, Vector2 position, Transform owner)
		: base(name, null, position, 0)
	{
		m_Owner = owner;
	}

	public static NuiRoot Create(string name, Transform owner)
	{
		return Create(name, Vector2.zero, owner);
	}

	public static NuiRoot Create(string name, Vector2 position, Transform owner)
	{
		NuiRoot root = new NuiRoot(name, position, owner);
		s_Roots.Add(root);
		NuiInput.Ensure();
		return root;
	}

	public bool alive { get { return m_Owner != null; } }

	/// <summary>
	/// The roots whose owners are still alive, in creation order.
	/// </summary>
	public static List<NuiRoot> all
	{
		get
		{
			s_Roots.RemoveAll(r => !r.alive);
			return new List<NuiRoot>(s_Roots);
		}
	}
}

/// <summary>
/// An invisible grouping node.
/// </summary>
public class NuiContainer : NuiBaseControl
{
	NuiContainer(string name, Vector2 position)
		: base(name, null, position, 0)
	{
	}

	public static NuiContainer Create(string name, Vector2 position)
	{
		return new NuiContainer(name, position);
	}
}
