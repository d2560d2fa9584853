/*
 * Shows thirteen player statistics as rows of name and value text inside a hidden NuiRoot. Create
 * builds the names once from localized keys. Open shows the page and flags a refresh, and the next
 * Update rewrites every value from PlayerProgress, Goals and StuntDataManager, so the values are
 * current as of the last Open. Time in game and distance are reduced to readable units before
 * display.
 */
using UnityEngine;

public class SettingsSubMenuStats : MonoBehaviour, ISettingsSubMenu
{
	//Called as this class is attached to the view prefab
	private void Start()
	{		
		m_Root = NuiRoot.Create("stats sub menu", base.transform);
		m_Container = NuiContainer.Create("container", new Vector2(-180, 140));
		m_Container.parent = m_Root;
		Create();
		
		m_Root.hiddenRecursive = true;
	}
	
	//called every frame as we are not derived off of nui control
	private void Update()
	{
		if (m_RefreshRequired == true)
		{
			Refresh();
			m_RefreshRequired = false;
			
			// The level is shown one above the value PlayerProgress returns, so 0 displays as 1.
			m_statsvalue[0].text = string.Empty + (PlayerProgress.GetXPLevel()+1);
			m_statsvalue[1].text = string.Empty + PlayerProgress.GetTotalViewerFigures();
			m_statsvalue[2].text = string.Empty + PlayerProgress.GetTotalRacePermitsUsed();
			
			// After dividing by 1000, the value is split into days, hours, minutes and leftover
			// seconds; for example 3,723,000 becomes 3723, giving 1 hour, 2 minutes and 3 seconds
			// left in hours.
			int hours = PlayerProgress.GetTimeInGame();
			hours/=1000;
			int mins = hours/60;
			int hrs = mins/60;
			mins -= hrs*60;
			int days = hrs/24;
			hrs -= days*24;
			hours -= (days*24*60*60);
			hours -= (hrs*60*60);
			hours -= (mins*60);
			
			// Only the two largest non-zero units are shown, so the 1 hour 2 minute example
			// displays hours and minutes and drops the 3 seconds.
			if(days > 0)
			{
				m_statsvalue[3].text = string.Empty + days + " " + Dravevia.TextHandler.GetString("daysmess") + ", " + hrs + " " + Dravevia.TextHandler.GetString("hoursmess") + ", " + mins + " " + Dravevia.TextHandler.GetString("minsmess");
			}
			else if(hrs > 0)
			{
				m_statsvalue[3].text = string.Empty + hrs + " " + Dravevia.TextHandler.GetString("hoursmess") + ", " + mins + " " + Dravevia.TextHandler.GetString("minsmess");
			}
			else if(mins > 0)
			{
				m_statsvalue[3].text = string.Empty + mins + " " + Dravevia.TextHandler.GetString("minsmess") + ", " + hours + " " + Dravevia.TextHandler.GetString("secondsmess");
			}
			else
			{
				m_statsvalue[3].text = string.Empty + hours + " " + Dravevia.TextHandler.GetString("secondsmess");
			}
	
			m_statsvalue[4].text = string.Empty + PlayerProgress.GetNumberOfGoalsBeaten() + " / " + Goals.GetNumberofGoals();
			
			// Each total is out of four times the stunt count, so 10 available stunts gives "/
			// 40".
			m_statsvalue[5].text = string.Empty + PlayerProgress.GetTotalBronzeWon() + " / " + StuntDataManager.GetTotalNumberOfAvailableStunts()*4;
			m_statsvalue[6].text = string.Empty + PlayerProgress.GetTotalSilverWon() + " / " + StuntDataManager.GetTotalNumberOfAvailableStunts()*4;
			m_statsvalue[7].text = string.Empty + PlayerProgress.GetTotalGoldWon() + " / " + StuntDataManager.GetTotalNumberOfAvailableStunts()*4;
			
			int dist = PlayerProgress.GetDistanceTravelled();
			// After dividing by 100, values below 1000 show as metres; larger ones split into
			// whole km and a zero-padded three-digit remainder, so 123456 becomes 1234 and shows
			// "1.234km", and 100500 becomes 1005 and shows "1.005km".
			dist/=100;
			if(dist < 1000)
			{
				m_statsvalue[8].text = string.Empty + dist + "m";
			}
			else
			{
				int km = dist/1000;
				dist -= km*1000;
				m_statsvalue[8].text = string.Empty + km + "." + dist.ToString("000") + "km";	
			}
				
			m_statsvalue[9].text = string.Empty + PlayerProgress.GetTopSpeed() + Dravevia.TextHandler.GetString("kphmess");
			m_statsvalue[10].text = StuntDataManager.GetLongestJumpString();
			m_statsvalue[11].text = StuntDataManager.GetHighestJumpString();
			m_statsvalue[12].text = StuntDataManager.GetViewerAppealRecord();
		}
	}
	
	//from ISettingsSubMenu
	public void Open()
	{
		m_Root.hiddenRecursive = false;
		m_RefreshRequired = true;
	}
	
	//from ISettingsSubMenu
	public void Close()
	{
		m_Root.hiddenRecursive = true;
	}
	
	private void Create()
	{
		int i = 0;
		// text and yposat are parallel to the two control arrays: index i gives the label key and
		// the row's y for both name and value, so all of them must have max_stats entries.
		string[] text = {"xplevelMess", "viewersMess", "gamesplayedMess", 
			"timespentMess", "challengescompletedMess", "bronzewonMess",
			"silverwonMess", "goldwonMess", "distancedrivenMess", "highestspeedMess",
			"longestjumpMess", "highestjumpMess", "viewerappealrecordMess"};
		float[] yposat = {120.0f, 80.0f, 20.0f, -20.0f, -60.0f,
			-100.0f, -140.0f, -180.0f, -240.0f, -280.0f, -320.0f,
			-360.0f, -400.0f};
		
		int max_stats = 13;
		m_statsname = new NuiFlowingText[max_stats];
		m_statsvalue = new NuiFlowingText[max_stats];
		
		float stencilwidths = 675.0f;
		for(i=0; i<max_stats; i++)
		{
			string mess = Dravevia.TextHandler.GetString(text[i]);
			
			m_statsname[i] = NuiFlowingText.Create("statsline" + i, m_GothicTextRenderer, new Vector2(0.0f, yposat[i]), stencilwidths, mess, 0.5f, Color.white, Dravevia.UIDEPTH.G);
			m_statsname[i].parent = m_Container;
			m_statsname[i].characterSpacing = -3.0f;
			m_statsname[i].horizontalAnchor = Nui.HorizontalAnchor.Middle;
			m_statsname[i].lineSpacingScale = 0.8f;
			m_statsname[i].alignment = Nui.Alignment.Left;
			
			// Values sit at x 670 with a right anchor while names sit at x 0 anchored middle,
			// which places each label on the left of its row and its value on the right.
			m_statsvalue[i] = NuiFlowingText.Create("statsvalue" + i, m_GothicTextRenderer, new Vector2(670.0f, yposat[i]), stencilwidths, string.Empty, 0.5f, Color.white, Dravevia.UIDEPTH.G);
			m_statsvalue[i].parent = m_Container;
			m_statsvalue[i].characterSpacing = -3.0f;
			m_statsvalue[i].horizontalAnchor = Nui.HorizontalAnchor.Right;
			m_statsvalue[i].lineSpacingScale = 0.8f;
			m_statsvalue[i].alignment = Nui.Alignment.Left;
		}			
	}	
	
	private void Refresh()
	{
	}

	private NuiRoot m_Root;
	private NuiContainer m_Container;
	public NuiControlRenderer m_StencilTextRenderer;
	public NuiControlRenderer m_GothicTextRenderer;
	private NuiFlowingText[] m_statsname;
	private NuiFlowingText[] m_statsvalue;
	private bool m_RefreshRequired = true;
}
