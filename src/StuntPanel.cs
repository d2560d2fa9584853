/*
 * Builds a stunt panel under the garage menu page: a background holding a thumbnail, a hint icon
 * in the same spot, a title, a description and a play button. The stunt and button setters raise a
 * dirty flag, and Update consumes it by calling Refresh. Refresh reads the selected stunt or goal
 * from Game.comp. Update also pulses the button tint while flashing is on. Enable starts a
 * coroutine that, while showStigHint is true, swaps the thumbnail and target text for the hint
 * icon and hint text every three seconds. Disable stops that coroutine.
 */
using UnityEngine;
using System.Collections;

public class StuntPanel : CustomMonoBehaviour
{
	public NuiControlRenderer m_SolidRenderer = null;
	public NuiControlRenderer m_BlendRenderer = null;
	public NuiControlRenderer m_TextRenderer = null;
	public NuiControlRenderer m_StuntImageRenderer = null;

	public StuntImageLUT m_StuntImageLUT = null;

	private NewTopGarageMenuPage m_MenuPage = null;

	private NuiContainer m_Container = null;
	private NuiPicture m_Background = null;
	private NuiPicture m_Thumbnail = null;
	private NuiPicture m_StigHint = null;
	private NuiText m_Title = null;
	private NuiFlowingText m_Description = null;
	private NuiButton m_Button = null;
	private NuiText m_Label = null;

	private bool m_ShowStigHint = false;
	private string m_StigHintText = null;

	private int m_Stunt = 0;
	private bool m_ButtonLocked = false;
	private bool m_ButtonHidden = false;
	private bool m_ButtonFlashing = false;

	private bool m_RefreshRequired = true;

	public delegate void OnPlayButtonPressed();
	/// <summary>
	/// Null until someone subscribes; the button handler checks for null before invoking it.
	/// </summary>
	public event OnPlayButtonPressed onPlayButtonPressed = null;

	public bool showStigHint
	{
		get { return m_ShowStigHint; }

		set
		{
			// This does not raise the dirty flag. The coroutine reads the flag only at the top of
			// each cycle, so switching it on after Enable has no effect until Enable runs again.
			m_ShowStigHint = value;
		}
	}

	public string stigHintText
	{
		// Read only by the coroutine, when it switches to the hint phase.
		set { m_StigHintText = value; }
	}

	public int stunt
	{
		// Used only for the title when no goal is being played; the thumbnail follows
		// Game.comp.selectedStunt instead.
		set
		{
			if (m_Stunt != value)
			{
				m_Stunt = value;

				m_RefreshRequired = true;
			}
		}
	}

	public bool buttonLocked
	{
		set
		{
			if (m_ButtonLocked != value)
			{
				m_ButtonLocked = value;

				m_RefreshRequired = true;
			}
		}
	}

	public bool buttonHidden
	{
		set
		{
			if (m_ButtonHidden != value)
			{
				m_ButtonHidden = value;

				m_RefreshRequired = true;
			}
		}
	}

	public bool buttonFlashing
	{
		set
		{
			if (m_ButtonFlashing != value)
			{
				m_ButtonFlashing = value;

				m_RefreshRequired = true;
			}
		}
	}

	protected virtual void Start()
	{
		m_MenuPage = GetComponent<NewTopGarageMenuPage>();

		m_Container = NuiContainer.Create("stunt panel container", new Vector2(-180.0f, -320.0f));
		m_Container.parent = m_MenuPage.root;

		Create();
	}

	protected virtual void Update()
	{
		if (m_RefreshRequired)
		{
			Refresh();

			m_RefreshRequired = false;
		}

		if (m_ButtonFlashing)
		{
			Color c = Color.white;

			c.a = 1.0f;

			// The same triangle pulse as the vehicle properties icons: 32 steps at 60 a second,
			// about 0.53 s per cycle, with brightness between 0.5 and about 0.97.
			float delta = Time.time * 60.0f;
			int num = (int)delta;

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

			m_Button.upColour = c;
		}
		else
		{
			// Restores plain white each frame while the button is not flashing, so no pulsed tint
			// is left behind.
			m_Button.upColour = Color.white;
		}
	}

	public virtual void Enable()
	{
		m_RefreshRequired = true;

		// The coroutine is started and stopped by its method name, so this string and the one in
		// Disable must match the method.
		StartCoroutine("StigHintToggleCoroutine");
	}

	public virtual void Disable()
	{
		StopCoroutine("StigHintToggleCoroutine");
	}

	private void Create()
	{
		m_Background = NuiPicture.Create("background", m_SolidRenderer, new Vector2(0.0f, 0.0f), "GaragePlayStuntBox_Normal.png", Dravevia.UIDEPTH.W);
		m_Background.parent = m_Container;
		m_Background.horizontalAnchor = Nui.HorizontalAnchor.Right;

		// The thumbnail and the hint icon share a position and size, so toggling their visibility
		// swaps one for the other in place.
		Vector2 imageSize = new Vector2(92.0f, 92.0f);

		// No texture file is given; the image comes from the renderer material that Refresh
		// assigns.
		m_Thumbnail = NuiPicture.Create("thumbnail", m_StuntImageRenderer, new Vector2(52.0f, 0.0f), null, Dravevia.UIDEPTH.U);
		m_Thumbnail.parent = m_Background;
		m_Thumbnail.size = imageSize;

		m_StigHint = NuiPicture.Create("hint", m_BlendRenderer, new Vector2(52.0f, 0.0f), "Icon_StigHint_A_Normal.png", Dravevia.UIDEPTH.U);
		m_StigHint.parent = m_Background;
		m_StigHint.size = imageSize;

		m_Title = NuiText.Create("title", m_TextRenderer, new Vector2(102.0f, 50.0f), "STUNT NAME", 0.4f, Color.white, Dravevia.UIDEPTH.V);
		m_Title.parent = m_Background;
		m_Title.spacing = -4.0f;
		m_Title.horizontalAnchor = Nui.HorizontalAnchor.Right;
		
		m_Description = NuiFlowingText.Create("description", m_TextRenderer, new Vector2(102.0f, 10.0f), 330.0f, "STUNT DESCRIPTION HERE", 0.4f, Dravevia.UIColours.BROWN, Dravevia.UIDEPTH.V);
		m_Description.parent = m_Background;
		m_Description.characterSpacing = -3.0f;
		m_Description.lineSpacingScale = 0.65f;
		m_Description.horizontalAnchor = Nui.HorizontalAnchor.Right;
		m_Description.alignment = Nui.Alignment.Left;

		m_Button = NuiButton.Create("button", m_BlendRenderer, new Vector2(555.0f, 0.0f), "ButtonYellow_480x160_Normal.png", "ButtonYellow_480x160_Pressed.png", Dravevia.UIDEPTH.V);
		m_Button.parent = m_Background;

		m_Button.onTouchEnded += delegate(NuiButton a, CustomTouch b)
		{
			UIAudio.comp.Play(UIAudio.Clip.DefaultSelect);

			if (onPlayButtonPressed != null)
			{
				onPlayButtonPressed();
			}
		};

		// The button label is looked up once by text key at creation and shown in upper case.
		string text = Dravevia.TextHandler.GetString("playMess").ToUpper();

		m_Label = NuiText.Create("label", m_TextRenderer, new Vector2(0.0f, 27.0f), text, 0.6f, Color.white, Dravevia.UIDEPTH.U);
		m_Label.parent = m_Button;
	}

	private void Refresh()
	{
		// The material is taken from the lookup table for the game's selected stunt.
		m_StuntImageRenderer.material = m_StuntImageLUT.GetMaterial(Game.comp.selectedStunt);

		if (Game.comp.IsPlayingGoal())
		{
			m_Title.text = Goals.GetGoalTitleString(Game.comp.selectedGoal).ToUpper();
		}
		else
		{
			m_Title.text = StuntDataManager.GetStuntName(m_Stunt).ToUpper();
		}

		// This is the same target text the coroutine restores after each hint phase.
		m_Description.text = StuntDataManager.GetTargetString().ToUpper();

		m_Button.hiddenRecursive = m_ButtonHidden;
		m_Button.locked = m_ButtonLocked;
	}

	private IEnumerator StigHintToggleCoroutine()
	{
		float duration = 3.0f;

		// The panel starts in the thumbnail phase, even if the hint flag is off and the loop never
		// runs.
		m_StigHint.hidden = true;
		m_Thumbnail.hidden = !m_StigHint.hidden;

		// Each full cycle lasts six seconds: three seconds of thumbnail, then three of hint.
		while (m_ShowStigHint)
		{
			yield return new WaitForSeconds(duration);

			m_StigHint.hidden = false;
			m_Thumbnail.hidden = !m_StigHint.hidden;
			m_Description.text = m_StigHintText;

			yield return new WaitForSeconds(duration);

			m_StigHint.hidden = true;
			m_Thumbnail.hidden = !m_StigHint.hidden;
			m_Description.text = StuntDataManager.GetTargetString().ToUpper();
		}

		yield break;
	}
}
