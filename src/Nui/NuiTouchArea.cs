using UnityEngine;

/// <summary>
/// An invisible touch rectangle, centred by default. It holds one touch at a time; while held the
/// touch may stray as far as activeTouchOffset before it is aborted. Without multiTouch it takes a
/// touch only while no other finger is down.
/// </summary>
public class NuiTouchArea : NuiBaseControl
{
	public delegate void TouchEventHandler(NuiTouchArea sender, CustomTouch touch);

	public event TouchEventHandler onTouchBegan = delegate {};
	public event TouchEventHandler onTouchMoved = delegate {};
	public event TouchEventHandler onTouchNotMoved = delegate {};
	public event TouchEventHandler onTouchEnded = delegate {};
	public event TouchEventHandler onTouchAborted = delegate {};

	Vector2 m_Size;
	int m_Finger = -1;

	public Nui.TouchOffset activeTouchOffset;
	public bool multiTouch;

	NuiTouchArea(string name, NuiControlRenderer renderer, Vector2 position, Vector2 size)
		: base(name, renderer, position, 0)
	{
		m_Size = size;
	}

	public static NuiTouchArea Create(string name, NuiControlRenderer renderer, Vector2 position, Vector2 size)
	{
		return new NuiTouchArea(name, renderer, position, size);
	}

	public Vector2 size { get { return m_Size; } set { m_Size = value; } }
	public bool held { get { return m_Finger >= 0; } }

	public override Vector2 boxSize { get { return Vector2.Scale(m_Size, scale); } }

	public override bool takesTouches { get { return true; } }
	public override bool Covers(Vector2 worldPoint) { return BoxContains(worldPoint, new Nui.TouchOffset(0)); }

	internal override bool TouchBegan(CustomTouch touch)
	{
		if (held || (!multiTouch && NuiInput.touchCount > 1) || !Covers(WorldPoint(touch)))
		{
			return false;
		}
		m_Finger = touch.fingerId;
		onTouchBegan(this, touch);
		return true;
	}

	internal override bool TouchMoved(CustomTouch touch)
	{
		if (!BoxContains(WorldPoint(touch), activeTouchOffset))
		{
			TouchCancelled(touch);
			return false;
		}
		if (touch.phase == TouchPhase.Moved)
		{
			onTouchMoved(this, touch);
		}
		else
		{
			onTouchNotMoved(this, touch);
		}
		return true;
	}

	internal override void TouchEnded(CustomTouch touch)
	{
		m_Finger = -1;
		onTouchEnded(this, touch);
	}

	internal override void TouchCancelled(CustomTouch touch)
	{
		m_Finger = -1;
		onTouchAborted(this, touch);
	}
}

/// <summary>
/// A knob on a track of the given length centred on the position; dragging it sets currentValue
/// (0 at one end, 1 at the other) and fires onValueChanged.
/// </summary>
public class NuiSlider : NuiBaseControl
{
	public delegate void ValueChangedEventHandler(NuiSlider sender);

	public event ValueChangedEventHandler onValueChanged = delegate {};

	Nui.Orientation m_Orientation;
	float m_Length;
	string m_KnobNormal;
	string m_KnobPressed;
	float m_Value;
	int m_Finger = -1;

	/// <summary>
	/// Extra reach around the track.
	/// </summary>
	public Nui.TouchOffset touchOffset;

	NuiSlider(string name, NuiControlRenderer renderer, Vector2 position, Nui.Orientation orientation, float length, string knobNormal, string knobPressed, float depth)
		: base(name, renderer, position, depth)
	{
		m_Orientation = orientation;
		m_Length = length;
		m_KnobNormal = knobNormal;
		m_KnobPressed = knobPressed;
	}

	public static NuiSlider Create(string name, NuiControlRenderer renderer, Vector2 position, Nui.Orientation orientation, float length, string knobNormal, string knobPressed, float depth)
	{
		return new NuiSlider(name, renderer, position, orientation, length, knobNormal, knobPressed, depth);
	}

	/// <summary>
	/// Setting moves the knob without firing onValueChanged.
	/// </summary>
	public float currentValue { get { return m_Value; } set { m_Value = Mathf.Clamp01(value); } }

	public string knobSprite { get { return m_Finger >= 0 ? m_KnobPressed : m_KnobNormal; } }

	/// <summary>
	/// The track plus the knob at either end.
	/// </summary>
	public override Vector2 boxSize
	{
		get
		{
			Vector2 knob = Vector2.Scale(NuiControlRenderer.SpriteSize(m_KnobNormal), scale);
			return m_Orientation == Nui.Orientation.Horizontal ? new Vector2(m_Length + knob.x, knob.y) : new Vector2(knob.x, m_Length + knob.y);
		}
	}

	public override bool takesTouches { get { return true; } }
	public override bool Covers(Vector2 worldPoint) { return BoxContains(worldPoint, touchOffset); }

	internal override bool TouchBegan(CustomTouch touch)
	{
		if (m_Finger >= 0 || !Covers(WorldPoint(touch)))
		{
			return false;
		}
		m_Finger = touch.fingerId;
		Drag(touch);
		return true;
	}

	internal override bool TouchMoved(CustomTouch touch)
	{
		Drag(touch);
		return true;
	}

	internal override void TouchEnded(CustomTouch touch)
	{
		m_Finger = -1;
	}

	internal override void TouchCancelled(CustomTouch touch)
	{
		m_Finger = -1;
	}

	void Drag(CustomTouch touch)
	{
		Vector2 local = Rotate(WorldPoint(touch) - position, -rotation);
		float along = m_Orientation == Nui.Orientation.Horizontal ? local.x : local.y;
		float value = Mathf.Clamp01(along / m_Length + 0.5f);
		if (value != m_Value)
		{
			m_Value = value;
			onValueChanged(this);
		}
	}
}
