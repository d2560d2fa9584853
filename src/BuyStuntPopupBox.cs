using UnityEngine;
using Dravevia;

/// <summary>
/// Offers a stunt for nuts or dollars. The owner fills titleText, descriptionText, cost and costType
/// before Open, and does the purchase on onBuyButtonReleased; a player who cannot afford it is sent
/// to the store's get-more popup instead.
/// </summary>
public class BuyStuntPopupBox : PopupBox
{
	public NuiControlRenderer m_GothicFontRenderer;
	public NuiControlRenderer m_StencilFontRenderer;
	public NuiControlRenderer m_Renderer;

	public delegate void ButtonEventHandler();
	public event ButtonEventHandler onBuyButtonReleased = delegate {};

	public string titleText = string.Empty;
	public string descriptionText = string.Empty;
	public int cost;
	public StuntDataManager.StuntCostType costType = StuntDataManager.StuntCostType.Coins;

	private NuiFlowingText m_Title;
	private NuiFlowingText m_Description;
	private NuiText m_CostText;
	private NuiMultiPicture m_CostIcon;

	void Create()
	{
		NuiContainer container = NuiContainer.Create("container", new Vector2(0, 0));
		container.parent = m_Root;

		m_Title = NuiFlowingText.Create("title", m_StencilFontRenderer, new Vector2(0, 215), 700, string.Empty, 0.55f, Color.white, UIDEPTH.F);
		m_Title.horizontalAnchor = Nui.HorizontalAnchor.CENTRE;
		m_Title.alignment = Nui.Alignment.CENTRE;
		m_Title.characterSpacing = -2;
		m_Title.lineSpacingScale = 0.8f;
		m_Title.parent = container;

		m_Description = NuiFlowingText.Create("description", m_GothicFontRenderer, new Vector2(0, 140), 700, string.Empty, 0.45f, Color.white, UIDEPTH.F);
		m_Description.horizontalAnchor = Nui.HorizontalAnchor.CENTRE;
		m_Description.alignment = Nui.Alignment.CENTRE;
		m_Description.characterSpacing = -3;
		m_Description.lineSpacingScale = 0.8f;
		m_Description.parent = container;

		// Cost: the amount, right-anchored, with the currency icon after it.
		m_CostText = NuiText.Create("cost", m_StencilFontRenderer, new Vector2(10, 20), string.Empty, 0.6f, UIColours.YELLOW, UIDEPTH.F);
		m_CostText.horizontalAnchor = Nui.HorizontalAnchor.Right;
		m_CostText.spacing = -2;
		m_CostText.parent = container;

		m_CostIcon = NuiMultiPicture.Create("icon", m_Renderer, new Vector2(50, -10), new string[] { "Icon_GoldNutMedium_Normal.png", "Icon_StigDollarMedium_Normal.png" }, UIDEPTH.F);
		m_CostIcon.parent = container;

		NuiButton button = NuiButton.Create("buy", m_Renderer, new Vector2(0, -160), "GreenButton_Normal.png", "GreenButton_Pressed.png", UIDEPTH.G);
		button.parent = container;
		button.onTouchEnded += delegate(NuiButton sender, CustomTouch touch)
		{
			UIAudio.comp.Play(UIAudio.Clip.DefaultSelect);
			BuyButtonReleased();
		};

		NuiText label = NuiText.Create("label", m_StencilFontRenderer, new Vector2(0, 30), TextHandler.GetString("buyMess").ToUpper(), 0.6f, Color.white, UIDEPTH.F);
		label.spacing = -2;
		label.parent = button;
	}

	void Refresh()
	{
		m_Title.text = titleText;
		m_Description.text = descriptionText;
		if (Game.isJapanese || Game.isChinese)
		{
			m_Description.text = Game.FixEasternWrappingText(m_Description.text, m_Description.width);
		}
		m_CostText.text = cost.ToString();
		m_CostIcon.textureIndex = costType == StuntDataManager.StuntCostType.Dollars ? 1 : 0;
	}

	/// <summary>
	/// Only a purchase the player can afford is handed to the owner. Otherwise this popup closes so
	/// that the get-more popup can open in its place.
	/// </summary>
	void BuyButtonReleased()
	{
		bool dollars = costType == StuntDataManager.StuntCostType.Dollars;
		int funds = dollars ? PlayerProgress.GetStigDollars() : PlayerProgress.GetStigCoins();
		if (funds >= cost)
		{
			onBuyButtonReleased();
			return;
		}

		Dev.Log("BuyStuntPopupBox: not enough funds ({0} < {1})", funds, cost);
		Close();
		if (dollars)
		{
			Store.comp.OpenDollarsPopup(true);
		}
		else
		{
			Store.comp.OpenNutsPopup(true);
		}
	}

	protected override void Start()
	{
		Create();
		base.Start();
	}

	public override bool Open()
	{
		if (base.Open())
		{
			Refresh();
			return true;
		}
		return false;
	}
}
