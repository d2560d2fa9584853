/*
 * Builds and runs a popup that sells permits, nuts or dollars. Create lays out two overlapping
 * views: a message view (description, OK, Cancel) and a list of up to three buy rows, plus a
 * reward button. The Open methods pick the content and show the message. OK requests store
 * products, and the StoreKitProducts callbacks registered in Start refresh the buy rows from
 * ExchangeData. A row tap raises the event for the current content. Refresh is the single place
 * that switches views, and m_Content must be set before it runs.
 */
using System;
using Dravevia;
using UnityEngine;

public class GetMorePopupBox : PopupBox
{
	public NuiControlRenderer m_GothicFontRenderer;
	public NuiControlRenderer m_StencilFontRenderer;
	public NuiControlRenderer m_Renderer;

	/// <summary>
	/// Refresh hides or shows these containers as whole groups. The message view and the buy list
	/// are never both visible, though the disclaimer state reuses the message view.
	/// </summary>
	NuiContainer m_Container;
	NuiContainer m_ButtonContainer;
	NuiContainer m_MessageContainer;
	NuiFlowingText m_Title;
	NuiFlowingText m_DescriptionText;

	enum Content
	{
		None,
		Permits,
		Nuts,
		Dollars
	}

	/// <summary>
	/// Decides the title, the exchange key, the main icon and which event a row tap raises. Close
	/// resets it to None, and then taps on the OK or buy buttons do nothing.
	/// </summary>
	Content m_Content;
	
	/// <summary>
	/// Loaded once in Start, before Create runs. OpenForNuts and OpenForDollars can overwrite
	/// MORE_NUTS and MORE_DOLLARS with a "not enough" title, and the OK handler reloads them.
	/// </summary>
	string MORE_PERMITS;
	string MORE_NUTS;
	string MORE_DOLLARS;
	string COST;
	string BUY;
	string NUTS;
	string DOLLARS;
	string PERMITS;
	string UNLIMITED;
	string UNAVAILABLE;
	string PLEASE_WAIT;

	/// <summary>
	/// Builds every control once; the Open methods and Refresh only change text and visibility
	/// afterwards. It reads COST, so Start must fill the strings before calling it.
	/// </summary>
	void Create ()
	{
		m_Container = NuiContainer.Create("container", new Vector2(0,0));
		m_Container.parent = m_Root;
		
		NuiFlowingText title = NuiFlowingText.Create("title",
		                                             m_StencilFontRenderer, new Vector2(0,215), 450,
		                                             "TITLE HERE",
		                                             0.5f, Color.white, UIDEPTH.F);
		title.horizontalAnchor = Nui.HorizontalAnchor.MIDDLE;
		title.parent = m_Container;
		title.characterSpacing = -3;
		title.lineSpacingScale = 0.8f;
		
		m_Title = title;
		
		// Both containers sit at the same offset and overlap on screen. Refresh keeps only one of
		// them visible at a time.
		m_ButtonContainer = NuiContainer.Create("buttons", new Vector2(0,50));
		m_ButtonContainer.parent = m_Container;
		
		m_MessageContainer = NuiContainer.Create("messageok", new Vector2(0,50));
		m_MessageContainer.parent = m_Container;
		
		m_BuyButtons = new BuyButton[NumBuyButtons];
		
		// Row layout: x stays 0 and y drops by 105 per row, so the three rows sit at y = 0, -105
		// and -210.
		float x = 0;
		float y = 0;
		float ydiff = -105;
		
		NuiControlRenderer renderer = m_Renderer;

		m_DescriptionText = NuiFlowingText.Create("desc",
		                                          m_GothicFontRenderer, new Vector2(0,92), 490,
		                                          "",
		                                          0.475f, Color.white, UIDEPTH.G);
		m_DescriptionText.horizontalAnchor = Nui.HorizontalAnchor.MIDDLE;
		m_DescriptionText.alignment = Nui.Alignment.FIRST_LINE_CENTER;
		m_DescriptionText.lineSpacingScale = 0.8f;
		m_DescriptionText.characterSpacing = -3;
		m_DescriptionText.parent = m_MessageContainer;

		// For these languages the description gets looser line spacing and is moved 22 units
		// higher, from y 92 to 114.
		if(Game.isJapanese || Game.isKorean || Game.isChinese)
		{
			m_DescriptionText.lineSpacingScale = 0.9f;
			
			m_DescriptionText.localPosition = new Vector2(0,114);
		}

		OKbutton = NuiButton.Create("okbutton", renderer, new Vector2(0, -221),
		                                    "GreenButton_Normal.png",
		                                    "GreenButton_Pressed.png",
		                                    "ButtonGray_880x192_Normal.png", UIDEPTH.G);
		OKbutton.parent = m_MessageContainer;
		
		string text = TextHandler.GetString("okMess").ToUpper();
		NuiText label = NuiText.Create("label", m_StencilFontRenderer, new Vector2(0,30), text, 0.55f, Color.white, UIDEPTH.F);
		label.parent = OKbutton;
		label.spacing = -2;
		
		// Moves on from the message view. For permits after the reward disclaimer it closes the
		// popup and shows the ad. Otherwise it requests store products and logs which purchase
		// screen opened.
		OKbutton.onTouchEnded += delegate(NuiButton a, CustomTouch b)
		{
			// Restores the normal titles in case an Open call swapped in the "not enough"
			// versions. Without this the later buy list would keep that title.
			MORE_NUTS = TextHandler.GetString("moreNutsMess");
			MORE_DOLLARS = TextHandler.GetString("moreDollarsMess");
			
			UIAudio.comp.Play(UIAudio.Clip.DefaultSelect);
			
			forcebackButtonHidden(false);
			
			if(m_Content == Content.Permits)
			{
				// goingToFlurry is true only while the disclaimer set by the reward button is on
				// screen. Refresh clears it at the start of every call.
				if (goingToFlurry)
				{
					Close();
					UIAudio.comp.Play (UIAudio.Clip.DefaultBack);
					Flurry.showAdd("reward_2_free_permits", FlurryAdPlacement.Main);
				}
				else
				{
					Refresh(RefreshState.WaitingForProducts);
					RequestProducts();
					
					Game.comp.analytics.OpenPermitsPurchase();
				}
			}
			
			if(m_Content == Content.Nuts)
			{
				Refresh(RefreshState.WaitingForProducts);
				RequestProducts();
				
				Game.comp.analytics.OpenNutsPurchase();
			}
			
			if(m_Content == Content.Dollars)
			{
				Refresh(RefreshState.WaitingForProducts);
				RequestProducts();
				
				Game.comp.analytics.OpenDollarsPurchase();
			}
		};
		
		// Cancel simply closes. The permits screen always hides it, and the nuts and dollars
		// screens hide it unless the "not enough" message is shown.
		Cancelbutton = NuiButton.Create("okbutton", renderer, new Vector2(0, -121),
		                                        "GreenButton_Normal.png",
		                                        "GreenButton_Pressed.png",
		                                        "ButtonGray_880x192_Normal.png", UIDEPTH.G);
		Cancelbutton.parent = m_MessageContainer;
		
		text = TextHandler.GetString("cancelMess").ToUpper();
		label = NuiText.Create("cancellabel", m_StencilFontRenderer, new Vector2(0,30), text, 0.55f, Color.white, UIDEPTH.F);
		label.parent = Cancelbutton;
		label.spacing = -2;
		
		Cancelbutton.onTouchEnded += delegate(NuiButton a, CustomTouch b)
		{
			Close();
			
			UIAudio.comp.Play (UIAudio.Clip.DefaultBack);
		};

		// Visible only in the buy-list view for permits when Flurry.m_showFlurryRewardFlag is set.
		// It then takes the title's place.
		Rewardbutton = NuiButton.Create("okbutton", renderer, new Vector2(0, 105),
		                                        "GreenButton_Normal.png",
		                                        "GreenButton_Pressed.png",
		                                        "ButtonGray_880x192_Normal.png", UIDEPTH.G);
		Rewardbutton.parent = m_ButtonContainer;
		
		text = TextHandler.GetString("freePermitsMess").ToUpper();
		NuiText labelReward = NuiText.Create("cancellabel", m_StencilFontRenderer, new Vector2(-120,20), text, 0.45f, Color.white, UIDEPTH.F);
		labelReward.parent = Rewardbutton;
		labelReward.spacing = -3;
		labelReward.horizontalAnchor = Nui.HorizontalAnchor.RIGHT;

		NuiMultiPicture picReward = NuiMultiPicture.Create("main icon", renderer, new Vector2(-170,0),
		                                               new string[] {
			"Icon_PermitLarge_Normal.png",
			"Icon_GoldNutLarge_Normal.png",
			"Icon_StigDollarLarge_Normal.png"
		}, UIDEPTH.F);
		picReward.parent = Rewardbutton;

		// Does not leave the popup. It switches to the disclaimer view, where OK then shows the
		// ad.
		Rewardbutton.onTouchEnded += delegate(NuiButton a, CustomTouch b) 
		{
			UIAudio.comp.Play (UIAudio.Clip.DefaultBack);

			Refresh(RefreshState.ShowFlurryDisclaimer);
		};

		for(int i = 0; i < NumBuyButtons; ++i)
		{
			BuyButton buyButton = new BuyButton();
			buyButton.icons = new NuiMultiPicture[2];
			buyButton.labels = new NuiText[3];
			m_BuyButtons[i] = buyButton;
			
			NuiButton buttBuy = NuiButton.Create("button " + i, renderer, new Vector2(x, y),
			                                     "GreenButton_Normal.png",
			                                     "GreenButton_Pressed.png",
			                                     "ButtonGray_880x192_Normal.png", UIDEPTH.G);
			buttBuy.parent = m_ButtonContainer;
			
			// Copies i for the closure. The for-loop variable is shared across iterations, so each
			// delegate would otherwise see 3 and index past m_BuyButtons.
			int temp = i;
			buttBuy.onTouchEnded += delegate(NuiButton a, CustomTouch b) 
			{
				UIAudio.comp.Play (UIAudio.Clip.DefaultSelect);

				ButtonPressed(temp);
			};
			
			buyButton.button = buttBuy;

			// Texture order is permit, nut, dollar, which matches the indices returned by
			// MainIconTextureIndexForContent.
			NuiMultiPicture pic = NuiMultiPicture.Create("main icon", m_Renderer, new Vector2(-170,0),
			                                             new string[] {
				"Icon_PermitLarge_Normal.png",
				"Icon_GoldNutLarge_Normal.png",
				"Icon_StigDollarLarge_Normal.png"
			}, UIDEPTH.F);
			pic.parent = buttBuy;
			
			// Slots used by Refresh: icons[0] is the main item icon and icons[1] is the price
			// currency icon; labels[0] is the title, labels[1] the cost caption and labels[2] the
			// price text.
			buyButton.icons[0] = pic;

			NuiText titleLabel = NuiText.Create("main label", m_StencilFontRenderer, new Vector2(-120, 40), "MAIN LABEL HERE", 0.45f, Color.white, UIDEPTH.F);
			titleLabel.horizontalAnchor = Nui.HorizontalAnchor.RIGHT;
			titleLabel.spacing = -3;
			titleLabel.parent = buttBuy;
			buyButton.labels[0] = titleLabel;

			NuiText costLabel = NuiText.Create("cost label", m_GothicFontRenderer, new Vector2(0, -40), COST, 0.45f, Color.white, UIDEPTH.F);
			costLabel.horizontalAnchor = Nui.HorizontalAnchor.RIGHT;
			costLabel.spacing = -4;
			// Each label is nested in the previous one, so the cost and price positions are
			// offsets from the title label.
			costLabel.parent = titleLabel;
			buyButton.labels[1] = costLabel;
			
			NuiText priceLabel = NuiText.Create("price label", m_GothicFontRenderer, new Vector2(145, 0), "x20", 0.45f, Color.white, UIDEPTH.F);
			priceLabel.horizontalAnchor = Nui.HorizontalAnchor.RIGHT;
			priceLabel.spacing = -4;
			priceLabel.parent = costLabel;
			buyButton.labels[2] = priceLabel;

			// Texture 0 is the nut icon and 1 is the dollar icon. Refresh picks the index from the
			// row's currency type.
			NuiMultiPicture priceIcon = NuiMultiPicture.Create("price icon", renderer, new Vector2(125, -20),
			                                        new string[] {"Icon_GoldNutMedium_Normal.png", "Icon_StigDollarMedium_Normal.png"}, UIDEPTH.F);
			priceIcon.parent = costLabel;

			buyButton.icons[1] = priceIcon;

			y += ydiff;
		}
	}

	/// <summary>
	/// Per-row state. Refresh fills the costs, product id and amount, and ButtonPressed reads them
	/// back out.
	/// </summary>
	class BuyButton
	{
		public int costNuts;
		public int costDollars;
		public string productId;
		public int amount;
		public NuiButton button;
		public NuiText[] labels;
		public NuiMultiPicture[] icons;
	}
	BuyButton[] m_BuyButtons;
	static readonly int NumBuyButtons = 3;

	public delegate void OnPermitsButtonPressed(int costNuts, int costDollars, string productId, int amount);
	public delegate void OnNutsButtonPressed(string productId, int amount);
	public delegate void OnDollarsButtonPressed(string productId, int amount);
	
	/// <summary>
	/// Starting each event with an empty delegate means invoking it never meets a null, even with
	/// no subscribers.
	/// </summary>
	public event OnPermitsButtonPressed onPermitsButtonPressed = delegate(int a, int b, string c, int d) { };
	public event OnNutsButtonPressed onNutsButtonPressed       = delegate(string a, int b) { };
	public event OnDollarsButtonPressed onDollarsButtonPressed = delegate(string a, int b) { };

	NuiButton OKbutton;
	NuiButton Cancelbutton;
	NuiButton Rewardbutton;

	/// <summary>
	/// Raises the event that matches m_Content with the row's stored data. Nuts and dollars pass
	/// only the product id and amount. With Content.None nothing fires.
	/// </summary>
	void ButtonPressed (int index)
	{
		BuyButton buyButton = m_BuyButtons[index];
		
		int amount = buyButton.amount;
		
		if(m_Content == Content.Permits)
		{
			onPermitsButtonPressed(buyButton.costNuts, buyButton.costDollars, buyButton.productId, amount);
		}
		else if(m_Content == Content.Nuts)
		{
			onNutsButtonPressed(buyButton.productId, amount);
		}
		else if(m_Content == Content.Dollars)
		{
			onDollarsButtonPressed(buyButton.productId, amount);
		}
	}

	enum CurrencyType
	{
		None,
		Coins,
		Dollars,
		RealMoney
	}

	/// <summary>
	/// Matching is case-insensitive because of ToUpper. Any other text maps to None.
	/// </summary>
	CurrencyType ConvertFromString(string type)
	{
		string rightType = type.ToUpper();
		if(rightType == "COINS")
			return CurrencyType.Coins;
		
		if(rightType == "DOLLARS")
			return CurrencyType.Dollars;
		
		if(rightType == "MONEY")
			return CurrencyType.RealMoney;
		
		return CurrencyType.None;
	}

	struct PurchaseData
	{
		public CurrencyType currencyType;
		public string costToBuy;
		public string amountToReceive;
	}

	/// <summary>
	/// Builds one entry per ExchangeData instance for the key. Column 1 holds the currency, column
	/// 2 the cost and column 3 the amount. Column 0, unless it reads FIELD_NOT_USED (any case),
	/// replaces the cost. For real-money rows the cost is the store product id.
	/// </summary>
	PurchaseData[] GetPurchaseData (string key)
	{
		int count = ExchangeData.NumInstances(key);
		PurchaseData[] result = new PurchaseData[count];
		
		for(int i = 0; i < count; ++i)
		{
			result[i] = new PurchaseData();
			string type = ExchangeData.Field(key, i, 1);
			result[i].currencyType = ConvertFromString(type);
			result[i].costToBuy = ExchangeData.Field(key, i, 2);
			
			type = ExchangeData.Field(key, i, 0);
			
			if(string.Compare(type, "FIELD_NOT_USED", true) != 0)
			{
				result[i].costToBuy = ExchangeData.Field(key, i, 0);
			}
			result[i].amountToReceive = ExchangeData.Field(key, i, 3);
		}
		
		// When a free permit option exists, the first permit row becomes a zero-cost coin offer of
		// the configured amount. The permit lesson status is then set to 5.
		if(PlayerProgress.IsThereAFreeOptionToAcquirePermits() && key == "Buy_Permits")
		{
			result[0].currencyType = CurrencyType.Coins;
			result[0].costToBuy = "0";
			result[0].amountToReceive = "" + ConfigHandler.GetInt("FreePermitsWhenRunOut");
			PlayerProgress.SetPermitLessonStatus(5);
		}
		
		return result;
	}

	/// <summary>
	/// Returns null for Content.None. Refresh then passes that null key to GetPurchaseData.
	/// </summary>
	string KeyForContent (Content content)
	{
		if(content == Content.Permits)
			return "Buy_Permits";
		
		if(content == Content.Nuts)
			return "Buy_Coins";
		
		if(content == Content.Dollars)
			return "Buy_Dollars";
		
		return null;
	}


	string TitleForContent (Content content)
	{
		if(content == Content.Permits)
			return MORE_PERMITS;
		
		if(content == Content.Nuts)
			return MORE_NUTS;
		
		if(content == Content.Dollars)
			return MORE_DOLLARS;
		
		return null;
	}

	string ItemNameForContent (Content content)
	{
		if(content == Content.Permits)
			return PERMITS;
		
		if(content == Content.Nuts)
			return NUTS;
		
		if(content == Content.Dollars)
			return DOLLARS;
		
		return null;
	}

	int MainIconTextureIndexForContent (Content content)
	{
		if(content == Content.Permits)
			return 0;
		
		if(content == Content.Nuts)
			return 1;
		
		if(content == Content.Dollars)
			return 2;
		
		return 0;
	}


	/// <summary>
	/// ProductsReceived and ProductsNotReceived both go to Refresh's last branch. They differ only
	/// in hiding real-money rows.
	/// </summary>
	enum RefreshState
	{
		ShowingMessage,
		WaitingForProducts,
		ProductsReceived,
		ProductsNotReceived,
		ShowFlurryDisclaimer
	}

	/// <summary>
	/// Static, so it is shared by every instance of this popup.
	/// </summary>
	static bool goingToFlurry = false;

	void Refresh (RefreshState refreshState)
	{
		goingToFlurry = false;

		// Shows the description with OK and hides the buy list. It also clears the reward flag and
		// asks Flurry for an ad for the reward slot.
		if(refreshState == RefreshState.ShowingMessage)
		{
			m_Root.disabledRecursive = false;
			
			m_MessageContainer.hiddenRecursive = false;
			m_ButtonContainer.hiddenRecursive = true;

			m_Title.text = TitleForContent(m_Content);

			Flurry.m_FlurryRewardFlag = false;
			Flurry.getAdForSpace("reward_2_free_permits");
		}
		else if(refreshState == RefreshState.ShowFlurryDisclaimer)
		{
			m_Root.disabledRecursive = false;

			m_Container.hiddenRecursive = false;
			m_ButtonContainer.hiddenRecursive = true;
			m_MessageContainer.hiddenRecursive = false;

			Cancelbutton.hiddenRecursive = true;
			m_Title.hiddenRecursive = true;

			m_DescriptionText.text = TextHandler.GetString("flurryDisclaimerMess");

			goingToFlurry = true;
		}
		else if(refreshState == RefreshState.WaitingForProducts)
		{
			m_Root.disabledRecursive = true;
			
			m_ButtonContainer.hiddenRecursive = true;
			m_MessageContainer.hiddenRecursive = true;
			
			m_Title.text = PLEASE_WAIT;
		}
		else
		{
			m_Root.disabledRecursive = false;

			m_MessageContainer.hiddenRecursive = true;
			m_ButtonContainer.hiddenRecursive = false;
			m_Title.hiddenRecursive = false;
			Rewardbutton.hiddenRecursive = true;

			// The reward button replaces the title only for permits. The next check forces the
			// title back for any other content.
			if (Flurry.m_showFlurryRewardFlag && m_Content == Content.Permits)
			{
				m_Title.hiddenRecursive = true;
				Rewardbutton.hiddenRecursive = false;
			}

			if(m_Content != Content.Permits)
			{
				Rewardbutton.hiddenRecursive = true;
				m_Title.hiddenRecursive = false;
			}
			
			Content content = m_Content;
			string key = KeyForContent(content);
			
			PurchaseData[] pd = GetPurchaseData(key);
			int count = pd.Length;
			
			m_Title.text = UNAVAILABLE;
			string itemName = ItemNameForContent(content);
			int index = MainIconTextureIndexForContent(content);

			// Each row is reset first so values from an earlier content do not carry over. Rows
			// with no matching data are hidden: with two data rows, the third button is hidden.
			for(int i = 0; i < NumBuyButtons; ++i)
			{
				BuyButton buyButton = m_BuyButtons[i];
				
				buyButton.costNuts = 0;
				buyButton.costDollars = 0;
				buyButton.productId = string.Empty;

				// When the product request failed, real-money rows are hidden. Coin and dollar
				// rows still show.
				if(refreshState == RefreshState.ProductsNotReceived && i < count && pd[i].currencyType == CurrencyType.RealMoney)
				{
					buyButton.button.hiddenRecursive = true;
				}
				else if(i < count)
				{
					string amount = pd[i].amountToReceive;
					int amountValue = 0;
					
					// A non-numeric amount hides the row.
					if(int.TryParse(amount, out amountValue))
					{
						m_Title.text = TitleForContent(content);
						
						buyButton.amount = amountValue;
						buyButton.button.hiddenRecursive = false;
						
						buyButton.labels[0].text = BUY + ' ' + amount + ' ' + itemName;
						
						// An amount of 10,000,000 or more is labelled as unlimited instead of
						// showing the number.
						if(amountValue >= 10000000)
						{
							buyButton.labels[0].text = UNLIMITED + ' ' + itemName;
						}
						
						buyButton.button.locked = false;
						buyButton.labels[2].colour = Color.white;

						if(pd[i].currencyType == CurrencyType.Coins)
						{
							string price = pd[i].costToBuy;
							buyButton.icons[1].hidden = false;
							buyButton.icons[1].textureIndex = 0;
							buyButton.labels[2].text = "x" + price;
							
							int value = 0;
							int.TryParse(price, out value);


							buyButton.costNuts = value;

							// A zero coin price hides the coin icon and shows the free text
							// instead of "x0".
							if(value == 0)
							{
								buyButton.icons[1].hidden = true;
								buyButton.labels[2].text = TextHandler.GetString("freeMess");
							}

							// A price above the player's balance locks the row and turns the price
							// red. It is unlocked at the top of each pass.
							if(value > PlayerProgress.GetStigCoins())
							{
								buyButton.button.locked = true;
								buyButton.labels[2].colour = UIColours.RED;
							}
						}
						else if(pd[i].currencyType == CurrencyType.Dollars)
						{
							string price = pd[i].costToBuy;
							buyButton.icons[1].hidden = false;
							buyButton.icons[1].textureIndex = 1;
							buyButton.labels[2].text = "x" + price;
							
							int value = 0;
							int.TryParse(price, out value);
							buyButton.costDollars = value;
							
							if(value > PlayerProgress.GetStigDollars())
							{
								buyButton.button.locked = true;
								buyButton.labels[2].colour = UIColours.RED;
							}
						}
						else if(pd[i].currencyType == CurrencyType.RealMoney)
						{
							// The price column holds the store product id here. The label shows
							// the store's formatted price on an Amazon build and otherwise a
							// go-to-store text.
							buyButton.icons[1].hidden = true;
							
							string productId = pd[i].costToBuy;
							
							StoreKitProduct product = StoreKitProducts.instance.Find(productId);
							if(AndroidUtils.isAmazonBuild)
							{
								buyButton.labels[2].text = product == null ? "fixme" : product.formattedPrice;
							}
							else
							{
								buyButton.labels[2].text = product == null ? "fixme" : TextHandler.GetString("gotostoreMess");
							}
							buyButton.productId = productId;
						}

						buyButton.icons[0].textureIndex = index;
					}
					else
					{
						buyButton.button.hiddenRecursive = true;
					}
				}
				else
				{
					buyButton.button.hiddenRecursive = true;
				}
			}
		}
	}
	
	/// <summary>
	/// Strings come first because Create reads COST. The store callbacks hide the spinner and
	/// rebuild the buy list, marking real-money rows unavailable on failure.
	/// </summary>
	protected override void Start ()
	{
		MORE_PERMITS = TextHandler.GetString("morePermitsMess");
		MORE_NUTS = TextHandler.GetString("moreNutsMess");
		MORE_DOLLARS = TextHandler.GetString("moreDollarsMess");
		COST = TextHandler.GetString("costMess");
		BUY = "";
		NUTS = TextHandler.GetString("nutsMess");
		DOLLARS = TextHandler.GetString("dollarsMess");
		PERMITS = TextHandler.GetString("permitsMess");
		UNLIMITED = TextHandler.GetString("unlimitedMess");
		UNAVAILABLE = TextHandler.GetString("unavailableMess");
		PLEASE_WAIT = TextHandler.GetString("pleasewaitMess");

		Create();
		
		base.Start();
		
		StoreKitProducts.onRequestSucceeded += delegate(string[] ids)
		{
			Spinner.Hide();
			
			Refresh(RefreshState.ProductsReceived);
		};
		
		StoreKitProducts.onRequestFailed += delegate()
		{
			Spinner.Hide();
			
			Refresh(RefreshState.ProductsNotReceived);
		};
	}
	
	/// <summary>
	/// Shows the spinner, starts the store request and locks the popup. The onRequestSucceeded or
	/// onRequestFailed handler from Start ends this state.
	/// </summary>
	private void RequestProducts()
	{
		string message = TextHandler.GetString("pleasewaitMess");
		Spinner.ShowBezeled(message);
		
		StoreKitProducts.instance.Request();
		
		Refresh(RefreshState.WaitingForProducts);
	}

	/// <summary>
	/// Builds the permit explanation and opens on it. With instructions the player reads it and
	/// taps OK; without them it goes straight to the product request.
	/// </summary>
	public virtual void OpenForPermits (bool withinstructions)
	{
		string message = TextHandler.GetString ("getmorepermitslesson1Mess");
		// The time gap is in milliseconds. Example: 120000 becomes 120 seconds and reads "2" plus
		// the minutes text; 90000 reads "90" plus the seconds text; 60000 reads "1" plus the
		// minute text.
		int seconds = PlayerProgress.GetTimeGapForPermits() / 1000;
		
		goingToFlurry = false;

		message += ' ';
		
		if(seconds == 60)
		{
			message += "1" + ' ' + TextHandler.GetString("miscminuteMess");
		}
		else if(seconds == 120 || seconds == 180 || seconds == 240 || seconds == 300)
		{
			message += "" + seconds / 60 + ' ' + TextHandler.GetString("miscminutesMess");
		}
		else
		{
			message += "" + seconds + ' ' + TextHandler.GetString("miscsecondsMess");
		}

		// These languages skip the second lesson sentence and the max-permit count, which is
		// followed by ").".
		if(!Game.isJapanese && !Game.isChinese)
		{
			message += ' ' + TextHandler.GetString("getmorepermitslesson1bMess");
			
			message += "" + PlayerProgress.GetMaxRacePermits() + ").  ";
		}
		
		message += TextHandler.GetString("getmorepermitslesson2Mess");
		
		m_DescriptionText.text = message;
		
		// The text is rewrapped at the control's width for Japanese and Chinese.
		if(Game.isJapanese || Game.isChinese)
		{
			float width  = m_DescriptionText.width;
			
			m_DescriptionText.text = Game.FixEasternWrappingText(m_DescriptionText.text, width);
		}
		
		base.Open();
		
		// m_Content is set before Refresh, which reads it for the title.
		m_Content = Content.Permits;
		Refresh(RefreshState.ShowingMessage);
		
		if(!withinstructions)
		{
			Refresh(RefreshState.WaitingForProducts);
			RequestProducts();
			
			Game.comp.analytics.OpenPermitsPurchase();
			
			forcebackButtonHidden(false);
		}
		else
		{
			Refresh(RefreshState.ShowingMessage);

			forcebackButtonHidden(true);
		}
		
		// The permit screen never shows Cancel.
		Cancelbutton.hiddenRecursive = true;
	}
			
	/// <summary>
	/// Opens the nuts message. When the call-to-action build flag is off, the "not enough" variant
	/// is never used. That variant swaps the title and keeps Cancel visible; otherwise Cancel is
	/// hidden.
	/// </summary>
	public virtual void OpenForNuts (bool shownotenough)
	{
		bool show = shownotenough;
		
		if(!AndroidUtils.includecalltoactioncode)
		{
			show = false;
		}
		
		if(show)
		{
			MORE_NUTS = TextHandler.GetString("notenoughnutsMess").ToUpper();
			m_DescriptionText.text = TextHandler.GetString("buysomemoreMess");
		}
		else
		{
			m_DescriptionText.text = TextHandler.GetString("getmorenutslesson1Mess");
		}
		
		if(Game.isJapanese || Game.isChinese)
		{
			float width  = m_DescriptionText.width;
			
			m_DescriptionText.text = Game.FixEasternWrappingText(m_DescriptionText.text, width);
		}
		
		base.Open();
		
		m_Content = Content.Nuts;
		Refresh(RefreshState.ShowingMessage);
		
		forcebackButtonHidden(true);

		if(!show)
		{
			Cancelbutton.hiddenRecursive = true;
		}
	}

	public virtual void OpenForDollars (bool shownotenough)
	{
		bool show = shownotenough;
		
		if(!AndroidUtils.includecalltoactioncode)
		{
			show = false;
		}
		
		if(show)
		{
			MORE_DOLLARS = TextHandler.GetString("notenoughdollarsMess").ToUpper();
			m_DescriptionText.text = TextHandler.GetString("buysomemoreMess");
		}
		else
		{
			m_DescriptionText.text = TextHandler.GetString("getmoredollarslesson1Mess");
		}
		
		if(Game.isJapanese || Game.isChinese)
		{
			float width  = m_DescriptionText.width;
			
			m_DescriptionText.text = Game.FixEasternWrappingText(m_DescriptionText.text, width);
		}
		
		base.Open();
		
		m_Content = Content.Dollars;
		Refresh(RefreshState.ShowingMessage);
	
		forcebackButtonHidden(true);
		
		if(!show)
		{
			Cancelbutton.hiddenRecursive = true;
		}
	}

	/// <summary>
	/// Clearing m_Content makes the OK and buy handlers do nothing until the next Open call.
	/// </summary>
	public override void Close()
	{
		m_Content = Content.None;
		
		base.Close();
	}
}
