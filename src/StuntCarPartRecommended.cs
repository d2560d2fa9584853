/*
 * Holds recommended car-part names for each stunt slot, read once from a tab-separated text asset
 * into a fixed static table. PreParseTGStuntsRecommendedParts must run before
 * FindRecommendedForStuntStageAndCar, because the lookup only reads the table and never loads it.
 * The lookup picks one of four columns from the player's medal attempts on that stunt, then steps
 * back past "NULL" entries.
 */
using UnityEngine;
using Dravevia;
using System.Collections.Generic;

public static class StuntCarPartRecommended
{
	/// <summary>
	/// One row of recommendations, one part name for each medal tier in column order.
	/// </summary>
	public struct cpperclassdata
	{
		public string			preBronze;
		public string			preSilver;
		public string			preGold;
		public string			postGold;
	};
	static Dictionary<string, int>			m_RecommendedParts;
	static Dictionary<string, int>			m_PreviousTrophyTable;
	/// <summary>
	/// Indexed by stuntnum * 6 + stage, with the class added for the Pro stage, so each stunt
	/// number takes six slots.
	/// </summary>
	static cpperclassdata[]			parsedStuntCarParts = new cpperclassdata[480];
	//------------------------------------------------------------------------------
	// UTILITY FUNCTIONS
	//
	public static void PreParseTGStuntsRecommendedParts(TextAsset file)
	{
		// With a null argument the table is loaded from the TG_StuntsRecommendedParts resource.
		if(file == null)
		{
			string name	= "TG_StuntsRecommendedParts";	
			file = (TextAsset)Resources.Load(name,typeof(TextAsset));
		}
		
		// Clears the first 240 slots to empty strings before parsing.
		for(int i=0;i<240;i++)
		{
			parsedStuntCarParts[i].preBronze = string.Empty;
			parsedStuntCarParts[i].preSilver = string.Empty;
			parsedStuntCarParts[i].preGold = string.Empty;
			parsedStuntCarParts[i].postGold = string.Empty;
		}
		TextUtils.LineFilter	lineFilter = new TextUtils.LineFilter();
		lineFilter.m_StartsWith.m_Require	= new string[]{"#"};
		
		string[]		lines	= TextUtils.Lines(file.text,lineFilter);
		
		foreach (string line in lines)
		{
			string[] tokens = line.Split(new char[]{'\t'},System.StringSplitOptions.RemoveEmptyEntries);
	      	// Starting at 1 and incrementing once makes the first read tokens[2], so columns 0 and
	      	// 1 are skipped.
	      	int t =	    1;
	      	// Challenge Number
			t++;
			
			string tmp2		= tokens[t++];
			
			int stuntnum = 0;
			// A number that does not parse leaves stuntnum at 0.
			int.TryParse(tmp2,out stuntnum);
			
			// Stage
			tmp2			= tokens[t++];
			int stuntstage		= 0;
			// Unknown stage names fall back to 0, the Novice slot.
			switch(tmp2)
			{
				case "Novice":
					stuntstage		= 0		;break;
				case "Rookie":
					stuntstage		= 1		;break;
				case "Expert":
					stuntstage		= 2		;break;
				case "Pro":
					stuntstage		= 3		;break;	
				default:
					break;
			}
			
			// Class
			tmp2			= tokens[t++];
			int stuntclass		= 0;
			switch(tmp2)
			{
				case "C_Compact":
					stuntclass		= 0		;break;
				case "C_Sports":
					stuntclass		= 1		;break;
				case "C_Utility":
					stuntclass		= 2		;break;		
				default:
					break;
			}

			
			// Example: stunt 2, Pro, C_Utility gives 2*6+3+2 = 17, and Novice, Rookie and Expert
			// ignore the class.
			int idx = (stuntnum * 6) + stuntstage;
			if(stuntstage == 3)
				idx += stuntclass;
			tmp2			= tokens[t++];
			parsedStuntCarParts[idx].preBronze = tmp2;
			
			tmp2			= tokens[t++];
			parsedStuntCarParts[idx].preSilver = tmp2;
			
			tmp2			= tokens[t++];
			parsedStuntCarParts[idx].preGold = tmp2;
			
			tmp2			= tokens[t++];
			parsedStuntCarParts[idx].postGold = tmp2;
		}
	}
	public static string FindRecommendedForStuntStageAndCar(int stuntnum, int stuntstage,int carclass)
	{
		// Uses the same slot formula as the parser, so the arguments must match its stage and
		// class numbering.
		int idx = 6*stuntnum;
		idx+= stuntstage;
		if(stuntstage == 3)
			idx += carclass;
		bool		attemptedBronze, attemptedSilver, attemptedGold;
		StuntDataManager.QuickCheckForTrophies((uint)stuntnum, (uint)stuntstage, out attemptedBronze, out attemptedSilver, out attemptedGold);
		string			tmp =  parsedStuntCarParts[idx].postGold;
		int metalIndex = 3;
		// The checks run from gold down to bronze, so the lowest tier not yet attempted wins, and
		// postGold is kept only when all three are attempted.
		if(!attemptedGold)
		{
			tmp = parsedStuntCarParts[idx].preGold;
			metalIndex = 2;
		}
		if(!attemptedSilver)
		{
			tmp = parsedStuntCarParts[idx].preSilver;
			metalIndex = 1;
		}
		if(!attemptedBronze)
		{
			tmp = parsedStuntCarParts[idx].preBronze;
			metalIndex = 0;
		}
		// A literal "NULL" entry steps down one tier at a time. Example: postGold "NULL" gives
		// preGold, and if that is also "NULL" then preSilver. It stops at preBronze, so "NULL" can
		// still be returned.
		if(tmp == "NULL" && metalIndex != 0)
		{
			metalIndex--;
			if(metalIndex == 2)
				tmp = parsedStuntCarParts[idx].preGold;
			if(metalIndex == 1)
				tmp = parsedStuntCarParts[idx].preSilver;
			if(metalIndex == 0)
				tmp = parsedStuntCarParts[idx].preBronze;
			if(tmp == "NULL" && metalIndex != 0)
			{
				metalIndex--;
				if(metalIndex == 1)
					tmp = parsedStuntCarParts[idx].preSilver;
				if(metalIndex == 0)
					tmp = parsedStuntCarParts[idx].preBronze;
				if(tmp == "NULL" && metalIndex != 0)
				{
					metalIndex--;
					if(metalIndex == 0)
						tmp = parsedStuntCarParts[idx].preBronze;
				}
			}
		}
		
		return tmp;
	}
};
