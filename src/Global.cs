/*
 * Builds a small debug overlay of three text labels under one root node and refreshes it every
 * frame with a frame-time or rough frame-rate readout and the current input values of Car.comp.
 * Start creates the labels and Update dereferences them, so Start must run first. The overlay is
 * shown only in a debug build with m_ShowInfo set.
 */
using System;
using Dravevia;

public class Global : UnityEngine.MonoBehaviour 
{
  private float m_LastTime = 0.0f;

  private float m_ThisTime = 0.0f;

  public bool m_ShowInfo;

  public NuiControlRenderer m_TextRenderer;

  private NuiRoot m_Root = null;
  private NuiText m_FPS = null;
  private NuiText m_InputH = null;
  private NuiText m_InputV = null;

  void Awake()
  {
  }
  
  // Use this for initialization
  protected virtual void Start() 
  {
    this.m_Root = NuiRoot.Create("root", this.gameObject.transform);
    
    this.m_FPS = NuiText.Create("fps", this.m_TextRenderer, new UnityEngine.Vector2(-this.m_TextRenderer.halfOrthoSize.x, this.m_TextRenderer.halfOrthoSize.y), "??", 0.6f, UnityEngine.Color.white, UIDEPTH.C);
    this.m_FPS.horizontalAnchor = Nui.HorizontalAnchor.LEFT;
    this.m_FPS.verticalAnchor = Nui.VerticalAnchor.TOP;
    this.m_FPS.parent = this.m_Root;
    
    this.m_InputH = NuiText.Create("input h", this.m_TextRenderer, new UnityEngine.Vector2(0, -50.0f), "??", 0.6f, UnityEngine.Color.white, UIDEPTH.C);
    this.m_InputH.horizontalAnchor = Nui.HorizontalAnchor.LEFT;
    this.m_InputH.verticalAnchor = Nui.VerticalAnchor.TOP;
    // The labels form a chain, root to m_FPS to m_InputH to m_InputV.
    this.m_InputH.parent = this.m_FPS;
    
    this.m_InputV = NuiText.Create("input v", this.m_TextRenderer, new UnityEngine.Vector2(0, -50.0f), "??", 0.6f, UnityEngine.Color.white, UIDEPTH.C);
    this.m_InputV.horizontalAnchor = Nui.HorizontalAnchor.LEFT;
    this.m_InputV.verticalAnchor = Nui.VerticalAnchor.TOP;
    this.m_InputV.parent = this.m_InputH;
  }
  
  // Update is called once per frame
  protected virtual void Update()
  {    
    // On the first Update m_ThisTime is still 0, so the first delta is the time since startup.
    this.m_LastTime = this.m_ThisTime;
    this.m_ThisTime = UnityEngine.Time.time;
    
    // Recursive hiding covers all three chained labels.
    this.m_Root.hiddenRecursive = !UnityEngine.Debug.isDebugBuild || !this.m_ShowInfo;

    if (!this.m_Root.hidden)
    {
      float passedTimeMS = (this.m_ThisTime - this.m_LastTime) * 1000.0f;
      String fps_str = "??";
      // Under 16 ms the raw time is shown; otherwise the delta is bucketed, e.g. 20 ms gives "30"
      // and 100 ms or more keeps "??".
      if (passedTimeMS < 16.0f)
      {
        fps_str = passedTimeMS.ToString("F0") + "ms";
      }
      else if (passedTimeMS < 17)
      {
        fps_str = "60";
      }
      else if (passedTimeMS < 34)
      {
        fps_str = "30";
      }
      else if (passedTimeMS < 67)
      {
        fps_str = "15";
      }
      else if (passedTimeMS < 100)
      {
        fps_str = "10";
      }
      this.m_FPS.text = fps_str;
   
      // While Car.comp is null the input labels keep their last text.
      if (Car.comp != null)
      {
        this.m_InputH.text = Car.comp.inputHorizontal.ToString();
        this.m_InputV.text = Car.comp.inputVertical.ToString();
      }
    }
  }
}
