using UnityEngine;

/// <summary>
/// The press logic that sprite and text buttons share. A touch that begins inside the box grown by
/// the up offset presses the button; while held it shows pressed only inside the down box; lifting
/// inside the down box is a click. A locked button takes touches and does nothing.
/// </summary>
internal class NuiPress
{
	NuiBaseControl m_Owner;
	int m_Finger = -1;
	bool m_Pressed;
	bool m_Locked;

	public Nui.TouchOffset upTouchOffset;
	public Nui.TouchOffset downTouchOffset;

	public NuiPress(NuiBaseControl owner)
	{
		m_Owner = owner;
	}

	public bool pressed { get { return m_Pressed; } }

	public bool locked
	{
		get { return m_Locked; }
		set
		{
			m_Locked = value;
			m_Pressed &= !value;
		}
	}

	public bool Covers(Vector2 point)
	{
		return m_Owner.BoxContains(point, upTouchOffset);
	}

	/// <summary>
	/// Returns true when the touch presses the button.
	/// </summary>
	public bool Began(CustomTouch touch, Vector2 point)
	{
		if (m_Locked || m_Finger >= 0 || !Covers(point))
		{
			return false;
		}
		m_Finger = touch.fingerId;
		m_Pressed = true;
		return true;
	}

	public void Moved(Vector2 point)
	{
		m_Pressed = !m_Locked && m_Owner.BoxContains(point, downTouchOffset);
	}

	/// <summary>
	/// Returns true for a click.
	/// </summary>
	public bool Ended(Vector2 point)
	{
		bool click = !m_Locked && m_Owner.BoxContains(point, downTouchOffset);
		Release();
		return click;
	}

	public void Release()
	{
		m_Finger = -1;
		m_Pressed = false;
	}

	/// <summary>
	/// Sets locked on every button in a subtree.
	/// </summary>
	public static void LockSubtree(NuiBaseControl control, bool locked)
	{
		foreach (NuiBaseControl c in control.children)
		{
			NuiButton b = c as NuiButton;
			NuiTextButton t = c as NuiTextButton;
			if (b != null)
			{
				b.locked = locked;
			}
			if (t != null)
			{
				t.locked = locked;
			}
			LockSubtree(c, locked);
		}
	}
}

/// <summary>
/// A sprite button: up (normal), pressed and locked sprites, each state with its tint.
/// </summary>
public class NuiButton : NuiBaseControl
{
	public delegate void TouchEventHandler(NuiButton sender, CustomTouch touch);

	/// <summary>
	/// The press.
	/// </summary>
	public event TouchEventHandler onTouchBegan = delegate {};

	/// <summary>
	/// The click: lifted inside the button.
	/// </summary>
	public event TouchEventHandler onTouchEnded = delegate {};

	/// <summary>
	/// Rows of {normal, pressed, locked}; a missing pressed or locked sprite shows the normal one.
	/// </summary>
	protected string[,] m_Sprites;
	int m_Index;
	NuiPress m_Press;
	Color m_UpColour = Color.white;
	Color m_DownColour = Color.white;
	Color m_LockedColour = Color.white;

	protected NuiButton(string name, NuiControlRenderer renderer, Vector2 position, string[,] sprites, float depth)
		: base(name, renderer, position, depth)
	{
		m_Sprites = sprites;
		m_Press = new NuiPress(this);
	}

	public static NuiButton Create(string name, NuiControlRenderer renderer, Vector2 position, string sprite, float depth)
	{
		return Create(name, renderer, position, sprite, sprite, sprite, depth);
	}

	public static NuiButton Create(string name, NuiControlRenderer renderer, Vector2 position, string normal, string pressed, float depth)
	{
		return Create(name, renderer, position, normal, pressed, null, depth);
	}

	public static NuiButton Create(string name, NuiControlRenderer renderer, Vector2 position, string normal, string pressed, string locked, float depth)
	{
		return new NuiButton(name, renderer, position, new string[,] { { normal, pressed, locked } }, depth);
	}

	public static NuiButton Create(string name, NuiControlRenderer renderer, Vector2 position, string[] sprites, float depth)
	{
		return Create(name, renderer, position, sprites[0], sprites.Length > 1 ? sprites[1] : null, sprites.Length > 2 ? sprites[2] : null, depth);
	}

	/// <summary>
	/// The row of sprites shown (NuiMultiButton).
	/// </summary>
	protected int spriteRow
	{
		get { return m_Index; }
		set
		{
			Dev.Assert(value >= 0 && value < m_Sprites.GetLength(0), "NuiButton {0}: no row {1}", name, value);
			m_Index = Mathf.Clamp(value, 0, m_Sprites.GetLength(0) - 1);
		}
	}

	public bool locked { get { return m_Press.locked; } set { m_Press.locked = value; } }
	public bool lockedRecursive { set { locked = value; NuiPress.LockSubtree(this, value); } }
	public bool pressed { get { return m_Press.pressed; } }

	public Color upColour { get { return m_UpColour; } set { m_UpColour = value; } }
	public Color downColour { get { return m_DownColour; } set { m_DownColour = value; } }
	public Color lockedColour { get { return m_LockedColour; } set { m_LockedColour = value; } }
	public Nui.TouchOffset upTouchOffset { get { return m_Press.upTouchOffset; } set { m_Press.upTouchOffset = value; } }
	public Nui.TouchOffset downTouchOffset { get { return m_Press.downTouchOffset; } set { m_Press.downTouchOffset = value; } }

	/// <summary>
	/// The sprite the state shows.
	/// </summary>
	public string sprite
	{
		get
		{
			string s = m_Sprites[m_Index, locked ? 2 : pressed ? 1 : 0];
			return s ?? m_Sprites[m_Index, 0];
		}
	}

	public override Color colour
	{
		get { return locked ? m_LockedColour : pressed ? m_DownColour : m_UpColour; }
		set { m_UpColour = value; }
	}

	public override Vector2 boxSize { get { return Vector2.Scale(NuiControlRenderer.SpriteSize(m_Sprites[m_Index, 0]), scale); } }

	public override bool takesTouches { get { return true; } }
	public override bool Covers(Vector2 worldPoint) { return m_Press.Covers(worldPoint); }

	internal override bool TouchBegan(CustomTouch touch)
	{
		if (!m_Press.Began(touch, WorldPoint(touch)))
		{
			return false;
		}
		onTouchBegan(this, touch);
		return true;
	}

	internal override bool TouchMoved(CustomTouch touch)
	{
		m_Press.Moved(WorldPoint(touch));
		return true;
	}

	internal override void TouchEnded(CustomTouch touch)
	{
		if (m_Press.Ended(WorldPoint(touch)))
		{
			onTouchEnded(this, touch);
		}
	}

	internal override void TouchCancelled(CustomTouch touch)
	{
		m_Press.Release();
	}
}

/// <summary>
/// A button with several rows of {normal, pressed, locked} sprites; index picks the row (a toggle).
/// </summary>
public class NuiMultiButton : NuiButton
{
	NuiMultiButton(string name, NuiControlRenderer renderer, Vector2 position, string[,] sprites, float depth)
		: base(name, renderer, position, sprites, depth)
	{
	}

	public static NuiMultiButton Create(string name, NuiControlRenderer renderer, Vector2 position, string[,] sprites, float depth)
	{
		return new NuiMultiButton(name, renderer, position, sprites, depth);
	}

	public int index { get { return spriteRow; } set { spriteRow = value; } }
}

/// <summary>
/// Font text as a button: the text's colour shows the state; the hit box is the measured text box
/// grown by the touch offset.
/// </summary>
public class NuiTextButton : NuiText
{
	public delegate void TouchEventHandler(NuiTextButton sender, CustomTouch touch);

	public event TouchEventHandler onTouchEnded = delegate {};

	NuiPress m_Press;
	Color m_UpColour;
	Color m_DownColour;
	Color m_LockedColour;

	NuiTextButton(string name, NuiControlRenderer renderer, Vector2 position, string text, float scale, Color[] colours, float depth)
		: base(name, renderer, position, text, new Vector2(scale, scale), colours[0], depth)
	{
		m_Press = new NuiPress(this);
		m_UpColour = colours[0];
		m_DownColour = colours.Length > 1 ? colours[1] : colours[0];
		m_LockedColour = colours.Length > 2 ? colours[2] : colours[0];
	}

	public static NuiTextButton Create(string name, NuiControlRenderer renderer, Vector2 position, string text, float scale)
	{
		return new NuiTextButton(name, renderer, position, text, scale, new Color[] { Color.white, Color.grey, Color.grey }, 0);
	}

	public static NuiTextButton Create(string name, NuiControlRenderer renderer, Vector2 position, string text, float scale, Color[] colours, float depth)
	{
		return new NuiTextButton(name, renderer, position, text, scale, colours, depth);
	}

	public bool locked { get { return m_Press.locked; } set { m_Press.locked = value; } }
	public bool pressed { get { return m_Press.pressed; } }

	public Color upColour { get { return m_UpColour; } set { m_UpColour = value; } }
	public Color downColour { get { return m_DownColour; } set { m_DownColour = value; } }
	public Color lockedColour { get { return m_LockedColour; } set { m_LockedColour = value; } }
	public Nui.TouchOffset upTouchOffset { get { return m_Press.upTouchOffset; } set { m_Press.upTouchOffset = value; } }
	public Nui.TouchOffset downTouchOffset { get { return m_Press.downTouchOffset; } set { m_Press.downTouchOffset = value; } }

	public override Color colour
	{
		get { return locked ? m_LockedColour : pressed ? m_DownColour : m_UpColour; }
		set { m_UpColour = value; }
	}

	public override bool takesTouches { get { return true; } }
	public override bool Covers(Vector2 worldPoint) { return m_Press.Covers(worldPoint); }

	internal override bool TouchBegan(CustomTouch touch)
	{
		return m_Press.Began(touch, WorldPoint(touch));
	}

	internal override bool TouchMoved(CustomTouch touch)
	{
		m_Press.Moved(WorldPoint(touch));
		return true;
	}

	internal override void TouchEnded(CustomTouch touch)
	{
		if (m_Press.Ended(WorldPoint(touch)))
		{
			onTouchEnded(this, touch);
		}
	}

	internal override void TouchCancelled(CustomTouch touch)
	{
		m_Press.Release();
	}
}
