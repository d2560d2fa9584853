/*
 * Loads up to 20 advertisement definitions from a tab-separated text asset and picks which one to
 * show next in rotation. A slot starts as NOAD and becomes usable only when its Languages record
 * lists Game.systemLanguage. Every other record for a slot is ignored while the slot is still
 * NOAD, so the Languages line must come before that slot's other lines. GetANewAdToShow reads and
 * advances a position kept by PlayerProgress, skipping slots that are disabled or whose purchase
 * condition no longer holds.
 */
using UnityEngine;
using System.Collections.Generic;

public static class HardAds
{
	static Dictionary<string, int> mt;
	
	public enum AdConds
	{
		NOCOND,
		STIGDOUBLERNOTOWNED,
		INFINITEPREMITSNOTOWNED,
		NOAD
	}
	
	/// <summary>
	/// One ad slot; title and text each carry a text name, font size, x/y position and colour, and
	/// the text also has a width.
	/// </summary>
	public struct hardaddata
	{
		public AdConds condition;
		public int texturenum;
		public string titlename;
		public int titlefsize;
		public int titlexco;
		public int titleyco;
		public Color titlecolour;
		public string textname;
		public int textfsize;
		public int textxco;
		public int textyco;
		public Color textcolour;
		public int textwidth;
	}
	
	/// <summary>
	/// Fixed 20 slots, indexed by the number in field 1 of each record; indexes outside 0..19
	/// throw.
	/// </summary>
	static hardaddata[] parsedHardAdData = new hardaddata[20];
	
	
	public static void PreParseTGHardAds(TextAsset file)
	{
		if(file == null)
		{
			string path = "TG_hardAds";
			file = Resources.Load(path, typeof(TextAsset)) as TextAsset;		
		}
		for(int i=0; i<20; i++)
		{
			// Every slot is reset to NOAD, so only this parse's Languages records can enable a
			// slot.
			parsedHardAdData[i].condition = AdConds.NOAD;
		}
		string language = Game.systemLanguage;
		Dravevia.TextUtils.LineFilter detailFilter = new Dravevia.TextUtils.LineFilter();
		detailFilter.m_StartsWith.m_Require = new string[]{"#"};
		string[] lines = Dravevia.TextUtils.Lines(file.text, detailFilter);
		foreach(string line in lines)
		{
			string[] tokens = line.Split(new char[]{'\t'}, System.StringSplitOptions.RemoveEmptyEntries);

			int t = 1;
			
			bool readok = false;
			int index;
			string ss = tokens[t++];
			readok = int.TryParse(ss, out index);	
			
			ss = tokens[t++];
			
			switch(ss)
			{
			case "Languages":
				bool gotit = false;
				bool more = true;
				// Reads language names until a match or the word "end"; when the language is
				// absent the list must end with "end", or t runs past the tokens and throws.
				while(more)
				{
					ss = tokens[t++];
					if (ss == language) 
					{
						gotit = true;
						more = false;
					}
					if (ss == "end") more = false;
				}
				if (gotit)
				{		
					// Enables the slot with no purchase condition; a later Condition line may
					// narrow it.
					parsedHardAdData[index].condition = AdConds.NOCOND;
				}
				break;
				
			case "Condition":
				ss = tokens[t++];
				// The value token is read before this check, so even a skipped record needs it.
				if (parsedHardAdData[index].condition != AdConds.NOAD)
				{
					// Only these two names are recognized; other text leaves the slot at NOCOND.
					if (ss == "STIGDOUBLERNOTOWNED") parsedHardAdData[index].condition = AdConds.STIGDOUBLERNOTOWNED;
					if (ss == "INFINITEPREMITSNOTOWNED") parsedHardAdData[index].condition = AdConds.INFINITEPREMITSNOTOWNED;
				}
				break;
				
			case "Texture":
				ss = tokens[t++];
				if (parsedHardAdData[index].condition != AdConds.NOAD)
				{
					readok = int.TryParse(ss, out parsedHardAdData[index].texturenum);
					Dev.Assert(readok);
				}
				break;
				
			case "Title":
				ss = tokens[t++];
				if (parsedHardAdData[index].condition != AdConds.NOAD)
				{
					parsedHardAdData[index].titlename = ss;
					ss = tokens[t++];
					readok = int.TryParse(ss, out parsedHardAdData[index].titlefsize);
					Dev.Assert(readok);
					ss = tokens[t++];
					readok = int.TryParse(ss, out parsedHardAdData[index].titlexco);
					Dev.Assert(readok);
					ss = tokens[t++];
					readok = int.TryParse(ss, out parsedHardAdData[index].titleyco);
					Dev.Assert(readok);
	
					ss = tokens[t++];
					// Unlisted colour names give black; the text colour below knows only white.
					Color c = Color.black;
					if (ss == "white") c = Color.white;
					if (ss == "red") c = Color.red;
					if (ss == "yellow") c = Color.yellow;
					parsedHardAdData[index].titlecolour = c;
				}
				break;
				
			case "Text":
				ss = tokens[t++];
				if (parsedHardAdData[index].condition != AdConds.NOAD)
				{
					parsedHardAdData[index].textname = ss;
					ss = tokens[t++];
					readok = int.TryParse(ss, out parsedHardAdData[index].textfsize);
					Dev.Assert(readok);
					ss = tokens[t++];
					readok = int.TryParse(ss, out parsedHardAdData[index].textxco);
					Dev.Assert(readok);
					ss = tokens[t++];
					readok = int.TryParse(ss, out parsedHardAdData[index].textyco);
					Dev.Assert(readok);
	
					ss = tokens[t++];
					Color c = Color.black;
					if (ss == "white") c = Color.white;
					parsedHardAdData[index].textcolour = c;
					ss = tokens[t++];
					readok = int.TryParse(ss, out parsedHardAdData[index].textwidth);
					Dev.Assert(readok);
				}
				break;
			}
		}
	}
	
	
	
	
	public static int GetHardAdTextureNumber(int ad)
	{
		return parsedHardAdData[ad].texturenum;
	}
	
	public static string GetHardAdTitletext(int ad)
	{
		return parsedHardAdData[ad].titlename;
	}
	public static int GetHardAdTitlexco(int ad)
	{
		return parsedHardAdData[ad].titlexco;
	}
	public static int GetHardAdTitleyco(int ad)
	{
		return parsedHardAdData[ad].titleyco;
	}
	
	public static int GetHardAdTitlefsize(int ad)
	{
		return parsedHardAdData[ad].titlefsize;
	}
	public static Color GetHardAdTitlecolour(int ad)
	{
		return parsedHardAdData[ad].titlecolour;
	}
	
	public static string GetHardAdTexttext(int ad)
	{
		return parsedHardAdData[ad].textname;
	}
	public static int GetHardAdTextxco(int ad)
	{
		return parsedHardAdData[ad].textxco;
	}
	public static int GetHardAdTextyco(int ad)
	{
		return parsedHardAdData[ad].textyco;
	}
	
	public static int GetHardAdTextfsize(int ad)
	{
		return parsedHardAdData[ad].textfsize;
	}
	public static int GetHardAdTextwidth(int ad)
	{
		return parsedHardAdData[ad].textwidth;
	}
	public static Color GetHardAdTextcolour(int ad)
	{
		return parsedHardAdData[ad].textcolour;
	}
	
	
	/// <summary>
	/// Starts at the saved position and walks forward, wrapping from 19 to 0, until it finds a slot
	/// whose condition holds. timeslookedthrough counts only skipped slots, so after 20 skips the
	/// loop ends and -1 is returned. The saved position must lie in 0..19.
	/// </summary>
	public static int GetANewAdToShow()
	{
		int whichone = -1;
		int timeslookedthrough = 0;
		int testnum = PlayerProgress.GetWhichHardAdToShow();

		while (timeslookedthrough < 20 && whichone == -1)
		{
			switch (parsedHardAdData[testnum].condition)
			{
			case AdConds.NOAD:
				testnum++;
				if (testnum >= 20) testnum = 0;
				timeslookedthrough++;
				break;
			case AdConds.NOCOND:
				// The position moves past the chosen slot, so the next call starts after it; e.g.
				// choosing slot 19 stores 0.
				whichone = testnum;
				testnum++;
				if (testnum >= 20) testnum = 0;
				break;
			case AdConds.STIGDOUBLERNOTOWNED:
				if (PlayerProgress.GetStigDoubleOwned())
				{
					testnum++;
					if (testnum >= 20) testnum = 0;
					timeslookedthrough++;
				}
				else
				{
					whichone = testnum;
					testnum++;
					if (testnum >= 20) testnum = 0;
				}
				break;
			case AdConds.INFINITEPREMITSNOTOWNED:
				// The purchase counts as owned once the player holds 1000000 or more race permits.
				if (PlayerProgress.GetRacePermits() >= 1000000)
				{
					testnum++;
					if (testnum >= 20) testnum = 0;
					timeslookedthrough++;
				}
				else
				{
					whichone = testnum;
					testnum++;
					if (testnum >= 20) testnum = 0;
				}
				break;
			}
		}
		// When nothing is found, the 20 skips bring testnum back to where it started, so the
		// stored position is unchanged.
		PlayerProgress.SetWhichHardAdToShow(testnum);
		
		return whichone;
	}
}
