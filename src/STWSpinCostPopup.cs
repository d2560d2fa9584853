/*
 * Shows a cost next to a gold nut icon and reports the player's answer to a one-shot callback.
 * Create builds the controls once from Start and hooks both the back event and onOk to m_OnDone.
 * Open stores the callback and cost, then Refresh writes the number.
 */
using UnityEngine;

public class STWSpinCostPopup : PopupBox {
	public System.Action onOk = null;
	
	public NuiControlRenderer m_GothicFontRenderer = null;
	public NuiControlRenderer m_StencilFontRenderer = null;
	public NuiControlRenderer m_BlendRenderer = null;
	public NuiControlRenderer m_SolidRenderer = null;
	
	private NuiContainer m_Container = null;
	private NuiText [] m_Text = null;
	private NuiPicture m_Nut = null;
	
	private int m_Cost = 0;
	/// <summary>
	/// Set on each Open and cleared after it fires, so each onDone runs at most once: true for OK,
	/// false for back.
	/// </summary>
	private System.Action<bool> m_OnDone = null;

	private string SPIN_COST = "SPIN_COST";

	private void Create() {
		m_Text = new NuiText [2];
		
		m_Container = NuiContainer.Create("container", new Vector2(0, 0));
		m_Container.parent = m_Root;
		
		m_Text[0] = NuiText.Create("text 0", m_GothicFontRenderer, new Vector2(0, 100), SPIN_COST, 0.55f, Color.white, Dravevia.UIDEPTH.F);
		m_Text[0].parent = m_Container;
		
		m_Text[1] = NuiText.Create("text 1", m_GothicFontRenderer, new Vector2(0, 40), string.Empty, 0.55f, Color.white, Dravevia.UIDEPTH.F);
		m_Text[1].parent = m_Container;
		m_Text[1].horizontalAnchor = Nui.HorizontalAnchor.RIGHT;
		
		m_Nut = NuiPicture.Create("nut", m_BlendRenderer, new Vector2(10, -25), "Icon_GoldNutMedium_Normal.png", Dravevia.UIDEPTH.G);
		// Parented to the cost text so the icon moves with the number's position.
		m_Nut.parent = m_Text[1];
		m_Nut.horizontalAnchor = Nui.HorizontalAnchor.LEFT;
		
		NuiButton ok = NuiButton.Create("ok", m_BlendRenderer, new Vector2(0, -160), "ButtonGreen_480x160_Normal.png", "ButtonGreen_480x160_Pressed.png", Dravevia.UIDEPTH.G);
		ok.onTouchEnded += (button, touch) => {
			UIAudio.comp.Play(UIAudio.Clip.DefaultSelect);
			if (onOk != null) {
				onOk();
			}
		};
		ok.parent = m_Container;
		
		NuiText label = NuiText.Create("label", m_StencilFontRenderer, new Vector2(0, 30), Dravevia.TextHandler.GetString("okMess").ToUpper(), 0.6f, Color.white, Dravevia.UIDEPTH.F);
		label.parent = ok;
		
		this.onBack += () => {
			if (m_OnDone != null) {
				m_OnDone(false);
			}
			m_OnDone = null;
		};
		
		// This handler is added with +=, so a caller assigning onOk with = would remove it and OK
		// would no longer reach m_OnDone.
		this.onOk += () => {
			if (m_OnDone != null) {
				m_OnDone(true);
			}
			m_OnDone = null;
		};
	}

	private void Refresh() {
		m_Text[1].text = string.Format("{0}", m_Cost);
	}

	protected override void Start() {
		SPIN_COST = Dravevia.TextHandler.GetString("spincostMess");
		Create();
		base.Start();
	}
	
	public bool Open(int cost, System.Action<bool> onDone = null) {
		if (base.Open()) {
			m_OnDone = onDone;
			m_Cost = cost;
			Refresh();
			return true;
		}
		// A failed open clears any stored callback, so onDone is never called for this request.
		m_OnDone = null;
		return false;
	}
	
	public override void Close() {
		base.Close();
	}

}
