using UnityEngine;
using System.Collections;
using Dravevia;

/// <summary>
/// Base of the popups: a box with a back button under m_Root, in front of the pages. One popup is
/// active at a time; Open is refused while another (or this one) is. Open and Close queue a
/// PopupBoxBroadcast, on which pages disable their own controls.
/// </summary>
public class PopupBox : MonoBehaviour
{
	static PopupBox s_ActivePopupBox;

	/// <summary>
	/// Draws the box, the back button and the wheel.
	/// </summary>
	public NuiControlRenderer m_BoxRenderer;

	protected NuiRoot m_Root;

	NuiPicture m_Box;
	NuiPicture m_Wheel;
	NuiButton m_BackButton;
	bool m_Open;
	bool m_BackButtonHidden;
	bool m_ShowWheel;

	/// <summary>
	/// The back button was pressed; the owner decides whether to close.
	/// </summary>
	public event EventHandler onBack = delegate {};
	public event EventHandler onClose = delegate {};

	public static bool isActivePopupBox { get { return s_ActivePopupBox != null; } }

	/// <summary>
	/// Kept, and applied on each Open.
	/// </summary>
	public bool backButtonHidden { get { return m_BackButtonHidden; } set { m_BackButtonHidden = value; } }

	/// <summary>
	/// Shows a reward wheel behind the box for the next opening.
	/// </summary>
	public bool showWheel { get { return m_ShowWheel; } set { m_ShowWheel = value; } }

	public static IEnumerator WaitUntilNoActivePopupBox()
	{
		while (isActivePopupBox)
		{
			yield return null;
		}
	}

	//-------------------------------------------------------------------
	protected virtual void Awake()
	{
		m_Root = NuiRoot.Create(name + " popup root", transform);

		m_Root.hidden = true;

		m_Wheel = NuiPicture.Create("wheel", m_BoxRenderer, Vector2.zero, "PopupWheel_760x760.png", UIDEPTH.I);
		m_Wheel.parent = m_Root;
		m_Wheel.hidden = true;

		m_Box = NuiPicture.Create("box", m_BoxRenderer, Vector2.zero, "MenuBox_1000x600.png", UIDEPTH.H);
		m_Box.parent = m_Root;

		m_BackButton = NuiButton.Create("back", m_BoxRenderer, new Vector2(-500, 300), "BackButton_Normal.png", "BackButton_Pressed.png", UIDEPTH.E);
		m_BackButton.parent = m_Root;
		m_BackButton.onTouchEnded += delegate(NuiButton sender, CustomTouch touch)
		{
			onBack();
		};
	}

	/// <summary>
	/// Subclasses build their controls under m_Root first, then call this: the popup starts closed.
	/// </summary>
	protected virtual void Start()
	{
		m_Root.hidden = !m_Open;
	}

	protected virtual void OnDestroy()
	{
		if (s_ActivePopupBox == this)
		{
			s_ActivePopupBox = null;
		}
	}

	//-------------------------------------------------------------------
	/// <summary>
	/// Returns false, changing nothing, while any popup is open.
	/// </summary>
	public virtual bool Open()
	{
		if (isActivePopupBox)
		{
			return false;
		}
		s_ActivePopupBox = this;
		m_Open = true;
		m_Root.hidden = false;
		m_BackButton.hidden = m_BackButtonHidden;
		m_Wheel.hidden = !m_ShowWheel;
		Queue(PopupBoxBroadcast.Action.Opened);
		return true;
	}

	/// <summary>
	/// Frees the active slot at once, so another popup can open in the same frame.
	/// </summary>
	public virtual void Close()
	{
		if (s_ActivePopupBox == this)
		{
			s_ActivePopupBox = null;
		}
		m_Root.hidden = true;
		if (m_Open)
		{
			m_Open = false;
			m_ShowWheel = false;
			Queue(PopupBoxBroadcast.Action.Closed);
			onClose();
		}
	}

	/// <summary>
	/// Hides or shows the back button now, while open.
	/// </summary>
	protected void forcebackButtonHidden(bool hidden)
	{
		m_BackButton.hidden = hidden;
	}

	void Queue(PopupBoxBroadcast.Action action)
	{
		if (BroadcastManager.comp != null)
		{
			BroadcastManager.comp.QueueBroadcast(new PopupBoxBroadcast(new PopupBoxBroadcast.Content(action, this)));
		}
	}
}
