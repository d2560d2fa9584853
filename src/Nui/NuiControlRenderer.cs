using UnityEngine;
using System.Collections.Generic;
using System.Text.RegularExpressions;

/// <summary>
/// Draws the controls made with it: one sheet (sprites or a font) and material, seen through one
/// NuiCamera. Nothing is drawn here; each frame it keeps the list of controls it would draw, back to
/// front. The art is a blank placeholder: a sprite is its name and its size.
/// </summary>
public class NuiControlRenderer : MonoBehaviour
{
	public NuiCamera m_RenderingCamera;
	public NuiCompositeTextureAsset m_CompositeTextureAsset;
	public Material m_Material;

	static List<NuiControlRenderer> s_Renderers = new List<NuiControlRenderer>();
	static readonly Regex s_SizeInName = new Regex(@"_(\d+)x(\d+)");

	List<NuiBaseControl> m_Drawn = new List<NuiBaseControl>();

	public NuiCamera renderingCamera { get { return m_RenderingCamera; } }
	public Material material { get { return m_Material; } set { m_Material = value; } }
	public NuiCompositeTextureAsset compositeTextureAsset { get { return m_CompositeTextureAsset; } }

	/// <summary>
	/// Swaps the font (an alternate language's).
	/// </summary>
	public NuiFontSheetAsset fontSheetAsset
	{
		get { return m_CompositeTextureAsset as NuiFontSheetAsset; }
		set { m_CompositeTextureAsset = value; }
	}

	public FontSheet fontSheet { get { return FontSheet.standard; } }

	/// <summary>
	/// What this renderer drew in the last frame, back to front.
	/// </summary>
	public List<NuiBaseControl> drawn { get { return new List<NuiBaseControl>(m_Drawn); } }

	Camera renderCamera { get { return m_RenderingCamera != null ? m_RenderingCamera.camera : null; } }

	/// <summary>
	/// Half the camera's view in Nui units: (orthographicSize · aspect, orthographicSize); the screen
	/// spans ±halfOrthoSize around the camera.
	/// </summary>
	public Vector2 halfOrthoSize
	{
		get
		{
			Camera c = renderCamera;
			return c != null ? new Vector2(c.orthographicSize * c.aspect, c.orthographicSize) : TouchBox.orthoSize * 0.5f;
		}
	}

	public Vector2 cameraPosition
	{
		get
		{
			Camera c = renderCamera;
			if (c != null)
			{
				return c.transform.position;
			}
			return m_RenderingCamera != null ? (Vector2)m_RenderingCamera.transform.position : Vector2.zero;
		}
	}

	/// <summary>
	/// A normalised screen point in the renderer's Nui frame (a renderer may be null: the fallback
	/// frame is TouchBox.orthoSize around the origin).
	/// </summary>
	public static Vector2 ScreenToWorld(NuiControlRenderer renderer, Vector2 screenPoint)
	{
		if (renderer == null)
		{
			return Vector2.Scale(screenPoint, TouchBox.orthoSize * 0.5f);
		}
		return renderer.cameraPosition + Vector2.Scale(screenPoint, renderer.halfOrthoSize);
	}

	public static Vector2 WorldToScreen(NuiControlRenderer renderer, Vector2 worldPoint)
	{
		Vector2 half = renderer != null ? renderer.halfOrthoSize : TouchBox.orthoSize * 0.5f;
		Vector2 d = worldPoint - (renderer != null ? renderer.cameraPosition : Vector2.zero);
		return new Vector2(d.x / half.x, d.y / half.y);
	}

	/// <summary>
	/// A sprite's size: "_880x192" in its name when present, else 100 × 100.
	/// </summary>
	public static Vector2 SpriteSize(string sprite)
	{
		Match m = sprite != null ? s_SizeInName.Match(sprite) : Match.Empty;
		return m.Success ? new Vector2(float.Parse(m.Groups[1].Value), float.Parse(m.Groups[2].Value)) : new Vector2(100, 100);
	}

	internal static void FillDrawLists(List<NuiBaseControl> visible)
	{
		s_Renderers.RemoveAll(r => r == null);
		foreach (NuiControlRenderer r in s_Renderers)
		{
			r.m_Drawn.Clear();
		}
		foreach (NuiBaseControl c in visible)
		{
			if (c.controlRenderer != null)
			{
				c.controlRenderer.m_Drawn.Add(c);
			}
		}
	}

	//-------------------------------------------------------------------
	void Awake()
	{
		s_Renderers.Add(this);
		NuiInput.Ensure();
	}

	void Update()
	{
		NuiInput.Ensure();
	}
}

/// <summary>
/// The camera that frames a renderer's controls; its Camera (the camera shortcut) is moved to
/// scroll them.
/// </summary>
public class NuiCamera : MonoBehaviour
{
}
