//TGGoalsStructureInfo

using UnityEngine;
using System.Collections.Generic;

public static class Goals
{
	static Dictionary<string, int> mr;
	static Dictionary<string, int> ms;
	
	/// <summary>
	/// Availability conditions read from the goals file; GetAvCondFromString maps unknown text to
	/// NOCOND, which always passes.
	/// </summary>
	public enum AvConds
	{
		NOCOND,
		BRONZENOVICE,
		BRONZEROOKIE,
		BRONZEEXPERT,
		BRONZEPRO,
		BEATENGOAL
	}
	
	/// <summary>
	/// One goal slot as filled by PreParseTGGoals. Each record kind fills only its own group of
	/// fields, so a slot is complete only if the file has every kind of line for its index.
	/// </summary>
	public struct cpgoaldata
	{
		//Goals Data Available or Visible conditions
		public int validgoal;
		/// <summary>
		/// Each condition is paired with the number after it: a stunt number for the bronze
		/// conditions, a goal number for BEATENGOAL.
		/// </summary>
		public AvConds avcond1;
		public int avuser1;
		public AvConds avcond2;
		public int avuser2;
		public AvConds avcond3;
		public int avuser3;
		
		
		public string scenarioname;
		public int groupnumber;
		public int challengenumber;
		
		public string goaltitle;
		public string goaldescription;
		
		public int carclass; //0 - compact 1 - sports 2 - utility
		
		public string chassisID; //modinfo names
		public int chassisLevel;
		public string engineID;
		public int engineLevel;
		public string gearboxID;
		public int gearboxLevel;
		public string brakesID;
		public int brakesLevel;
		public string wheelsID;
		public int wheelsLevel;
		public string frontID;
		public int frontLevel;
		public string roofID;
		public int roofLevel;
		public string rearID;
		public int rearLevel;
		public string sidesID;
		public int sidesLevel;
		
		public string goaltype;
		public Stunt.Measure measure;
		/// <summary>
		/// 1 when higher results are better; it is read and kept as an int, not a bool.
		/// </summary>
		public int highisgood;
		public int successcriteria;
		public int coinsreward;
		public int dollarsreward;
		public int permitsreward;
		public int xppointsreward;
	}
	
	/// <summary>
	/// Fixed 50 slots indexed by the goal number in the file; every accessor takes that index and
	/// throws outside 0..49.
	/// </summary>
	static cpgoaldata[] parsedGoalData = new cpgoaldata[50];
	
	/// <summary>
	/// Must run before any getter, since all of them read parsedGoalData. Only validgoal is reset,
	/// so other fields from an earlier parse remain until they are overwritten.
	/// </summary>
	public static void PreParseTGGoals(TextAsset file)
	{
		if(file == null)
		{
			string path = "TG_Goals";
			// Falls back to the TG_Goals resource; if that is also missing, file.text below
			// throws.
			file = Resources.Load(path, typeof(TextAsset)) as TextAsset;		
		}
		for(int i=0; i<50; i++)
		{
			parsedGoalData[i].validgoal = 0;
		}
		Dravevia.TextUtils.LineFilter detailFilter = new Dravevia.TextUtils.LineFilter();
		detailFilter.m_StartsWith.m_Require = new string[]{"#"};
		// Lines are taken through TextUtils.Lines with the '#' prefix setting, and each line that
		// comes through is handled as one record.
		string[] lines = Dravevia.TextUtils.Lines(file.text, detailFilter);
		foreach(string line in lines)
		{
			// Splits on tabs and drops empty entries, so doubled tabs do not shift fields; a line
			// with too few fields throws when t runs past the end.
			string[] tokens = line.Split(new char[]{'\t'}, System.StringSplitOptions.RemoveEmptyEntries);

			// Field 0 is skipped; field 1 is the goal index and field 2 the record kind.
			int t = 1;
			
			bool readok = false;
			int index;
			string ss = tokens[t++];
			// readok is not checked here; a failed parse leaves index at 0, so the record lands in
			// slot 0.
			readok = int.TryParse(ss, out index);	
			
			ss = tokens[t++];
			
			switch(ss)
			{
			case "Availability":
				// Only an Availability line marks a slot valid; slots that have other records but
				// no Availability line stay invisible to GetActiveGoals and GetNumberofGoals.
				parsedGoalData[index].validgoal = 1;
				ss = tokens[t++];
				parsedGoalData[index].avcond1 = Goals.GetAvCondFromString(ss);
				ss = tokens[t++];
				readok = int.TryParse(ss, out parsedGoalData[index].avuser1);
				Dev.Assert(readok);
				ss = tokens[t++];
				parsedGoalData[index].avcond2 = Goals.GetAvCondFromString(ss);
				ss = tokens[t++];
				readok = int.TryParse(ss, out parsedGoalData[index].avuser2);
				Dev.Assert(readok);
				ss = tokens[t++];
				parsedGoalData[index].avcond3 = Goals.GetAvCondFromString(ss);
				ss = tokens[t++];
				readok = int.TryParse(ss, out parsedGoalData[index].avuser3);
				Dev.Assert(readok);
				break;
			case "Scenario":
				ss = tokens[t++];
				parsedGoalData[index].scenarioname = ss;
				ss = tokens[t++];
				readok = int.TryParse(ss, out parsedGoalData[index].groupnumber);
				Dev.Assert(readok);
				ss = tokens[t++];
				readok = int.TryParse(ss, out parsedGoalData[index].challengenumber);
				Dev.Assert(readok);
				ss = tokens[t++];
				parsedGoalData[index].goaltitle = ss;
				ss = tokens[t++];
				parsedGoalData[index].goaldescription = ss;
				break;
			case "CarSetup":
				ss = tokens[t++];
				// Unrecognized class text leaves carclass at its previous value (0 after startup).
				if (ss == "C_Compact") parsedGoalData[index].carclass = 0;
				if (ss == "C_Sports") parsedGoalData[index].carclass = 1;
				if (ss == "C_Utility") parsedGoalData[index].carclass = 2;
				
				ss = tokens[t++];
				parsedGoalData[index].chassisID = ss;
				ss = tokens[t++];
				readok = int.TryParse(ss, out parsedGoalData[index].chassisLevel);
				Dev.Assert(readok);
				ss = tokens[t++];
				parsedGoalData[index].engineID = ss;
				ss = tokens[t++];
				readok = int.TryParse(ss, out parsedGoalData[index].engineLevel);
				Dev.Assert(readok);
				ss = tokens[t++];
				parsedGoalData[index].gearboxID = ss;
				ss = tokens[t++];
				readok = int.TryParse(ss, out parsedGoalData[index].gearboxLevel);
				Dev.Assert(readok);
				ss = tokens[t++];
				parsedGoalData[index].brakesID = ss;
				ss = tokens[t++];
				readok = int.TryParse(ss, out parsedGoalData[index].brakesLevel);
				Dev.Assert(readok);

				ss = tokens[t++];
				parsedGoalData[index].wheelsID = ss;
				ss = tokens[t++];
				readok = int.TryParse(ss, out parsedGoalData[index].wheelsLevel);
				Dev.Assert(readok);

				ss = tokens[t++];
				parsedGoalData[index].frontID = ss;
				ss = tokens[t++];
				readok = int.TryParse(ss, out parsedGoalData[index].frontLevel);
				Dev.Assert(readok);

				ss = tokens[t++];
				parsedGoalData[index].roofID = ss;
				ss = tokens[t++];
				readok = int.TryParse(ss, out parsedGoalData[index].roofLevel);
				Dev.Assert(readok);

				ss = tokens[t++];
				parsedGoalData[index].rearID = ss;
				ss = tokens[t++];
				readok = int.TryParse(ss, out parsedGoalData[index].rearLevel);
				Dev.Assert(readok);

				ss = tokens[t++];
				parsedGoalData[index].sidesID = ss;
				ss = tokens[t++];
				readok = int.TryParse(ss, out parsedGoalData[index].sidesLevel);
				Dev.Assert(readok);
				break;
				
			case "SuccessCriteria":
				ss = tokens[t++];
				parsedGoalData[index].goaltype = ss;
				ss = tokens[t++];
				// Unrecognized measure text leaves the previous measure in place.
				switch(ss)
				{
				case "distance":
					parsedGoalData[index].measure = Stunt.Measure.distance;
					break;
				case "points":
					parsedGoalData[index].measure = Stunt.Measure.points;
					break;
				case "time":
					parsedGoalData[index].measure = Stunt.Measure.time;
					break;
				}
				ss = tokens[t++];
				readok = int.TryParse(ss, out parsedGoalData[index].highisgood);
				Dev.Assert(readok);
				
				ss = tokens[t++];
				readok = int.TryParse(ss, out parsedGoalData[index].successcriteria);
				Dev.Assert(readok);
				break;
			case "Rewards":
				ss = tokens[t++];
				readok = int.TryParse(ss, out parsedGoalData[index].coinsreward);
				Dev.Assert(readok);
				ss = tokens[t++];
				readok = int.TryParse(ss, out parsedGoalData[index].dollarsreward);
				Dev.Assert(readok);
				ss = tokens[t++];
				readok = int.TryParse(ss, out parsedGoalData[index].permitsreward);
				Dev.Assert(readok);
				ss = tokens[t++];
				readok = int.TryParse(ss, out parsedGoalData[index].xppointsreward);
				Dev.Assert(readok);
				break;
			}
		}
	}

	/// <summary>
	/// Matches exactly and case-sensitively; anything else, including a misspelling, becomes
	/// NOCOND.
	/// </summary>
	static AvConds GetAvCondFromString(string ss)
	{
		if (ss == "NoCond") return AvConds.NOCOND;
		if (ss == "BeatenGoal") return AvConds.BEATENGOAL;
		if (ss == "BronzeNovice") return AvConds.BRONZENOVICE;
		if (ss == "BronzeRookie") return AvConds.BRONZEROOKIE;
		if (ss == "BronzeExpert") return AvConds.BRONZEEXPERT;
		if (ss == "BronzePro") return AvConds.BRONZEPRO;

		return AvConds.NOCOND;
	}
	
	
	/// <summary>
	/// Lists valid, unbeaten goals whose conditions pass, in ascending index order, and returns an
	/// empty array when none qualify.
	/// </summary>
	public static int[] GetActiveGoals()
	{
		List<int> goals = new List<int>();
		for(int i = 0; i < 50; ++i)
		{
			if(GetIsAValidGoal(i) == 1 && ShouldGoalBeShown(i))
			{
				goals.Add(i);
			}
		}
		
		int[] activegoals = new int[goals.Count];
		for(int i = 0; i < goals.Count; ++i)
		{
			activegoals[i] = goals[i];
		}
		
		return activegoals;
	}
	
	
	/// <summary>
	/// Returns 1 only for slots that had an Availability line in the last PreParseTGGoals run, else
	/// 0.
	/// </summary>
	public static int GetIsAValidGoal(int gnum)
	{
		return parsedGoalData[gnum].validgoal;
	}
	
	public static int GetNumberofGoals()
	{
		int ngoals = 0;
		
		for(int i=0; i<50; i++)
		{
			if (parsedGoalData[i].validgoal != 0) ngoals++;
		}
		
		return ngoals;
	}
	
	
	public static string GetGoalScenarioName(int gnum)
	{
		return parsedGoalData[gnum].scenarioname;
	}
	
	public static int GetGroupNumber(int gnum)
	{
		return parsedGoalData[gnum].groupnumber;
	}
	
	public static int GetChallengeNumber(int gnum)
	{
		return parsedGoalData[gnum].challengenumber;
	}
	
	public static string GetGoalTitleString(int gnum)
	{
		// The stored title is passed through TextHandler.GetString rather than returned as read
		// from the file; the description getter below does the same.
		return Dravevia.TextHandler.GetString(parsedGoalData[gnum].goaltitle);
	}
	
	public static string GetGoalDescriptionString(int gnum)
	{
		return Dravevia.TextHandler.GetString(parsedGoalData[gnum].goaldescription);
	}
	public static string GetCoinsRewardString(int gnum)
	{
		// Formats the value as decimal text, e.g. 250 gives "250".
		return ""+parsedGoalData[gnum].coinsreward;
	}
	public static string GetDollarsRewardString(int gnum)
	{
		return ""+parsedGoalData[gnum].dollarsreward;
	}
	public static string GetPermitsRewardString(int gnum)
	{
		return ""+parsedGoalData[gnum].permitsreward;
	}
	public static string GetXPPointsRewardString(int gnum)
	{
		return ""+parsedGoalData[gnum].xppointsreward;
	}


	public static int GetCarClass(int gnum)
	{
		return parsedGoalData[gnum].carclass;
	}
	public static int GetChassisLevel(int gnum)
	{
		return parsedGoalData[gnum].chassisLevel;
	}
	public static int GetEngineLevel(int gnum)
	{
		return parsedGoalData[gnum].engineLevel;
	}
	public static int GetGearboxLevel(int gnum)
	{
		return parsedGoalData[gnum].gearboxLevel;
	}
	public static int GetBrakesLevel(int gnum)
	{
		return parsedGoalData[gnum].brakesLevel;
	}
	public static int GetTyresLevel(int gnum)
	{
		return parsedGoalData[gnum].wheelsLevel;
	}
	public static int GetRoofLevel(int gnum)
	{
		return parsedGoalData[gnum].roofLevel;
	}
	public static int GetRearLevel(int gnum)
	{
		return parsedGoalData[gnum].rearLevel;
	}
	public static int GetFrontLevel(int gnum)
	{
		return parsedGoalData[gnum].frontLevel;
	}
	public static int GetSidesLevel(int gnum)
	{
		return parsedGoalData[gnum].sidesLevel;
	}

	public static string GetChassisIDstring(int gnum)
	{
		return parsedGoalData[gnum].chassisID;
	}
	public static string GetEngineIDstring(int gnum)
	{
		return parsedGoalData[gnum].engineID;
	}
	public static string GetGearboxIDstring(int gnum)
	{
		return parsedGoalData[gnum].gearboxID;
	}
	public static string GetTyresIDstring(int gnum)
	{
		return parsedGoalData[gnum].wheelsID;
	}
	public static string GetBrakesIDstring(int gnum)
	{
		return parsedGoalData[gnum].brakesID;
	}
	public static string GetFrontIDstring(int gnum)
	{
		return parsedGoalData[gnum].frontID;
	}
	public static string GetSidesIDstring(int gnum)
	{
		return parsedGoalData[gnum].sidesID;
	}
	public static string GetRoofIDstring(int gnum)
	{
		return parsedGoalData[gnum].roofID;
	}
	public static string GetRearIDstring(int gnum)
	{
		return parsedGoalData[gnum].rearID;
	}
	
	public static int GetSuccessCriteria(int gnum)
	{
		return parsedGoalData[gnum].successcriteria;
	}
	public static int GetHighIsGood(int gnum)
	{
		return parsedGoalData[gnum].highisgood;
	}
	
	public static Stunt.Measure GetMeasure(int gnum)
	{
		return parsedGoalData[gnum].measure;
	}
	
	
	
	
	
	/// <summary>
	/// These return the same reward values that the ...RewardString getters return as text.
	/// </summary>
	public static int GetXPPointstoAdd(int gnum)
	{
		return parsedGoalData[gnum].xppointsreward;
	}
	public static int GetCoinstoAdd(int gnum)
	{
		return parsedGoalData[gnum].coinsreward;
	}
	public static int GetDollarstoAdd(int gnum)
	{
		return parsedGoalData[gnum].dollarsreward;
	}
	public static int GetPermitstoAdd(int gnum)
	{
		return parsedGoalData[gnum].permitsreward;
	}
	
	
	/// <summary>
	/// A goal is hidden once beaten, and otherwise shown only if all three conditions pass; the
	/// checks stop at the first failure.
	/// </summary>
	public static bool ShouldGoalBeShown(int gnum)
	{		
		if (PlayerProgress.GetHasPlayerBeatenGoals(gnum) == 1) return false;
		if (!DoesItPassConditions( parsedGoalData[gnum].avcond1, parsedGoalData[gnum].avuser1 )) return false;
		if (!DoesItPassConditions( parsedGoalData[gnum].avcond2, parsedGoalData[gnum].avuser2 )) return false;
		if (!DoesItPassConditions( parsedGoalData[gnum].avcond3, parsedGoalData[gnum].avuser3 )) return false;
		return true;
	}
	
	
	/// <summary>
	/// For the bronze conditions avuser is a stunt number, and the level runs from 0 for Novice to
	/// 3 for Pro. The player's personal best at that level is passed to HasBeatenBronze along with
	/// the stunt's own high-is-good flag. The cast to uint turns a negative number into a very
	/// large one.
	/// </summary>
	static bool DoesItPassConditions(AvConds avcond, int avuser)
	{
		
		int val;
		switch(avcond)
		{
		case AvConds.NOCOND:
			return true;
		case AvConds.BRONZENOVICE:
			val = PlayerProgress.GetCurrentPersonalBest((uint)avuser, 0);
			bool highisgood = false;
			if (StuntDataManager.GetHighIsGood(avuser) == 1) highisgood = true;
			return StuntDataManager.HasBeatenBronze((uint)avuser, 0, val, highisgood);
		case AvConds.BRONZEROOKIE:
			val = PlayerProgress.GetCurrentPersonalBest((uint)avuser, 1);
			highisgood = false;
			if (StuntDataManager.GetHighIsGood(avuser) == 1) highisgood = true;
			return StuntDataManager.HasBeatenBronze((uint)avuser, 1, val, highisgood);
		case AvConds.BRONZEEXPERT:
			val = PlayerProgress.GetCurrentPersonalBest((uint)avuser, 2);
			highisgood = false;
			if (StuntDataManager.GetHighIsGood(avuser) == 1) highisgood = true;
			return StuntDataManager.HasBeatenBronze((uint)avuser, 2, val, highisgood);
		case AvConds.BRONZEPRO:
			val = PlayerProgress.GetCurrentPersonalBest((uint)avuser, 3);
			highisgood = false;
			if (StuntDataManager.GetHighIsGood(avuser) == 1) highisgood = true;
			return StuntDataManager.HasBeatenBronze((uint)avuser, 3, val, highisgood);
		case AvConds.BEATENGOAL:
			if (PlayerProgress.GetHasPlayerBeatenGoals(avuser) == 1) return true;
			return false;
		// Not reached with the current enum members; any other value passes.
		default:
			return true;
		}
		
	}
	
	
	/// <summary>
	/// Returns the uppercased title of the lowest-numbered active goal, or an empty string when
	/// there is none.
	/// </summary>
	public static string GetFirstActiveGoalName()
	{
		string ts = string.Empty;
		
		int num = GetFirstActiveGoalNumber();
		
		if (num != -1)
		{
			ts = GetGoalTitleString(num);
			ts = ts.ToUpper();
			return ts;
		}
		
		return ts;
		
	}
	
	/// <summary>
	/// Uses the same test as GetActiveGoals, so the result equals the first element of that array,
	/// or -1 when that array would be empty.
	/// </summary>
	public static int GetFirstActiveGoalNumber()
	{
		for(int i=0; i<50; i++)
		{
			if (GetIsAValidGoal(i) == 1 && ShouldGoalBeShown(i))
			{				
				return i;
			}
		}
		
		return -1;
	}
}
