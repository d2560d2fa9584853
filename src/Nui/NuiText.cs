using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Glyph metrics for layout. The font art is missing, so every sheet measures with one fixed
/// proportional table: about 50 units of advance per glyph at scale 1, lines 100 units high.
/// </summary>
public class FontSheet
{
	public static readonly FontSheet standard = new FontSheet();

	public float lineHeight { get { return 100.0f; } }

	/// <summary>
	/// Advance of one glyph at scale 1, in Nui units.
	/// </summary>
	public float Advance(char c)
	{
		if (c >= 0x2E80)
		{
			return 100.0f;		// CJK: full width
		}
		if (c == ' ')
		{
			return 30.0f;
		}
		if ("iIl.,:;!|'`".IndexOf(c) >= 0)
		{
			return 25.0f;
		}
		if ("fjrt1()[]-".IndexOf(c) >= 0)
		{
			return 35.0f;
		}
		if ("mwMW@%".IndexOf(c) >= 0)
		{
			return 75.0f;
		}
		return char.IsUpper(c) || char.IsDigit(c) ? 60.0f : 50.0f;
	}
}

/// <summary>
/// A serialised font (FontSheets holds the game's two); its metrics are FontSheet.standard.
/// </summary>
public class NuiFontSheet : ScriptableObject
{
}

/// <summary>
/// A sprite sheet asset of a renderer: the art, which is a blank placeholder here.
/// </summary>
public class NuiCompositeTextureAsset : ScriptableObject
{
}

/// <summary>
/// The sheet asset of a font; a renderer with one draws text.
/// </summary>
public class NuiFontSheetAsset : NuiCompositeTextureAsset
{
}

/// <summary>
/// One line of text, centred horizontally and hanging from its position by default.
/// </summary>
public class NuiText : NuiBaseControl
{
	static float s_GlobalScale = 1.0f;

	string m_Text;
	float m_Spacing;

	protected NuiText(string name, NuiControlRenderer renderer, Vector2 position, string text, Vector2 scale, Color colour, float depth)
		: base(name, renderer, position, depth)
	{
		m_Text = text ?? string.Empty;
		this.scale = scale;
		this.colour = colour;
		verticalAnchor = Nui.VerticalAnchor.Top;
	}

	public static NuiText Create(string name, NuiControlRenderer renderer, Vector2 position, string text, float scale, Color colour)
	{
		return new NuiText(name, renderer, position, text, new Vector2(scale, scale), colour, 0);
	}

	public static NuiText Create(string name, NuiControlRenderer renderer, Vector2 position, string text, float scale, Color colour, float depth)
	{
		return new NuiText(name, renderer, position, text, new Vector2(scale, scale), colour, depth);
	}

	public static NuiText Create(string name, NuiControlRenderer renderer, Vector2 position, string text, Vector2 scale, Color colour, float depth)
	{
		return new NuiText(name, renderer, position, text, scale, colour, depth);
	}

	/// <summary>
	/// Multiplier on all text, set from the alternate font.
	/// </summary>
	public static float globalScale { get { return s_GlobalScale; } set { s_GlobalScale = value; } }

	public string text { get { return m_Text; } set { m_Text = value ?? string.Empty; } }

	/// <summary>
	/// Extra advance after each glyph, in Nui units (not scaled).
	/// </summary>
	public float spacing { get { return m_Spacing; } set { m_Spacing = value; } }

	public override Vector2 boxSize
	{
		get
		{
			FontSheet fs = FontOf(controlRenderer);
			return new Vector2(TextWidth(m_Text, fs, scale.x, m_Spacing), fs.lineHeight * scale.y * s_GlobalScale);
		}
	}

	/// <summary>
	/// Laid-out width of a line: each glyph's advance times scale (and globalScale), plus spacing.
	/// </summary>
	public static float TextWidth(string text, FontSheet fontSheet, float scale, float spacing)
	{
		if (string.IsNullOrEmpty(text))
		{
			return 0;
		}
		FontSheet fs = fontSheet ?? FontSheet.standard;
		float width = 0;
		foreach (char c in text)
		{
			width += fs.Advance(c) * scale * s_GlobalScale + spacing;
		}
		return width;
	}

	internal static FontSheet FontOf(NuiControlRenderer renderer)
	{
		return renderer != null ? renderer.fontSheet : FontSheet.standard;
	}
}

/// <summary>
/// Several lines of text in a block that hangs from its position; the horizontal anchor places the
/// block.
/// </summary>
public abstract class NuiTextBlock : NuiBaseControl
{
	string m_Text;
	float m_CharacterSpacing;
	float m_LineSpacingScale = 1.0f;

	protected NuiTextBlock(string name, NuiControlRenderer renderer, Vector2 position, string text, float scale, Color colour, float depth)
		: base(name, renderer, position, depth)
	{
		m_Text = text ?? string.Empty;
		this.scale = new Vector2(scale, scale);
		this.colour = colour;
		verticalAnchor = Nui.VerticalAnchor.Top;
	}

	/// <summary>
	/// The text as set (lines holds the laid-out lines).
	/// </summary>
	public string text { get { return m_Text; } set { m_Text = value ?? string.Empty; } }
	public float characterSpacing { get { return m_CharacterSpacing; } set { m_CharacterSpacing = value; } }

	/// <summary>
	/// Line pitch as a fraction of the line height.
	/// </summary>
	public float lineSpacingScale { get { return m_LineSpacingScale; } set { m_LineSpacingScale = value; } }

	public abstract List<string> lines { get; }

	protected float LineWidth(string line)
	{
		return NuiText.TextWidth(line, NuiText.FontOf(controlRenderer), scale.x, m_CharacterSpacing);
	}

	protected float blockHeight
	{
		get
		{
			int n = lines.Count;
			float h = NuiText.FontOf(controlRenderer).lineHeight * scale.y * NuiText.globalScale;
			return n == 0 ? 0 : h + (n - 1) * h * m_LineSpacingScale;
		}
	}
}

/// <summary>
/// Word-wrapped text: lines break at spaces (and at \n) so each fits the width; alignment places
/// the lines inside the block.
/// </summary>
public class NuiFlowingText : NuiTextBlock
{
	float m_Width;
	Nui.Alignment m_Alignment = Nui.Alignment.Center;

	NuiFlowingText(string name, NuiControlRenderer renderer, Vector2 position, float width, string text, float scale, Color colour, float depth)
		: base(name, renderer, position, text, scale, colour, depth)
	{
		m_Width = width;
	}

	public static NuiFlowingText Create(string name, NuiControlRenderer renderer, Vector2 position, float width, string text, float scale, Color colour, float depth)
	{
		return new NuiFlowingText(name, renderer, position, width, text, scale, colour, depth);
	}

	public float width { get { return m_Width; } set { m_Width = value; } }
	public Nui.Alignment alignment { get { return m_Alignment; } set { m_Alignment = value; } }

	public override List<string> lines
	{
		get
		{
			List<string> result = new List<string>();
			foreach (string paragraph in text.Split('\n'))
			{
				string line = null;
				foreach (string word in paragraph.Split(' '))
				{
					string candidate = line == null ? word : line + " " + word;
					if (line != null && LineWidth(candidate) > m_Width)
					{
						result.Add(line);
						candidate = word;
					}
					line = candidate;
				}
				result.Add(line);
			}
			return result;
		}
	}

	public override Vector2 boxSize { get { return new Vector2(m_Width, blockHeight); } }
}

/// <summary>
/// Text that breaks only at \n; the block is as wide as its widest line.
/// </summary>
public class NuiMultilineText : NuiTextBlock
{
	NuiMultilineText(string name, NuiControlRenderer renderer, Vector2 position, string text, float scale, Color colour, float depth)
		: base(name, renderer, position, text, scale, colour, depth)
	{
	}

	public static NuiMultilineText Create(string name, NuiControlRenderer renderer, Vector2 position, string text, float scale, Color colour, float depth)
	{
		return new NuiMultilineText(name, renderer, position, text, scale, colour, depth);
	}

	public override List<string> lines { get { return new List<string>(text.Split('\n')); } }

	public override Vector2 boxSize
	{
		get
		{
			float w = 0;
			foreach (string line in lines)
			{
				w = Mathf.Max(w, LineWidth(line));
			}
			return new Vector2(w, blockHeight);
		}
	}
}
