/*
 * Shows a daily bonus popup: a localized title and a box with a free-spin icon, above a line
 * giving the number of spins granted. Start loads the two localized strings and builds the
 * controls once through Create. Each Open stores the spin count, and Refresh rewrites the message
 * line. OK plays a select sound and calls onOk if the caller set it.
 */
using UnityEngine;

public class STWDailyBonusPopup : PopupBox {
	public System.Action onOk = null;
	
	public NuiControlRenderer m_GothicFontRenderer = null;
	public NuiControlRenderer m_StencilFontRenderer = null;
	public NuiControlRenderer m_BlendRenderer = null;
	public NuiControlRenderer m_SolidRenderer = null;
	
	private NuiContainer m_Container = null;
	private NuiText [] m_Text = null;
	private NuiPicture m_Box = null;
	private NuiPicture m_Icon = null;
	
	private int m_NumSpins = 0;

	private string DAILY_BONUS = "DAILY_BONUS";
	private	string FREE_SPIN = "FREE_SPIN";

	private void Create() {
		m_Text = new NuiText [2];
		
		m_Container = NuiContainer.Create("container", new Vector2(0, 0));
		m_Container.parent = m_Root;
		
		m_Text[0] = NuiText.Create("title", m_StencilFontRenderer, new Vector2(0, 210), DAILY_BONUS, 0.55f, Color.white, Dravevia.UIDEPTH.F);
		m_Text[0].parent = m_Container;
		
		m_Text[1] = NuiText.Create("message", m_GothicFontRenderer, new Vector2(0, -40), string.Empty, 0.55f, Color.white, Dravevia.UIDEPTH.F);
		m_Text[1].parent = m_Container;
		
		m_Box = NuiPicture.Create("box", m_SolidRenderer, new Vector2(0, 50), "STW_PrizeBoxIcon_Normal.png", Dravevia.UIDEPTH.G);
		m_Box.parent = m_Container;
		
		m_Icon = NuiPicture.Create("icon", m_BlendRenderer, new Vector2(0, 0), "STW_FreeSpinIcon_Normal.png", Dravevia.UIDEPTH.G);
		m_Icon.parent = m_Box;
		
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
	}

	private void Refresh() {
		// For example, 2 spins shows the localized free-spin text followed by " x2".
		m_Text[1].text = string.Format("{0} x{1}", FREE_SPIN, m_NumSpins);
	}

	protected override void Start() {
		// Loaded before Create, which writes DAILY_BONUS into the title; FREE_SPIN is read on each
		// Refresh.
		DAILY_BONUS = Dravevia.TextHandler.GetString("dailybonusMess").ToUpper();
		FREE_SPIN = Dravevia.TextHandler.GetString("freespinMess");

		Create();
		base.Start();
	}
	
	/// <summary>
	/// The count is stored and shown only when base.Open succeeds; on false nothing changes.
	/// </summary>
	public bool Open(int numSpins) {
		if (base.Open()) {
			m_NumSpins = numSpins;
			
			Refresh();
			return true;
		}
		return false;
	}
	
	public override void Close() {
		base.Close();
	}

}
