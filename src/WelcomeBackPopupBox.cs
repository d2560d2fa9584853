/*
 * Shows a daily welcome-back popup that both credits and displays the rewards for the player's
 * current day. Start reads the localised headings, and Create builds the control tree once. Each
 * successful Open calls Refresh, which grants that day's permits, coins and dollars and lays out
 * one box for each positive reward. Boxes, icons and amount labels are kept in row-by-column
 * arrays, so Refresh reuses the controls Create built.
 */
using UnityEngine;
using Dravevia;
using Nui;

public class WelcomeBackPopupBox : PopupBox
{
	public NuiControlRenderer m_GothicFontRenderer;
	public NuiControlRenderer m_StencilFontRenderer;
	public NuiControlRenderer m_Renderer;
	string TITLE;
	string TODAYS_REWARDS;
	string COME_BACK;
	NuiContainer[] m_RowContainers;
    NuiPicture[,] m_Boxes;
	NuiMultiPicture[,] m_Icons;
	NuiText[,] m_Amounts;
	NuiText savetoday;
	static readonly int NUM_ROWS = 1;
	/// <summary>
	/// Column order is fixed as 0 permits, 1 coins, 2 dollars; the icon list in Create and the
	/// rewards array in Refresh both follow it.
	/// </summary>
	static readonly int NUM_COLUMNS = 3;//permits, coins, dollar

	void Create()
	{
		NuiContainer container = NuiContainer.Create("container", new Vector2(0, 0));
		container.parent = m_Root;
		
		NuiFlowingText title = NuiFlowingText.Create("title", m_StencilFontRenderer, new Vector2(0, 210), 400, TITLE, 0.55f, Color.white, UIDEPTH.F);
		title.horizontalAnchor = Nui.HorizontalAnchor.CENTER;
		title.characterSpacing = -3;
		title.lineSpacingScale = 0.8f;
		title.parent = container;
	
		NuiText todays = NuiText.Create("today", m_GothicFontRenderer, new Vector2(0, 120), TODAYS_REWARDS, 0.45f, Color.white, UIDEPTH.F);
		todays.horizontalAnchor = Nui.HorizontalAnchor.CENTER;
		todays.spacing = -3;
		todays.parent = container;
		// Kept so Refresh can replace the generic heading with a day-specific one.
		savetoday = todays;
		
		NuiFlowingText tomorrow = NuiFlowingText.Create("tomorrow", m_GothicFontRenderer, new Vector2(0, -60), 450, COME_BACK, 0.5f, Color.white, UIDEPTH.F);
		tomorrow.horizontalAnchor = Nui.HorizontalAnchor.CENTER;
		tomorrow.characterSpacing = -3;
		tomorrow.lineSpacingScale = 0.8f;
		tomorrow.parent = container;
		
		// For Japanese and Chinese the text is rewrapped against the control's own width, and line
		// spacing is widened for those languages and Korean.
		if(Game.isJapanese || Game.isChinese)
		{ 
			var lengthNeeded = tomorrow.width ;
			tomorrow.text = Game.FixEasternWrappingText(tomorrow.text,lengthNeeded);
		}
		if((Game.isJapanese || Game.isKorean || Game.isChinese))
		{
			tomorrow.lineSpacingScale = 1.0f;
		}
		
		m_RowContainers = new NuiContainer[NUM_ROWS];
		m_Boxes = new NuiPicture[NUM_ROWS,NUM_COLUMNS];
		m_Icons = new NuiMultiPicture[NUM_ROWS, NUM_COLUMNS];
		m_Amounts = new NuiText[NUM_ROWS, NUM_COLUMNS];
		
		var vertOffset = 10f;
		var vertDiff = -180f;
		var icons = new[] { "Icon_PermitLarge_Normal.png", "Icon_GoldNutLarge_Normal.png", "Icon_StigDollarLarge_Normal.png" };
		// Every box gets this 35% alpha tint; Refresh shows or hides boxes but never changes the
		// tint.
		var hideColor = new Color(1f, 1f, 1f, 0.35f);

		for (int rowIndex = 0; rowIndex < NUM_ROWS; rowIndex++)
		{
			m_RowContainers[rowIndex] = NuiContainer.Create("row "+rowIndex, new Vector2(0, vertOffset));
			m_RowContainers[rowIndex].parent = container;

			for (int columnIndex = 0; columnIndex < NUM_COLUMNS; columnIndex++)
			{
				var box = NuiPicture.Create("box " + rowIndex+ "," + columnIndex, m_Renderer, Vector2.zero, "RewardBoxWelcomeBack_Normal.png", UIDEPTH.G);
				box.parent = m_RowContainers[rowIndex];
				box.colour = hideColor;
				m_Boxes[rowIndex, columnIndex] = box;
				
				var icon = NuiMultiPicture.Create("icon", m_Renderer, new Vector2(0, 15), icons, UIDEPTH.F);
				icon.parent = box;
				m_Icons[rowIndex, columnIndex] = icon;
				
				var text = NuiText.Create("amount", m_GothicFontRenderer, new Vector2(0, -35), "????", 0.4f, Color.white, UIDEPTH.E);
				text.spacing = -4;
				text.parent = icon;
				m_Amounts[rowIndex, columnIndex] = text;
			}
			
			// Each further row would sit 180 units lower, e.g. row 0 at y 10 and row 1 at y -170.
			vertOffset += vertDiff;
		};
	}
	void Refresh()
	{
		// Day indexes 0 to 6 map to the keys day1rewardsMess through day7rewardsMess; any other
		// value falls back to the generic key.
		var onDay = PlayerProgress.GetTodaysDayNum();
		var TODAY = "day"+(onDay+1)+"rewardsMess";
		if( onDay < 0 || onDay > 6) TODAY =  "todaysrewardsMess";
		
		savetoday.text = Dravevia.TextHandler.GetString(TODAY);
		var todayPermits = RewardHandler.GetTodaysPermitsReward(onDay);
		var todayCoins = RewardHandler.GetTodaysCoinsReward(onDay);
		var todayDollars = RewardHandler.GetTodaysDollarsReward(onDay);
		
		// Rewards are credited here, so every successful Open grants them again.
		if(todayCoins != 0) RewardHandler.RewardAddtoCoins(todayCoins);
		if(todayDollars != 0) RewardHandler.RewardAddtoDollars(todayDollars);
		if(todayPermits != 0) RewardHandler.AddtoPermits(todayPermits);
		
		for (int rowIndex = 0; rowIndex < NUM_ROWS; rowIndex++)
		{
			// With NUM_ROWS at 1 only this branch runs; the tomorrow branch is reached only if
			// more rows are added.
			if(rowIndex == 0)
			{	
				todayPermits = RewardHandler.GetTodaysPermitsReward(onDay);
				todayCoins = RewardHandler.GetTodaysCoinsReward(onDay);
				todayDollars = RewardHandler.GetTodaysDollarsReward(onDay);		
				
			}
			else
			{
				todayPermits = RewardHandler.GetTomorrowsPermitsReward(onDay);
				todayCoins = RewardHandler.GetTomorrowsCoinsReward(onDay);
				todayDollars = RewardHandler.GetTomorrowsDollarsReward(onDay);	
			}
			
			var rewards= new[]{ todayPermits, todayCoins, todayDollars };

			var itemCount = (todayPermits > 0 ? 1 : 0) + (todayCoins > 0 ? 1 : 0) + (todayDollars > 0 ? 1 : 0);
			var xRange = 75f;
			// Visible boxes are centred as a group, 150 units apart: three rewards sit at -150, 0
			// and 150, two at -75 and 75, and one at 0.
			var xOffset = -xRange * (itemCount - 1);
			var xDiff = xRange * 2f; 
			
			for (int columnIndex = 0; columnIndex < NUM_COLUMNS; columnIndex++)
			{
				var box = m_Boxes[rowIndex, columnIndex];
				var amt = rewards[columnIndex];
				
				if (amt > 0)
				{
					box.hiddenRecursive = false;
					box.localPosition = new Vector2(xOffset, 0);
					
					var icon = m_Icons[rowIndex, columnIndex];
					icon.textureIndex = columnIndex;
					
					var text = m_Amounts[rowIndex, columnIndex];

					//check for 2x stig, then just display 2x instead 
					if(PlayerProgress.GetStigDoubleOwned())
					{
						if(columnIndex == 1 || columnIndex == 2)
						{
							// When the double is owned, coins and dollars show e.g. 50x2, while
							// permits keep the x50 form.
							text.text = string.Empty+amt+"x2";
						}
						else
							text.text = "x" + amt;
					}
					else
						text.text = "x" + amt;
					
					xOffset += xDiff;
					box.hidden = false;
				}
				else
				{
					// A zero or negative amount hides the box along with its icon and label and
					// does not advance xOffset.
					box.hiddenRecursive = true;
				}
			}
		}




	}
	
	protected override void Start()
	{
		TITLE = Dravevia.TextHandler.GetString("dailyrewardMess");
		TODAYS_REWARDS = Dravevia.TextHandler.GetString("todaysrewardsMess");
		COME_BACK = Dravevia.TextHandler.GetString("comebackMess");
		
		// The strings must be read before Create, which puts TITLE and COME_BACK into the
		// controls; Refresh later overwrites only the day heading.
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

	public override void Close()
	{
		base.Close();
	}
}
