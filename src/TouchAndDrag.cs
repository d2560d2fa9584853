/*
 * Turns a drag on a bottom-left touch area into horizontal and vertical axis values from -1 to 1,
 * read through the static comp instance. Start subscribes to broadcasts, builds the touch area
 * disabled and disables the component. Pause and stunt broadcasts later enable the area and the
 * component only when the chosen control type is TouchAndDrag, and they hide or reset the HUD
 * touch circle. A touch start moves the circle, enlarges the area and launches a coroutine that
 * measures the finger's offset from where it went down on each frame; ending or aborting the touch
 * zeroes the axes and stops that coroutine.
 */
using UnityEngine;
using System.Collections;
using Dravevia;

public class TouchAndDrag : CustomMonoBehaviour, IBroadcastListener
{
  public NuiControlRenderer m_TouchRenderer;

  private readonly Vector2 DefaultTouchCirclePos = new Vector2(-310, -200);
  private readonly Vector2 InactiveSize = new Vector2(600, 350);
  private readonly Vector2 ActiveSize = new Vector2(800, 600);

  NuiRoot m_Root = null;
  NuiTouchArea[] m_TouchAreas = null;

  static TouchAndDrag m_Component = null;

  Vector2 m_TouchPos;
  float m_Vertical;
  float m_Horizontal;

  /// <summary>
  /// Only pause and stunt broadcasts change state. The challenge cases and the other subscribed
  /// names fall through, and every path returns false.
  /// </summary>
  bool IBroadcastListener.Listen(IBroadcast broadcast)
  {
    if (broadcast.name == "ChallengeManagerBroadcast")
    {
	  var content = (ChallengeManagerBroadcast.Content)broadcast.content;
	  switch(content)
      {
	    case ChallengeManagerBroadcast.Content.DeactivatedChallenge:
		  break;
	    default:
		  break;
	  }
    }
    else if (broadcast.name == "PauseStateChangedBroadcast")
    {
	  var pause = (bool)broadcast.content;
	  if (pause)
      {
		// Disabling a component does not stop its coroutines in Unity, so the drag coroutine is
		// stopped explicitly and the axes are zeroed so no old input lingers.
		StopAllCoroutines();

		Zero();

        m_TouchAreas[0].disabled = true;

        enabled = false;

		StuntCommon.comp.inStuntHud.showTouchCircle = false;
	  }
      else
      {
        Zero();

        m_TouchAreas[0].disabled = Settings.comp.controlType != Settings.ControlType.TouchAndDrag;

        bool enabled_ = Settings.comp.controlType == Settings.ControlType.TouchAndDrag;

        enabled = enabled_;

		StuntCommon.comp.inStuntHud.showTouchCircle = enabled_;
		StuntCommon.comp.inStuntHud.touchCirclePosition = DefaultTouchCirclePos;
	  }
	}
    else if (broadcast.name == "StuntBroadcast")
    {
	  var content = (StuntBroadcast.Content)broadcast.content;
	  if (content == StuntBroadcast.Content.Intro)
      {
	    Zero();
	  }
      else if (content == StuntBroadcast.Content.Play || content == StuntBroadcast.Content.Restart)
      {
		StopAllCoroutines();

        Zero();

        m_TouchAreas[0].disabled = Settings.comp.controlType != Settings.ControlType.TouchAndDrag;

        bool enabled_ = Settings.comp.controlType == Settings.ControlType.TouchAndDrag;

        enabled = enabled_;

		StuntCommon.comp.inStuntHud.showTouchCircle = enabled_;
		StuntCommon.comp.inStuntHud.touchCirclePosition = DefaultTouchCirclePos;
      }
      else if (content == StuntBroadcast.Content.Completed || content == StuntBroadcast.Content.Failed)
      {
		StopAllCoroutines();

        Zero();

        m_TouchAreas[0].disabled = true;

        enabled = false;

		StuntCommon.comp.inStuntHud.showTouchCircle = false;
      }
	}

	return false;
  }

  public static TouchAndDrag comp
  {
	get
    {
      return m_Component;
	}
  }

  public float horizontal
  {
    get
    {
      return m_Horizontal;
    }
  }

  public float vertical
  {
    get
    {
      return m_Vertical;
    }
  }

  protected virtual void Start()
  {
    m_Component = this;

	broadcasts = new string[]
    {
      "SettingsMenuBroadcast",
      "ChallengeManagerBroadcast",
      "PopupBoxBroadcast",
      "StuntBroadcast",
      "PauseStateChangedBroadcast"
	};

    listenToBroadcasts = true;

    CreateTouchAreas();

	enabled = false;
  }

  void Zero()
  {
    m_Horizontal = 0f;
    m_Vertical = 0f;
  }

  void CreateTouchAreas()
  {
    m_Root = NuiRoot.Create("touch root", transform);

    m_TouchAreas = new NuiTouchArea[1];

    // The area starts 20 units in from the renderer's left edge; with Left and Bottom anchors, it
    // sits near the lower-left corner.
    float x = -m_TouchRenderer.halfOrthoSize.x + 20;
    float y = -360;

    m_TouchAreas[0] = NuiTouchArea.Create("touch area", m_TouchRenderer, new Vector2(x, y), InactiveSize);
    m_TouchAreas[0].parent = m_Root;
    m_TouchAreas[0].horizontalAnchor = Nui.HorizontalAnchor.Left;
    m_TouchAreas[0].verticalAnchor = Nui.VerticalAnchor.Bottom;
    m_TouchAreas[0].disabled = true;
    m_TouchAreas[0].multiTouch = true;

    m_TouchAreas[0].onTouchBegan += (NuiTouchArea sender, CustomTouch touch) =>
    {
      // touch.position is scaled by halfOrthoSize for the circle: (0.5, -0.5) with a half size of
      // (640, 360) places it at (320, -180).
      Vector2 tp = Vector2.Scale(touch.position, m_TouchRenderer.halfOrthoSize);

      StuntCommon.comp.inStuntHud.touchCirclePosition = tp;

      // The area grows to ActiveSize while the touch is held and returns to InactiveSize on end,
      // on abort or when its disabled state changes.
      m_TouchAreas[0].size = ActiveSize;

      m_TouchPos = touch.position;

      Zero();

      // Any earlier drag coroutine is stopped, so only one coroutine measures from the new origin.
      StopAllCoroutines();

      StartCoroutine(TouchAndDragCoroutine());
    };

    m_TouchAreas[0].onTouchMoved += (NuiTouchArea sender, CustomTouch touch) =>
    {
      m_TouchPos = touch.position;
    };

    m_TouchAreas[0].onTouchEnded += (NuiTouchArea sender, CustomTouch touch) =>
    {
      StuntCommon.comp.inStuntHud.touchCirclePosition = DefaultTouchCirclePos;

      m_TouchAreas[0].size = InactiveSize;

      Zero();

      StopAllCoroutines();
    };

    m_TouchAreas[0].onTouchAborted += (NuiTouchArea sender, CustomTouch touch) =>
    {
      StuntCommon.comp.inStuntHud.touchCirclePosition = DefaultTouchCirclePos;

      m_TouchAreas[0].size = InactiveSize;

      Zero();

      StopAllCoroutines();
    };

    m_TouchAreas[0].onDisabledChanged += (NuiBaseControl a) =>
    {
      m_TouchAreas[0].size = InactiveSize;
    };
  }

  System.Collections.IEnumerator TouchAndDragCoroutine()
  {
    // The origin stays fixed at the touch start; touch-moved events update only m_TouchPos.
    Vector2 origin = m_TouchPos;

    float maxDiffX = +0.25f;
    float maxDiffY = +0.25f;

    float sensitivity = Settings.comp.touchSensitivity;

    float maxIncX = +0.25f;
    float maxIncY = +0.125f;

    // Lower sensitivity widens the drag needed for full deflection. A sensitivity of 1 keeps 0.25
    // on both axes, while a sensitivity of 0 gives 0.5 horizontally and 0.375 vertically.
    maxDiffX += (1.0f - sensitivity) * maxIncX;
    maxDiffY += (1.0f - sensitivity) * maxIncY;

    while (true)
    {
      Vector2 diff = m_TouchPos - origin;

      // Example: with maxDiffX at 0.25, a 0.125 drag to the right gives 0.5, and anything past
      // 0.25 clamps to 1.
      float tx = Mathf.Clamp(diff.x / maxDiffX, -1.0f, +1.0f);
      float ty = Mathf.Clamp(diff.y / maxDiffY, -1.0f, +1.0f);

	  m_Horizontal = tx;
      m_Vertical = ty;

      yield return null;
    }
  }

  protected virtual void OnDestroy()
  {
    listenToBroadcasts = false;

    // Clears the static instance, so comp returns null once this component is destroyed.
    m_Component = null;
  }
}
