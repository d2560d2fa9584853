/*
 * Drives a purchase popup through a small state machine: a confirmation message, waits for product
 * data or a purchase, up to three purchase buttons, and error states. Open always restarts at
 * Confirm. After that, callers move the popup on through the state setter, which redraws only when
 * the state actually changes. Callers fill the purchase buttons with SetButtonInfo, which only
 * stores values. The values appear on the next Refresh, so button data should be set before the
 * state changes to Buy. A tap on the OK button raises onOk. A tap on a purchase button raises
 * onPurchase with that button's index (0 to 2).
 */
using System;
using System.Text;
using UnityEngine;
using Dravevia;

public class EngageBuyMorePopup : PopupBox {
	public event EventHandler onOk = delegate { };
	public event Action<int> onPurchase = delegate { };

	public enum State {
		Confirm,
		WaitForProductData,
		ProductDataError,
		Buy,
		WaitForPurchase,
		PurchaseError,
	}

	/// <summary>
	/// Data for one purchase button; RefreshPurchaseButtons copies the four data fields into the
	/// controls. labels holds main, cost and price in that order.
	/// </summary>
	private class PurchaseButton {
		public bool visible;
		public string currency;
		public string cost;
		public int amount;
		public NuiButton button;
		public NuiText[] labels;
		public NuiMultiPicture icon;
	}

	/// <summary>
	/// Fixes both the array size and the valid index range (0 to 2) for SetButtonInfo and
	/// onPurchase.
	/// </summary>
	private static readonly int NumPurchaseButtons = 3;

	public NuiControlRenderer m_GothicFontRenderer;
	public NuiControlRenderer m_StencilFontRenderer;

	public NuiControlRenderer m_Renderer;

	private NuiFlowingText	m_Title;
	private NuiFlowingText	m_Message;
	private NuiFlowingText	m_Message2;
	private NuiButton[]		m_Buttons;
	private NuiContainer	m_ButtonContainer;

	private PurchaseButton[] m_PurchaseButtons;

	private string m_TitleText = string.Empty;
	private string m_MessageText = string.Empty;
	private string m_Message2Text = string.Empty;

	public string titleText {
		get { return m_TitleText; }
		set { m_TitleText = value; }
	}

	public string messageText {
		get { return m_MessageText; }
		set { m_MessageText = value; }
	}

	public string message2Text {
		get { return m_Message2Text; }
		set { m_Message2Text = value; }
	}

	/// <summary>
	/// Currency keys compared against the currency string passed to SetButtonInfo; any other value
	/// falls through to the permit icon.
	/// </summary>
	private static string NUTS { get { return "NUTS"; } }
	private static string DOLLARS { get { return "DOLLARS"; } }
	private static string PERMITS { get { return "PERMITS"; } }

	private State m_State;
	/// <summary>
	/// Assigning the current value is ignored, so it does not redraw.
	/// </summary>
	public State state {
		get { return m_State; }
		set {
			if (value == m_State)
				return;
			m_State = value;
			Refresh();
		}
	}

	/// <summary>
	/// Builds the buttons from the top down, 105 units apart, at y = 0, -105 and -210 inside
	/// m_ButtonContainer.
	/// </summary>
	private void CreatePurchaseButtons() {
		string costText = TextHandler.GetString("costMess");

		float btnX = 0;
		float btnY = 0;
		float btnYOffset = -105;

		m_PurchaseButtons = new PurchaseButton[NumPurchaseButtons];

		for (var i = 0; i < NumPurchaseButtons; ++i) {
			PurchaseButton btn = new PurchaseButton();
			btn.labels = new NuiText[3];
			m_PurchaseButtons[i] = btn;

			// button
			NuiButton button = NuiButton.Create("button " + i, m_Renderer, new Vector2(btnX, btnY),
				"GreenButton_Normal.png", "GreenButton_Pressed.png", "ButtonGray_880x192_Normal.png", UIDEPTH.G);
			button.parent = m_ButtonContainer;
			// C# shares one for-loop variable across iterations, so a closure over i would see its
			// final value, 3; the per-iteration copy makes each button report its own index.
			int temp = i;
			button.onTouchEnded += (a,b)=> {
				UIAudio.comp.Play (UIAudio.Clip.DefaultSelect);
				onPurchase (temp);
			};
			btn.button = button;

			// icon
			NuiMultiPicture icon = NuiMultiPicture.Create("main icon", m_Renderer, new Vector2(-170, 0),
			new string[] {
				"Icon_PermitLarge_Normal.png",
				"Icon_GoldNutLarge_Normal.png",
				"Icon_StigDollarLarge_Normal.png"
			}, UIDEPTH.F);
			// Parenting the icon and the label chain to the button lets RefreshPurchaseButtons
			// show or hide the whole entry through the button alone.
			icon.parent = button;
			btn.icon = icon;

			// main label
			NuiText mainLabel = NuiText.Create("main label", m_StencilFontRenderer, new Vector2(-120, 40), "MAIN LABEL HERE", 0.45f, Color.white, UIDEPTH.F);
			mainLabel.horizontalAnchor = Nui.HorizontalAnchor.Left;
			mainLabel.spacing = -3;
			mainLabel.parent = button;
			btn.labels[0] = mainLabel;

			// cost label
			NuiText costLabel = NuiText.Create("cost label", m_GothicFontRenderer, new Vector2(0, -40), costText, 0.45f, Color.white, UIDEPTH.F);
			costLabel.horizontalAnchor = Nui.HorizontalAnchor.Left;
			costLabel.spacing = -4;
			costLabel.parent = mainLabel;
			btn.labels[1] = costLabel;

			// price label
			NuiText priceLabel = NuiText.Create("price label", m_GothicFontRenderer, new Vector2(145, 0), "x20", 0.45f, Color.white, UIDEPTH.F);
			priceLabel.horizontalAnchor = Nui.HorizontalAnchor.Left;
			priceLabel.spacing = -4;
			priceLabel.parent = costLabel;
			btn.labels[2] = priceLabel;

			btnY += btnYOffset;
		} // for: loop
	}

	private void Create() {
		// Runs in Start, so it overwrites any titleText assigned before the component starts.
		m_TitleText = TextHandler.GetString("vipspecialofferMess");

		NuiContainer container	= NuiContainer.Create("container", new Vector2(0, 0));
		container.parent		= m_Root;

		m_ButtonContainer = NuiContainer.Create("buttons", new Vector2(0, 50));
		m_ButtonContainer.parent = container;

		m_Title = NuiFlowingText.Create("title", m_StencilFontRenderer, new Vector2(0, 200),
			400, string.Empty, 0.55f, Color.white, UIDEPTH.F);
		m_Title.horizontalAnchor = Nui.HorizontalAnchor.Center;
		m_Title.lineSpacingScale = 0.8f;
		m_Title.parent = container;

		m_Message = NuiFlowingText.Create("message", m_GothicFontRenderer, new Vector2(0, 105),
			400, string.Empty, 0.45f, Color.white, UIDEPTH.F);
		m_Message.horizontalAnchor = Nui.HorizontalAnchor.Center;
		m_Message.characterSpacing = -3;
		m_Message.lineSpacingScale = 0.8f;
		m_Message.parent = container;

		m_Message2 = NuiFlowingText.Create("message2", m_GothicFontRenderer, new Vector2(0, -50),
			400, string.Empty, 0.45f, Color.white, UIDEPTH.F);
		m_Message2.horizontalAnchor = Nui.HorizontalAnchor.Center;
		m_Message2.characterSpacing = -3;
		m_Message2.lineSpacingScale = 0.8f;
		m_Message2.parent = container;

		m_Buttons = new NuiButton[1];

		// ok button
		NuiButton button = NuiButton.Create("ok", m_Renderer, new Vector2(0, -160), "GreenButton_Normal.png", "GreenButton_Pressed.png", UIDEPTH.G);
		button.parent = container;
		button.onTouchEnded += (a,b)=> {
			UIAudio.comp.Play (UIAudio.Clip.DefaultSelect);
			onOk();
		};
		string labelText = TextHandler.GetString("okMess").ToUpper();
		NuiText label = NuiText.Create("label", m_StencilFontRenderer, new Vector2(0, 30), labelText, 0.5f, Color.white, UIDEPTH.F);
		label.parent = button;
		label.spacing = -2;
		m_Buttons[0] = button;

		// buy buttons
		CreatePurchaseButtons();
	}

	/// <summary>
	/// Only visible entries are rewritten; hidden ones keep their old text. For example, currency
	/// "NUTS" with amount 20 picks texture 1 and the main label "20 NUTS".
	/// </summary>
	private void RefreshPurchaseButtons() {
		for (int i = 0; i < NumPurchaseButtons; ++i) {
			PurchaseButton btn = m_PurchaseButtons[i];
			btn.button.hiddenRecursive = !btn.visible;
			if (btn.visible) {
				// set icon
				btn.icon.textureIndex = btn.currency == DOLLARS ? 2 : (btn.currency == NUTS ? 1 : 0);

				// set main label
				btn.labels[0].text = btn.amount + " " + btn.currency;

				// set cost
				btn.labels[2].text = btn.cost;
			}
		} // for: loop
	}

	private void Refresh() {
		m_Title.text = m_TitleText;
		m_Message.text = m_MessageText;
		m_Message2.text = m_Message2Text;


		// The popup is locked only while waiting on product data or on a purchase.
		m_Root.disabledRecursive = m_State == State.WaitForProductData || m_State == State.WaitForPurchase;

		// a parent container is hidden/disabled, so don't use .hiddenRecursive or .disabledRecursive
		m_Message.hidden = m_State == State.Buy || m_State == State.WaitForProductData || m_State == State.WaitForPurchase;
		m_Message2.hidden = m_State != State.Confirm;
		// The purchase buttons stay hidden in every state except Buy, and they are refreshed only
		// when shown.
		m_ButtonContainer.hiddenRecursive = m_Root.disabled || m_State == State.Confirm || m_State == State.ProductDataError
			|| m_State == State.PurchaseError;
		if(!m_ButtonContainer.hidden)
			RefreshPurchaseButtons();	

		// OK is shown in Confirm and in the two error states, where it is the only way out.
		m_Buttons[0].hiddenRecursive = m_Root.disabled || m_State == State.Buy;
	}

	protected override void Start() {
		// Create must run first so that the controls used by Refresh exist before the base start
		// and before the popup is registered with Engage.
		Create();

		base.Start();

		Engage.instance.AddPopup(this);
	}

	protected override void OnDestroy() {
		Engage.instance.RemovePopup(this);

		base.OnDestroy();
	}

	public override bool Open() {
		if (base.Open()) {
			// Assigns the field directly, bypassing the setter's equal-value check, so reopening
			// always redraws in Confirm.
			m_State = State.Confirm;
			Refresh();
			return true;
		}

		return false;
	}

	/// <summary>
	/// Requires Start to have run, because the array is built in Create, and index must be 0 to 2.
	/// The change shows only on the next Refresh.
	/// </summary>
	public void SetButtonInfo(int index, bool visible, string currency, int amount, string cost) {
		PurchaseButton btn = m_PurchaseButtons[index];
		btn.visible = visible;
		btn.currency = currency;
		btn.amount = amount;
		btn.cost = cost;
	}
}
