using UnityEngine;

/// <summary>
/// One sprite of the renderer's sheet at its size, centred by default. A null sprite stands for the
/// whole texture of the renderer's material, optionally cropped by a UV inset.
/// </summary>
public class NuiPicture : NuiBaseControl
{
	string m_Sprite;
	Vector2 m_Size;
	bool m_SizeSet;
	Vector2 m_UvMinShift;
	Vector2 m_UvMaxShift;

	protected NuiPicture(string name, NuiControlRenderer renderer, Vector2 position, string sprite, float depth)
		: base(name, renderer, position, depth)
	{
		m_Sprite = sprite;
	}

	public static NuiPicture Create(string name, NuiControlRenderer renderer, Vector2 position, string sprite)
	{
		return new NuiPicture(name, renderer, position, sprite, 0);
	}

	public static NuiPicture Create(string name, NuiControlRenderer renderer, Vector2 position, string sprite, float depth)
	{
		return new NuiPicture(name, renderer, position, sprite, depth);
	}

	public static NuiPicture Create(string name, NuiControlRenderer renderer, Vector2 position, string sprite, float depth, Vector2 uvMinShift, Vector2 uvMaxShift)
	{
		NuiPicture p = new NuiPicture(name, renderer, position, sprite, depth);
		p.m_UvMinShift = uvMinShift;
		p.m_UvMaxShift = uvMaxShift;
		return p;
	}

	public virtual string sprite { get { return m_Sprite; } }
	public Vector2 uvMinShift { get { return m_UvMinShift; } }
	public Vector2 uvMaxShift { get { return m_UvMaxShift; } }

	/// <summary>
	/// Drawn size before scale: the sprite's own size until set.
	/// </summary>
	public Vector2 size
	{
		get { return m_SizeSet ? m_Size : NuiControlRenderer.SpriteSize(sprite); }
		set { m_Size = value; m_SizeSet = true; }
	}

	public override Vector2 boxSize { get { return Vector2.Scale(size, scale); } }

	/// <summary>
	/// Swaps the sprite.
	/// </summary>
	public void Modify(string sprite)
	{
		m_Sprite = sprite;
	}
}

/// <summary>
/// A picture with several frames; textureIndex picks the one shown.
/// </summary>
public class NuiMultiPicture : NuiPicture
{
	string[] m_Sprites;
	int m_TextureIndex;

	NuiMultiPicture(string name, NuiControlRenderer renderer, Vector2 position, string[] sprites, float depth)
		: base(name, renderer, position, null, depth)
	{
		m_Sprites = sprites;
	}

	public static NuiMultiPicture Create(string name, NuiControlRenderer renderer, Vector2 position, string[] sprites, float depth)
	{
		return new NuiMultiPicture(name, renderer, position, sprites, depth);
	}

	public int textureIndex
	{
		get { return m_TextureIndex; }
		set
		{
			Dev.Assert(value >= 0 && value < m_Sprites.Length, "NuiMultiPicture {0}: no frame {1}", name, value);
			m_TextureIndex = Mathf.Clamp(value, 0, m_Sprites.Length - 1);
		}
	}

	public override string sprite { get { return m_Sprites[m_TextureIndex]; } }
}
