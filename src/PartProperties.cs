/*
 * Builds a column of seven icon rows under the garage menu page, each showing a current value and
 * an optional signed change on a good or bad star. SetValue and specialHidden only raise a dirty
 * flag; Update redraws once, on the next frame after a change. Update also pulses the icon tint
 * while player progress asks to draw attention. Tapping an icon raises onPropertyIconClicked with
 * that row's index. Start must run before SetValue or Update, because it allocates the value table
 * and the rows.
 */
using UnityEngine;

public class PartProperties : CustomMonoBehaviour
{
	public NuiControlRenderer m_BlendRenderer = null;
	public NuiControlRenderer m_TextRenderer = null;

	public static readonly int POWER = 0;
	public static readonly int GRIP = 1;
	public static readonly int DRAG = 2;
	public static readonly int BRAKES = 3;
	public static readonly int WEIGHT = 4;
	public static readonly int VIEWER_APPEAL = 5;
	public static readonly int BIG_RED_BUTTON = 6;
	private static readonly int NUM_ELEMENTS = 7;
	/// <summary>
	/// Counts the BIG_RED_BUTTON row too, so it equals all seven rows.
	/// </summary>
	public static readonly int NUM_PROPERTIES = NUM_ELEMENTS;

	private NewTopGarageMenuPage m_MenuPage = null;

	private NuiContainer m_Container = null;

	public delegate void EventHandler(int index);
	/// <summary>
	/// The empty default delegate lets the event be invoked when nothing has subscribed.
	/// </summary>
	public event EventHandler onPropertyIconClicked = delegate(int a) {};
	public event EventHandler onSpecialIconClicked = delegate(int a) {};

	private bool m_RefreshRequired = true;

	private class Element
	{
		public NuiContainer container = null;
		public NuiButton icon = null;
		public NuiText text1 = null;
		public NuiText text2 = null;
		public NuiMultiPicture text2Back = null;
	}

	private Element[] m_Elements = null;
	private Element m_SpecialElement = null;

	/// <summary>
	/// Indexed [row, column]: column 0 holds the displayed value and column 1 holds the change
	/// shown beside it.
	/// </summary>
	private float[,] m_Values = null;

	private void RefreshRequired()
	{
		m_RefreshRequired = true;
	}

	public void SetValue(int row, int column, float val)
	{
		// An unchanged value skips the refresh, so repeated calls with the same number cost
		// nothing.
		if (m_Values[row, column] != val)
		{
			m_Values[row, column] = val;

			RefreshRequired();
		}
	}

	private bool m_SpecialHidden = false;

	public bool specialHidden
	{
		get { return m_SpecialHidden; }
		set
		{
			if (m_SpecialHidden != value)
			{
				m_SpecialHidden = value;

				RefreshRequired();
			}
		}
	}

	protected virtual void Start()
	{
		m_MenuPage = GetComponent<NewTopGarageMenuPage>();

		m_Values = new float[NUM_ELEMENTS, 2];

		m_Container = NuiContainer.Create("part properties container", new Vector2(-160.0f, 145.0f));
		m_Container.parent = m_MenuPage.root;

		// Re-enabling the container forces a redraw, so values changed while it was disabled
		// appear.
		m_Container.onDisabledChanged += delegate(NuiBaseControl a)
		{
			if (!m_Container.disabled)
			{
				RefreshRequired();
			}
		};

		Create();
	}

	protected virtual void Update()
	{
		// Plain white is the default, so the tint returns to normal once the attention flag
		// clears.
		Color c = Color.white;

		if (PlayerProgress.GetDrawAttentionToVehicleProperties())
		{
			c.a = 1.0f;

			float delta = Time.time * 60.0f;
			int num = (int)delta;

			// This makes a 0..15..0 triangle wave over 32 steps at 60 steps a second, so the tint
			// ranges from 0.5 to about 0.97. For example, at 0.3 s the count is 18, which folds to
			// 13, giving 13/32 + 0.5 = 0.906.
			num &= 31;

			if (num > 15)
			{
				num = 31 - num;
			}

			delta = (float)num / 32.0f;

			delta += 0.5f;
			
			c.r = delta;
			c.g = delta;
			c.b = delta;
		}

		for (int i = 0; i < NUM_ELEMENTS; ++i)
		{
			m_Elements[i].icon.upColour = c;
		}

		if (m_RefreshRequired)
		{
			Refresh();

			m_RefreshRequired = false;
		}
	}

	public virtual void Enable()
	{
		RefreshRequired();
	}

	public virtual void Disable()
	{
	}

	private void Create()
	{
		m_Elements = new Element[NUM_ELEMENTS];

		// The order matches the index constants; the last entry is never read, because the special
		// row uses its own file.
		string[] iconStrings = new string[] { "Power", "Grip", "Aerodynamics", "Brakes", "Weight", "ViewerAppeal", "bigredbutton"};

		Vector2 elementPos = Vector2.zero;

		float yBase = -64.0f;

		for (int i = 0; i < NUM_ELEMENTS; ++i)
		{
			// Each closure captures its own copy, because the for-loop variable is shared across
			// iterations and would report 7 for every icon.
			int temp = i;

			Element e = new Element();

			m_Elements[i] = e;

			string filename;

			if (i != BIG_RED_BUTTON)
			{
				e.container = NuiContainer.Create("element " + i, elementPos);
				filename = "Icon_Garage" + iconStrings[i] + "_Normal.png";
			}
			else
			{
				e.container = NuiContainer.Create("special element", elementPos);
				filename = "Icon_ActivationButton_Normal.png";
			}

			e.container.parent = m_Container;

			e.icon = NuiButton.Create("icon", m_BlendRenderer, new Vector2(0, 0), filename, Dravevia.UIDEPTH.W);
			e.icon.parent = e.container;
			e.icon.downTouchOffset = e.icon.upTouchOffset = new Nui.TouchOffset(5.0f);

			e.icon.onTouchEnded += delegate(NuiButton a, CustomTouch b)
			{
				onPropertyIconClicked(temp);
				UIAudio.comp.Play(UIAudio.Clip.DefaultSelect);
			};

			e.text1 = NuiText.Create("text 1", m_TextRenderer, new Vector2(30.0f, 15.0f), "1234", 0.45f, Color.white, Dravevia.UIDEPTH.W);
			e.text1.parent = e.icon;
			e.text1.spacing = -3.0f;
			e.text1.horizontalAnchor = Nui.HorizontalAnchor.Right;

			// Texture 0 is the bad star and texture 1 is the good star; Refresh picks one by the
			// sign of the change.
			e.text2Back = NuiMultiPicture.Create("text 2 back", m_BlendRenderer, new Vector2(150.0f, -19.0f), new string[] { "UpgradeStarBad_Normal.png", "UpgradeStarGood_Normal.png", }, Dravevia.UIDEPTH.W);
			e.text2Back.parent = e.text1;

			e.text2 = NuiText.Create("text 2", m_TextRenderer, new Vector2(-45.0f, 19.0f), "+1234", 0.4f, Color.white, Dravevia.UIDEPTH.V);
			e.text2.parent = e.text2Back;
			e.text2.spacing = -3.0f;
			e.text2.horizontalAnchor = Nui.HorizontalAnchor.Right;

			if (i == BIG_RED_BUTTON)
			{
				m_SpecialElement = e;
			}

			// Rows stack downward 64 units apart, so row i sits at y = -64 * i.
			elementPos.y += yBase;
		}
	}

	private void Refresh()
	{
		for (int i = 0; i < NUM_ELEMENTS; ++i)
		{
			Element e = m_Elements[i];

			float val = m_Values[i, 0];

			e.text1.text = val.ToString();

			val = m_Values[i, 1];

			// A change of exactly zero hides the star and the change text.
			if (val != 0.0f)
			{
				string str = string.Empty;

				if (val > 0.0f)
				{
					str += "+";
				}

				// Negative values already carry their minus sign from ToString, so only positives
				// get a "+" added.
				str += val.ToString();

				e.text2.text = str;

				bool isGood = val > 0.0f;

				// Less drag and less weight count as better. For example, a weight change of -2
				// gives isGood false, which inverts to true and shows the good star.
				if ((i == DRAG) || (i == WEIGHT))
				{
					isGood = !isGood;
				}

				e.text2Back.textureIndex = isGood ? 1 : 0;

				e.text2Back.hiddenRecursive = false;
			}
			else
			{
				e.text2Back.hiddenRecursive = true;
			}
		}

		float enginePower = m_Values[BIG_RED_BUTTON, 0];
		float boost = m_Values[BIG_RED_BUTTON, 1];

		// The special row is hidden whenever specialHidden is set. Otherwise it is also hidden
		// when its value and change sum to zero; for example, 3 and -3 hide it.
		m_SpecialElement.container.hiddenRecursive = m_SpecialHidden;

		if ((!m_SpecialHidden) && (boost == 0.0f))
		{
			m_SpecialElement.text2Back.hiddenRecursive = true;
		}

		if ((!m_SpecialHidden) && ((enginePower + boost) == 0.0f))
		{
			m_SpecialElement.container.hiddenRecursive = true;
		}
	}
}
