/*
 * Loads a tab-separated stunt table into a fixed array of at most 80 records and answers later
 * questions about stunts from it: cost, type, scene, leaderboard IDs, group membership and
 * per-challenge trophy thresholds. PreParseTGStunts must run first, because it fills both the
 * array and the prefetched translated strings that the formatting methods copy into their lazy
 * caches. The trophy checks compare those thresholds with personal bests from PlayerProgress.
 * IsStuntOpen, the quick-play picker and the target text are built on those checks. Scores are
 * integers in hundredths (centimetres or hundredths of a second) or plain counts, and -1 means no
 * score.
 */
using UnityEngine;
using Dravevia;
using System;
using System.Text;

/// <summary>
/// All state is static and shared. A second PreParseTGStunts call resets the counts and overwrites
/// slots from index 0, and any later slots from an earlier load stay in place.
/// </summary>
public static class StuntDataManager
{
    //Costs are: coins, dollars, free.
    public struct pstuntdata
    {
        //Group
        public int stuntgroup;
        /// <summary>
        /// Release week of the stunt. IsStuntOpen compares it with the configured current week, but
        /// only for stunts numbered above 12.
        /// </summary>
        public int stuntweek;
        /// <summary>
        /// Read from the cost type column. PreParseTGStunts forces it to Free, with cost 0, when
        /// Game.isPro is set.
        /// </summary>
        public StuntCostType costtype;
        public int cost;
        public Stunt.StuntType stunttype;
        public Stunt.Measure stuntmeasure;
        /// <summary>
        /// These three IDs are only stored here and handed back by their getters.
        /// </summary>
        public int performanceLeaderboardID;
        public int viewerappealLeaderboardID;
        public int challengeID;
        /// <summary>
        /// A value of exactly 1 makes higher scores better in the single-trophy checks. Any other
        /// value makes lower scores better, with -1 excluded as no score. QuickCheckForTrophies
        /// instead treats any non-zero value as higher-is-better.
        /// </summary>
        public int highisgood;
        /// <summary>
        /// Raw scene text, compared verbatim by FindStuntNumberFromScenarioName and WhichGripToUse.
        /// </summary>
        public string stuntscenename;
        /// <summary>
        /// Name and description hold translated text: the columns give keys that PreParseTGStunts
        /// passes through TextHandler.GetString at load time.
        /// </summary>
        public string stuntname;
        public string stuntdescription;
        // These values are used to work out trophies and display text, nothing else.
        public int Nbronze;
        public int Nsilver;
        public int Ngold;
        /// <summary>
        /// Each letter prefix is one challenge's set. N is read for challenge 0 and for any number
        /// not matched, R for 1, E for 2 and P for 3, as picked by the Get...ThresholdForChallenge
        /// methods.
        /// </summary>
        public int Rbronze;
        public int Rsilver;
        public int Rgold;
        public int Ebronze;
        public int Esilver;
        public int Egold;
        public int Pbronze;
        public int Psilver;
        public int Pgold;
    }

    /// <summary>
    /// Parsed from the cost column by exact, case-sensitive text, and unknown text becomes Free.
    /// </summary>
    public enum StuntCostType
    {
        Coins,
        Dollars,
        Free
    }

    /// <summary>
    /// Rows parsed by the last PreParseTGStunts call. Loops over stunts stop here rather than at
    /// the array size of 80.
    /// </summary>
    static int TotalNumberOfStunts = 0;
    /// <summary>
    /// Derived while parsing from the group column, not read from the file as a total.
    /// </summary>
    static int TotalNumberOfGroups = 0;

    //Prefetched translated text
    static string SDM_noscoremess = string.Empty;
    /// <summary>
    /// The SDM_ strings are lazy caches copied from the matching prefetched strings on first use by
    /// the formatters. Until PreParseTGStunts has run, both are empty and the unit word comes out
    /// blank.
    /// </summary>
    static string SDM_metresmess = string.Empty;
    static string SDM_secondsmess = string.Empty;
    static string SDM_pointsmess = string.Empty;
    static string SDM_viewersmess = string.Empty;
    /// <summary>
    /// Unlike the other caches, GetTargetString rewrites this one on each call, and it keeps its
    /// previous value when no branch there matches.
    /// </summary>
    static string SDM_targetcolonmess = string.Empty;
    static string prefetchedmetresmess = string.Empty;
    static string prefetchedsecondsmess = string.Empty;
    static string prefetchedpointsmess = string.Empty;
    static string prefetchedviewersmess = string.Empty;
    static string prefetchednoscoremess = string.Empty;
    static string prefetchedstage1targetcolonmess = string.Empty;
    static string prefetchedstage2targetcolonmess = string.Empty;
    static string prefetchedstage3targetcolonmess = string.Empty;
    static string prefetchedprostagetargetcolonmess = string.Empty;
    static string prefetchedchallengetargetcolonmess = string.Empty;

    //Max of 80 scenarios, inc. Transporter ones.
    static pstuntdata[] parsedStuntData = new pstuntdata[80];

	/// <summary>
	/// Reads the table row by row into parsedStuntData in file order, so a stunt's number is its
	/// row's position among parsed lines. Each row is expected to hold 26 tab-separated fields.
	/// Column 0 is skipped, followed by group, week, cost type, cost, stunt type, measure,
	/// high-is-good, three IDs, scene, name key, description key and twelve thresholds. A failed
	/// number parse leaves the field at 0 and its result goes to Dev.Assert. More than 80 rows
	/// throw IndexOutOfRangeException when dataCounter reaches 80.
	/// </summary>
	public static void PreParseTGStunts(TextAsset file)
    {
        //Prefetch translated text
        prefetchedmetresmess = TextHandler.GetString("metresMess");
        // These must be looked up before any formatter or GetTargetString runs, because those only
        // copy the prefetched values and never call TextHandler for them.
        prefetchedsecondsmess = TextHandler.GetString("secondsMess");
        prefetchedpointsmess = TextHandler.GetString("pointsMess");
        prefetchedviewersmess = TextHandler.GetString("viewersMess");
        prefetchednoscoremess  = TextHandler.GetString("noscoreMess");
        prefetchedstage1targetcolonmess = TextHandler.GetString("stage1targetMess");
        prefetchedstage2targetcolonmess = TextHandler.GetString("stage2targetMess");
        prefetchedstage3targetcolonmess = TextHandler.GetString("stage3targetMess");
        prefetchedprostagetargetcolonmess = TextHandler.GetString("prostagetargetMess");
        prefetchedchallengetargetcolonmess = TextHandler.GetString("challengetargetMess");

        //Try and load the file from the Resources folder
        if(file == null)
        {
            //Take off the .txt because it isn't needed.
            string using_file = "TG_Stunts";
            // With no asset given, the table is loaded from Resources by name. If that load finds
            // nothing, file stays null and reading file.text below throws NullReferenceException.
            file = (TextAsset)UnityEngine.Resources.Load(using_file, typeof(TextAsset));
        }

        // Reset so that a reload counts from zero; array slots are overwritten rather than
        // cleared.
        TotalNumberOfStunts = 0;
        TotalNumberOfGroups = 0;

        //The index into the data array.
        int dataCounter = 0;

        TextUtils.LineFilter lfilter = new TextUtils.LineFilter();
        lfilter.m_StartsWith.m_Require = new System.String[]{"#"};
        string[] lines = TextUtils.Lines(file.text,lfilter);
        foreach(string linedata in lines)
        {
            // RemoveEmptyEntries drops empty fields, so a blank cell between two tabs vanishes and
            // shifts every later column one place left, leaving 25 fields instead of 26.
            string[] parseLine = linedata.Split(new char[] {'\t'}, StringSplitOptions.RemoveEmptyEntries);
            //Check there are 26 columns
            int count = parseLine.Length;
            // Fields are read by position below, so a row with fewer than 26 fields throws
            // IndexOutOfRangeException once index passes the end.
            Dev.Assert(count == 26);

            //We've successfully made it through the can fodder, this is a legitimate stunt line
            int index = 1; //Start at 1 because the first column is a comment
            bool test = false;
            string tempstring;
            {
                //Parse string to an int in C#,
                tempstring = parseLine[index++];
                //Test to make sure we're running over a number.
                test = int.TryParse(tempstring, out parsedStuntData[dataCounter].stuntgroup);
                Dev.Assert(test);
            }
            {
                tempstring = parseLine[index++];
                test = int.TryParse(tempstring, out parsedStuntData[dataCounter].stuntweek);
                Dev.Assert(test);
            }
            {
                // Matching is exact and case-sensitive, and any unrecognised text, such as a
                // misspelling, falls to Free.
                tempstring = parseLine[index++];
                switch(tempstring)
                {
                    case "Coins":
                        parsedStuntData[dataCounter].costtype = StuntCostType.Coins;
                        break;
                    case "Dollars":
                        parsedStuntData[dataCounter].costtype = StuntCostType.Dollars;
                        break;
                    case "Free":
                        parsedStuntData[dataCounter].costtype = StuntCostType.Free;
                        break;
                    default:
                        parsedStuntData[dataCounter].costtype = StuntCostType.Free;
                        break;
                }
            }
            {
                tempstring = parseLine[index++];
                test = int.TryParse(tempstring, out parsedStuntData[dataCounter].cost);
                Dev.Assert(test);
            }
            //Always make free for the pro version.
            if (Game.isPro)
            {
                // This runs after both cost columns are read, so it overrides whatever the row
                // said.
                parsedStuntData[dataCounter].costtype = StuntCostType.Free;
                parsedStuntData[dataCounter].cost = 0;
            }


            // TimeTrial is the fallback for unrecognised stunt type text, just as distance is the
            // fallback measure below.
            Stunt.StuntType st = Stunt.StuntType.TimeTrial;
            tempstring = parseLine[index++];
            switch(tempstring)
            {
                case "LongJump":
                    st = Stunt.StuntType.LongJump;
                    break;
                case "TimeTrial":
                    st = Stunt.StuntType.TimeTrial;
                    break;
                case "CarDarts":
                    st = Stunt.StuntType.CarDarts;
                    break;
		        case "Collectemup":
			        st = Stunt.StuntType.Collectemup;
			        break;
		        case "HighJump":
			        st = Stunt.StuntType.HighJump;
			        break;
		        default:
                    break;
            }
            parsedStuntData[dataCounter].stunttype = st;
            Stunt.Measure stm = Stunt.Measure.distance;
            tempstring = parseLine[index++];
            switch(tempstring)
            {
                case "distance":
                    stm = Stunt.Measure.distance;
                    break;
                case "points":
                    stm = Stunt.Measure.points;
                    break;
                case "time":
                    stm = Stunt.Measure.time;
                    break;
                default:
                    break;
            }
            parsedStuntData[dataCounter].stuntmeasure = stm;
            tempstring = parseLine[index++];
            test = int.TryParse(tempstring, out parsedStuntData[dataCounter].highisgood);
            Dev.Assert(test);

            tempstring = parseLine[index++];
            test = int.TryParse(tempstring, out parsedStuntData[dataCounter].performanceLeaderboardID);
            Dev.Assert(test);
            tempstring = parseLine[index++];
            test = int.TryParse(tempstring, out parsedStuntData[dataCounter].viewerappealLeaderboardID);
            Dev.Assert(test);
            tempstring = parseLine[index++];
            test = int.TryParse(tempstring, out parsedStuntData[dataCounter].challengeID);
            Dev.Assert(test);
            // Scene name is kept as raw text, while the next two columns are translation keys.
            parsedStuntData[dataCounter].stuntscenename = parseLine[index++];
            tempstring = parseLine[index++];
            parsedStuntData[dataCounter].stuntname = TextHandler.GetString(tempstring);
            tempstring = parseLine[index++];
            parsedStuntData[dataCounter].stuntdescription = TextHandler.GetString(tempstring);
            tempstring = parseLine[index++];
            test = int.TryParse(tempstring, out parsedStuntData[dataCounter].Nbronze);
            Dev.Assert(test);
            tempstring = parseLine[index++];
            test = int.TryParse(tempstring, out parsedStuntData[dataCounter].Nsilver);
            Dev.Assert(test);
            tempstring = parseLine[index++];
            test = int.TryParse(tempstring, out parsedStuntData[dataCounter].Ngold);
            Dev.Assert(test);
            tempstring = parseLine[index++];
            test = int.TryParse(tempstring, out parsedStuntData[dataCounter].Rbronze);
            Dev.Assert(test);
            tempstring = parseLine[index++];
            test = int.TryParse(tempstring, out parsedStuntData[dataCounter].Rsilver);
            Dev.Assert(test);
            tempstring = parseLine[index++];
            test = int.TryParse(tempstring, out parsedStuntData[dataCounter].Rgold);
            Dev.Assert(test);
            tempstring = parseLine[index++];
            test = int.TryParse(tempstring, out parsedStuntData[dataCounter].Ebronze);
            Dev.Assert(test);
            tempstring = parseLine[index++];
            test = int.TryParse(tempstring, out parsedStuntData[dataCounter].Esilver);
            Dev.Assert(test);
            tempstring = parseLine[index++];
            test = int.TryParse(tempstring, out parsedStuntData[dataCounter].Egold);
            Dev.Assert(test);
            tempstring = parseLine[index++];
            test = int.TryParse(tempstring, out parsedStuntData[dataCounter].Pbronze);
            Dev.Assert(test);
            tempstring = parseLine[index++];
            test = int.TryParse(tempstring, out parsedStuntData[dataCounter].Psilver);
            Dev.Assert(test);
            tempstring = parseLine[index++];
            test = int.TryParse(tempstring, out parsedStuntData[dataCounter].Pgold);
            Dev.Assert(test);
            //Increment the total number of stunts found.
            TotalNumberOfStunts++;
            // The group count grows by one at most per row, and lower or repeated group numbers
            // leave it unchanged. Rows with groups 1, 1, 2, 3 in that order give 3.
            if(TotalNumberOfGroups < parsedStuntData[dataCounter].stuntgroup)
            {
                TotalNumberOfGroups++;
            }
            //Increment the index into the parsed data array.
            dataCounter++;
        }
    }

    public static int GetTotalNumberOfStunts()
    {
        return TotalNumberOfStunts;
    }

    /// <summary>
    /// Group numbers run from 1 up to this value in the file. GetTotalNumberOfStuntsInGroup expects
    /// the 0-based form, one less.
    /// </summary>
    public static int GetTotalNumberOfStuntGroups()
    {
        return TotalNumberOfGroups;
    }
    
    //Hard to get around this array of structs baking.
    public static Stunt.Measure GetStuntMeasure(int stuntnum)
    {
        // The per-stunt getters index the array directly. A number from GetTotalNumberOfStunts up
        // to 79 returns an unfilled default record (zeros and null strings), and 80 or more throws
        // IndexOutOfRangeException.
        return parsedStuntData[stuntnum].stuntmeasure;
    }

    public static Stunt.StuntType GetStuntType(int stuntnum)
    {
        return parsedStuntData[stuntnum].stunttype;
    }

    public static int GetHighIsGood(int stuntnum)
    {
        return parsedStuntData[stuntnum].highisgood;
    }

    public static string GetStuntName(int stuntnum)
    {
        return parsedStuntData[stuntnum].stuntname;
    }

    public static string GetStuntDescription(int stuntnum)
    {
        return parsedStuntData[stuntnum].stuntdescription;
    }

    public static string GetScene(int stuntnum)
    {
        return parsedStuntData[stuntnum].stuntscenename;
    }

    public static int GetPerformanceLeaderboardID(int stuntnum)
    {
        return parsedStuntData[stuntnum].performanceLeaderboardID;
    }

    public static int GetViewerAppealLeaderboardID(int stuntnum)
    {
        return parsedStuntData[stuntnum].viewerappealLeaderboardID;
    }
    public static int GetChallengeID(int stuntnum)
    {
        return parsedStuntData[stuntnum].challengeID;
    }

    public static StuntCostType GetStuntCostType(int stuntnum)
    {
        return parsedStuntData[stuntnum].costtype;
    }

    public static int GetStuntCost(int stuntnum)
    {
        return parsedStuntData[stuntnum].cost;
    }

    public static int IsThisStuntInGroup(int stuntnum, int groupnum)
    {
        // Compares against the group number as stored in the file, which is 1-based, unlike
        // GetGroupNumForStunt, and returns 1 or 0 rather than a bool.
        if(parsedStuntData[stuntnum].stuntgroup == groupnum)
        {
            return 1;
        }
        return 0;
    }

    public static int GetGroupNumForStunt(int stuntnum)
    {
		// Turns the 1-based file group into a 0-based one, so file group 1 gives 0.
		return parsedStuntData[stuntnum].stuntgroup - 1;
    }

    public static int GetTotalNumberOfStuntsInGroup(int gp)
    {
        int total = 0;
        for(int i = 0 ; i < TotalNumberOfStunts ; i++)
        {
            // gp is 0-based, hence gp+1: asking for gp 0 counts rows whose file group is 1.
            if(parsedStuntData[i].stuntgroup == gp+1)
            {
                total++;
            }
        }
        return total;
    }

    public static int GetBronzeThresholdForChallenge(uint stuntnum, uint challengenum)
    {
        // Starts from the N set, so challenge 0, and any challenge number other than 1, 2 or 3,
        // keeps it because none of the overrides match.
        int result = parsedStuntData[stuntnum].Nbronze;
        if (challengenum == 1) {
            result = parsedStuntData[stuntnum].Rbronze;
        }
        if (challengenum == 2) {
            result = parsedStuntData[stuntnum].Ebronze;
        }
        if (challengenum == 3) {
            result = parsedStuntData[stuntnum].Pbronze;
        }
        return result;
    }
    public static int GetSilverThresholdForChallenge(uint stuntnum, uint challengenum)
    {
        // Same selection as the bronze lookup, over the silver fields.
        int result = parsedStuntData[stuntnum].Nsilver;
        if (challengenum == 1) {
            result = parsedStuntData[stuntnum].Rsilver;
        }
        if (challengenum == 2) {
            result = parsedStuntData[stuntnum].Esilver;
        }
        if (challengenum == 3) {
            result = parsedStuntData[stuntnum].Psilver;
        }
        return result;
    }
    public static int GetGoldThresholdForChallenge(uint stuntnum, uint challengenum)
    {
        // Same selection again, over the gold fields.
        int result = parsedStuntData[stuntnum].Ngold;
        if (challengenum == 1) {
            result = parsedStuntData[stuntnum].Rgold;
        }
        if (challengenum == 2) {
            result = parsedStuntData[stuntnum].Egold;
        }
        if (challengenum == 3) {
            result = parsedStuntData[stuntnum].Pgold;
        }
        return result;
    }

    public static bool QuickCheckForBronzeTrophy(uint stuntnum, uint challengenum)
    {
        // The personal best is read per stunt and challenge, and -1 there means no score.
        int attempt = PlayerProgress.GetCurrentPersonalBest(stuntnum, challengenum);
        bool highisgood = false;
        // Only a stored value of exactly 1 selects higher-is-better here.
        if (GetHighIsGood ((int)stuntnum) == 1) {
            highisgood = true;
        }
        return HasBeatenBronze(stuntnum, challengenum, attempt, highisgood);
    }

    public static bool QuickCheckForSilverTrophy(uint stuntnum, uint challengenum)
    {
        int attempt = PlayerProgress.GetCurrentPersonalBest(stuntnum, challengenum);
        bool highisgood = false;
        if (GetHighIsGood ((int)stuntnum) == 1) {
            highisgood = true;
        }
        return HasBeatenSilver(stuntnum, challengenum, attempt, highisgood);
    }

    public static bool QuickCheckForGoldTrophy(uint stuntnum, uint challengenum)
    {
        int attempt = PlayerProgress.GetCurrentPersonalBest(stuntnum, challengenum);
        bool highisgood = false;
        if (GetHighIsGood ((int)stuntnum) == 1) {
            highisgood = true;
        }
        return HasBeatenGold(stuntnum, challengenum, attempt, highisgood);
    }

    // A method to query all trophies at once which is more efficient
    public static void QuickCheckForTrophies(uint stuntnum, uint challengenum, out bool bronze, out bool silver, out bool gold)
    {
        int attempt = PlayerProgress.GetCurrentPersonalBest(stuntnum, challengenum);
        // Any non-zero value counts as higher-is-better here, whereas the single-trophy checks
        // need exactly 1. The personal best is read once and shared by all three results.
        bool highisgood = (GetHighIsGood((int)stuntnum) == 0) ? false: true;
        gold = HasBeatenGold(stuntnum, challengenum, attempt, highisgood);
        silver = HasBeatenSilver(stuntnum, challengenum, attempt, highisgood);
        bronze = HasBeatenBronze(stuntnum, challengenum, attempt, highisgood);
    }

    public static bool HasBeatenBronze(uint stuntnum, uint challengenum, int attempt, bool highisgood)
    {
        int requiredscore = GetBronzeThresholdForChallenge(stuntnum, challengenum);
        if (highisgood)
        {
            // Higher-is-better: meeting the threshold counts, so a best of 1500 beats a threshold
            // of 1500.
            if (attempt >= requiredscore)
            {
                return true;
            }
        } 
        else 
        {
            // Lower-is-better, as for times: a best of 4400 against a threshold of 4550 passes.
            // The no-score value -1 is rejected first, because it would otherwise beat any
            // threshold of -1 or more.
            if (attempt != -1 && attempt <= requiredscore)
            {
                return true;
            }
        }
        return false;
    }

    public static bool HasBeatenSilver(uint stuntnum, uint challengenum, int attempt, bool highisgood)
    {
        int requiredscore = GetSilverThresholdForChallenge(stuntnum, challengenum);
        if (highisgood) {
            if (attempt >= requiredscore) {
                return true;
            }
        } else {
            // Same -1 exclusion as the bronze check, against the silver threshold.
            if (attempt != -1 && attempt <= requiredscore) {
                return true;
            }
        }
        return false;
    }

    public static bool HasBeatenGold(uint stuntnum, uint challengenum, int attempt, bool highisgood)
    {
        int requiredscore = GetGoldThresholdForChallenge(stuntnum, challengenum);
        if (highisgood) {
            if (attempt >= requiredscore) {
                return true;
            }
        } else {
            // Same -1 exclusion again, against the gold threshold.
            if (attempt != -1 && attempt <= requiredscore) {
                return true;
            }
        }
        return false;
    }

    public static int GetTotalNumberOfAvailableStunts()
    {
        //Works out how many stunts are available. 1 new stunt each week.
        string week = ConfigHandler.GetString("ThisIsWeek");
        int weekasnum;
        int.TryParse(week, out weekasnum);
        // A missing or non-numeric week leaves weekasnum at 0 through TryParse, giving 13, while
        // week "2" gives 15.
        int totalnumberofstunts = 13 + weekasnum;

        return totalnumberofstunts;
    }

    public static bool IsStuntOpen(uint stuntnum, uint challengenum)
    {
        // The everything-open flag set to 1 bypasses every check below.
        if (PlayerProgress.GetEverythingOpen() == 1) {
            return true;
        }

        // A later challenge needs a bronze on the previous challenge of the same stunt, so
        // challenge 2 of stunt 5 needs bronze at challenge 1 of stunt 5. The stunt-level checks
        // below still apply after this.
        if (challengenum > 0)
        {
            if (!QuickCheckForBronzeTrophy(stuntnum, challengenum - 1)) 
            {
                return false;
            }
        }

        // the challenge we want to check to determine whether a stunt is unlocked 
        uint restrictivechallenge = 3;

        // Stunts above 12 are gated by week. With bronze on stunt 3 at challenge 3, a stunt opens
        // when its week is not past the configured week. Failing that, bronze on stunt 0 at
        // challenge 3 opens only week-0 stunts. With neither, they match no chain branch and reach
        // the final false.
        if (stuntnum > 12)
        {
            if (QuickCheckForBronzeTrophy(3, restrictivechallenge))
            {
                string week = ConfigHandler.GetString("ThisIsWeek");
                int weekasnum;
                int.TryParse(week, out weekasnum);
                // A configured week of "3" opens stunts with weeks 0 to 3, and a missing or
                // non-numeric week parses to 0.
                if (parsedStuntData[stuntnum].stuntweek > weekasnum)
                {
                    return false;
                }
                return true;
            }

            if (QuickCheckForBronzeTrophy(0, restrictivechallenge))  // stage 1
            {
                if (parsedStuntData[stuntnum].stuntweek == 0)
                {
                    return true;
                }
                return false;
            }
        }
        // Stunts 0 to 12 form a fixed chain, each opening on a bronze at challenge 3 of the one
        // before. The order is 0, 4, 1, 7, 5, 9, 6, 3, and stunts 2, 8, 10, 11 and 12 all open
        // together after 3.
        if (stuntnum == 0) 
        {
            return true;
        }

        if (stuntnum == 4)
        {
            if (QuickCheckForBronzeTrophy(0, restrictivechallenge))
            {
                return true;
            }
        }
        else if (stuntnum == 1)
        {
            if (QuickCheckForBronzeTrophy(4, restrictivechallenge))
            {
                return true;
            }
        }
        else if (stuntnum == 7)
        {
            if (QuickCheckForBronzeTrophy(1, restrictivechallenge))
            {
                return true;
            }
        }
        else if (stuntnum == 5)
        {
            if (QuickCheckForBronzeTrophy(7, restrictivechallenge))
            {
                return true;
            }
        }
        else if (stuntnum == 9)
        {
            if (QuickCheckForBronzeTrophy(5, restrictivechallenge))
            {
                return true;
            }
        }
        else if (stuntnum == 6)
        {
            if (QuickCheckForBronzeTrophy(9, restrictivechallenge))
            {
                return true;
            }
        }
        else if (stuntnum == 3)
        {
            if (QuickCheckForBronzeTrophy(6, restrictivechallenge))
            {
                return true;
            }
        }
        else if (stuntnum == 2 || stuntnum == 8 || stuntnum == 10 || stuntnum == 11 || stuntnum == 12)
        {
            if (QuickCheckForBronzeTrophy(3, restrictivechallenge))
            {
                return true;
            }
        }

        return false;
    }

	public static string ConvertIntToDistanceString(int length)
	{
        // -1 is the no-score marker and is shown as the translated no-score text instead of a
        // number.
        if (length == -1) {
            if (SDM_noscoremess == string.Empty) {
                SDM_noscoremess = prefetchednoscoremess;
            }
            return SDM_noscoremess;
        }

        //Convert from centimetres to metres
        int wholePart = length / 100;
        // Splits a centimetre count into whole and remainder parts: 1234 gives 12 and 34, shown as
        // 12.34.
        int decPart = length - (wholePart * 100);
        string returnString = string.Empty + wholePart + ".";
        // Pads a single-digit remainder with a zero, so 1205 shows as 12.05 rather than 12.5.
        if(decPart >= 10)
        {
            returnString += decPart;
        }
        else
        {
            returnString = returnString + "0" + decPart;
        }
        // Copies the prefetched unit on first use. If PreParseTGStunts has not run yet, the copy
        // is empty, the check stays true and the copy is tried again next call.
        if (SDM_metresmess == string.Empty) {
            SDM_metresmess = prefetchedmetresmess;
        }
        returnString = returnString + " " + SDM_metresmess;
        return returnString;
	}

	public static string ConvertIntToTimeString(int length)
	{
        if (length == -1) {
            if (SDM_noscoremess == string.Empty) {
                SDM_noscoremess = prefetchednoscoremess;
            }
            return SDM_noscoremess;
        }

        //Convert from hundredths of a second to seconds
        int wholePart = length / 100;
        // Same layout as distances, in hundredths of a second: 6507 gives 65.07.
        int decPart = length - (wholePart * 100);
        string returnString = string.Empty + wholePart + ".";
        if (decPart >= 10)
        {
            returnString += decPart;
        }
        else
        {
            returnString = returnString + "0" + decPart;
        }
        if (SDM_secondsmess == string.Empty) {
            SDM_secondsmess = prefetchedsecondsmess;
        }
        returnString = returnString + " " + SDM_secondsmess;
        return returnString;
	}

	public static string ConvertIntToPointsString(int points)
	{
        if (points == -1) {
            if (SDM_noscoremess == string.Empty) {
                SDM_noscoremess = prefetchednoscoremess;
            }
            return SDM_noscoremess;
        }

        // Points are shown as the plain integer followed by a space and the translated unit word.
        string returnString = string.Empty + points;
        if (SDM_pointsmess == string.Empty) {
            SDM_pointsmess = prefetchedpointsmess;
        }
        returnString = returnString + " " + SDM_pointsmess;
        return returnString;
	}

	public static string ConvertIntToViewersString(int viewers)
	{
        if (viewers == -1) {
            if (SDM_noscoremess == string.Empty) {
                SDM_noscoremess = prefetchednoscoremess;
            }
            return SDM_noscoremess;
        }
        // Viewers use the same plain layout with their own unit word.
        string returnString = string.Empty + viewers;
        if (SDM_viewersmess == string.Empty) {
            SDM_viewersmess = prefetchedviewersmess;
        }
        returnString = returnString + " " + SDM_viewersmess;
        return returnString;
	}

	public static string GetBronzeThresholdString(uint stuntnum, uint challengenum)
	{
        // Formats the threshold in the unit chosen by the stunt's measure.
        return ConvertRecordToString(GetBronzeThresholdForChallenge(stuntnum, challengenum), stuntnum);
	}

	public static string GetSilverThresholdString(uint stuntnum, uint challengenum)
	{
        return ConvertRecordToString(GetSilverThresholdForChallenge(stuntnum, challengenum), stuntnum);
	}

	public static string GetGoldThresholdString(uint stuntnum, uint challengenum)
	{
        return ConvertRecordToString(GetGoldThresholdForChallenge(stuntnum, challengenum), stuntnum);
	}

	public static string ConvertRecordToString(int record, uint stuntnum)
	{
		// Only time and points are tested here, and any other measure value falls to the distance
		// formatter.
		if (GetStuntMeasure((int)stuntnum) == Stunt.Measure.time)
		{
			return ConvertIntToTimeString(record);
		}
		else if (GetStuntMeasure((int)stuntnum) == Stunt.Measure.points)
		{
			return ConvertIntToPointsString(record);
		}
		else
		{
            return ConvertIntToDistanceString(record);
		}
	}

    public static uint FindStuntNumberFromScenarioName(string scenarioname)
    {
        // Scans all 80 slots in order and returns the first exact match. With no match it returns
        // 0, the same as a match on stunt 0.
        for(uint i = 0 ; i < 80; i++)
        {
            if(scenarioname == parsedStuntData[i].stuntscenename)
            {
                return i;
            }
        }
        return 0;
    }
    
    public static string GetTargetString()
    {
        // The label is chosen first. Outside goal play it follows selectedChallenge 0 to 3 (stage
        // 1, 2, 3, pro), and goal play uses the challenge label. A selectedChallenge outside 0 to
        // 3 keeps whatever label the last call left in the shared field.
        if(!Game.comp.IsPlayingGoal())
        {
            if(Game.comp.selectedChallenge == 0)
            {
                SDM_targetcolonmess = prefetchedstage1targetcolonmess;
            }
            if(Game.comp.selectedChallenge == 1)
            {
                SDM_targetcolonmess = prefetchedstage2targetcolonmess;
            }
            if(Game.comp.selectedChallenge == 2)
            {
                SDM_targetcolonmess = prefetchedstage3targetcolonmess;
            }
            if(Game.comp.selectedChallenge == 3)
            {
                SDM_targetcolonmess = prefetchedprostagetargetcolonmess;
            }
        }
        else
        {
            SDM_targetcolonmess = prefetchedchallengetargetcolonmess;
        }

        // Checked after the branch above, so friend challenge play uses the challenge label even
        // when no goal is being played.
        if (Game.comp.IsPlayingFC()) {
            SDM_targetcolonmess = prefetchedchallengetargetcolonmess;
        }

        string tempstring = SDM_targetcolonmess;
        // Goal play returns here with the goal's own success criteria, formatted by the goal's
        // measure. A measure that matches none of the three leaves the value text empty.
        if (Game.comp.IsPlayingGoal())
        {
            int theGoal = Game.comp.selectedGoal;
            string str = string.Empty;
            Stunt.Measure stm = Goals.GetMeasure(theGoal);
            if (stm == Stunt.Measure.distance)
            {
                str = StuntDataManager.ConvertIntToDistanceString(Goals.GetSuccessCriteria(theGoal));
            }
            if (stm == Stunt.Measure.time)
            {
                str = StuntDataManager.ConvertIntToTimeString(Goals.GetSuccessCriteria(theGoal));
            }
            if (stm == Stunt.Measure.points)
            {
                str = StuntDataManager.ConvertIntToPointsString(Goals.GetSuccessCriteria(theGoal));
            }
            tempstring = tempstring + ": " + str;
            return tempstring;
        }
        
        bool highisgood;
        if (StuntDataManager.GetHighIsGood((int)Game.comp.selectedStunt) == 1)
        {
            highisgood = true;
        }
        else
        {
            highisgood = false;
        }

        Stunt.Measure stm2 = StuntDataManager.GetStuntMeasure((int)Game.comp.selectedStunt);
        // The target uses the selected stunt's own thresholds and the player's best on the
        // selected challenge.
        int attempt = PlayerProgress.GetCurrentPersonalBest(Game.comp.selectedStunt, Game.comp.selectedChallenge);
        bool beatenbronz1 = StuntDataManager.HasBeatenBronze(Game.comp.selectedStunt, Game.comp.selectedChallenge, attempt, highisgood);
        bool beatensilv1 = StuntDataManager.HasBeatenSilver(Game.comp.selectedStunt, Game.comp.selectedChallenge, attempt, highisgood);
        bool beatengold1 = StuntDataManager.HasBeatenGold(Game.comp.selectedStunt, Game.comp.selectedChallenge, attempt, highisgood);
        int bronz1 = StuntDataManager.GetBronzeThresholdForChallenge(Game.comp.selectedStunt, Game.comp.selectedChallenge);
        int silv1 = StuntDataManager.GetSilverThresholdForChallenge(Game.comp.selectedStunt, Game.comp.selectedChallenge);
        int gold1 = StuntDataManager.GetGoldThresholdForChallenge(Game.comp.selectedStunt, Game.comp.selectedChallenge);
        // The target is the next trophy not yet reached: bronze first, silver once bronze is
        // beaten, gold once silver is, and the player's own best once gold is too. For example,
        // with lower-is-better thresholds 5000, 4500 and 4000 and a best of 4600, bronze is beaten
        // and silver is not, so the target is 4500.
        int targetscore = bronz1;
        if (beatenbronz1) {
            targetscore = silv1;
            if (beatensilv1) {
                targetscore = gold1;
                if (beatengold1) {
                    targetscore = attempt;
                }
            }
        }
        // In friend challenge play the threshold from FriendChallengesMenuPage replaces the trophy
        // target worked out above.
        if (Game.comp.IsPlayingFC())
        {
            targetscore = FriendChallengesMenuPage.GetFCThreshold();
        }

        string str2 = string.Empty;
        if (stm2 == Stunt.Measure.distance)
        {
            str2 = StuntDataManager.ConvertIntToDistanceString(targetscore);
        }
        if (stm2 == Stunt.Measure.time)
        {
            str2 = StuntDataManager.ConvertIntToTimeString(targetscore);
        }
        if (stm2 == Stunt.Measure.points)
        {
            str2 = StuntDataManager.ConvertIntToPointsString(targetscore);
        }

        tempstring = tempstring + ": " + str2;
        
        // When friend challenge play does not lock the garage, the whole built string is replaced
        // by one translated message.
        if (Game.comp.IsPlayingFC() && !Game.comp.LockGarageInFC())
        {
            tempstring = TextHandler.GetString("settargetMess");
        }

        return tempstring;
    }

    public static string GetLastPlayResultString(uint stunt)
    {
        // The last result is formatted by the given stunt's measure. A measure outside the three
        // cases returns an empty string, and -1 shows as the no-score text.
        int lastPlayResult = PlayerProgress.GetLastPlayResult();

        string retStr = string.Empty;
        Stunt.Measure st = StuntDataManager.GetStuntMeasure((int)stunt);
        switch (st)
        {
            case Stunt.Measure.distance:
                retStr = ConvertIntToDistanceString(lastPlayResult);
                break;

            case Stunt.Measure.time:
                retStr = ConvertIntToTimeString(lastPlayResult);
                break;

            case Stunt.Measure.points:
                retStr = ConvertIntToPointsString(lastPlayResult);
                break;
        }
        return retStr;
    }

    public static string GetCurrentPersonalBestString(uint stunt, uint challenge)
    {
        // Formatted the same way as the last result, so a stunt never scored on this challenge
        // shows the no-score text.
        int PB = PlayerProgress.GetCurrentPersonalBest(stunt, challenge);

        string retStr = string.Empty;
        Stunt.Measure st = StuntDataManager.GetStuntMeasure((int)stunt);
        switch (st)
        {
            case Stunt.Measure.distance:
                retStr = ConvertIntToDistanceString(PB);
                break;

            case Stunt.Measure.time:
                retStr = ConvertIntToTimeString(PB);
                break;

            case Stunt.Measure.points:
                retStr = ConvertIntToPointsString(PB);
                break;
        }
        return retStr;
    }

    public static string GetLongestJumpString()
    {
        string gljString = string.Empty;
        // Starts at 0, so -1 no-score bests never win. With no long jump scored, the result is
        // 0.00 followed by the metres text.
        int glj = 0;
        int totalnumberofstunts = StuntDataManager.GetTotalNumberOfStunts();
        for (int i = 0; i < totalnumberofstunts; i++)
        {
            if (parsedStuntData[i].stunttype == Stunt.StuntType.LongJump)
            {
                // All four challenges, 0 to 3, of each long jump stunt are compared.
                for (int k = 0; k < 4; k++)
                {
                    int attempt = PlayerProgress.GetCurrentPersonalBest((uint)i, (uint)k);
                    if (attempt > glj)
                    {
                        glj = attempt;
                    }
                }
            }
        }
        gljString = ConvertIntToDistanceString(glj);
        return gljString;
    }

    public static string GetHighestJumpString()
    {
        string gljString = string.Empty;
        // Same search as GetLongestJumpString, over HighJump stunts, and still shown as a
        // distance.
        int glj = 0;
        int totalnumberofstunts = StuntDataManager.GetTotalNumberOfStunts();
        for (int i = 0; i < totalnumberofstunts; i++)
        {
            if (parsedStuntData[i].stunttype == Stunt.StuntType.HighJump)
            {
                for (int k = 0; k < 4; k++)
                {
                    int attempt = PlayerProgress.GetCurrentPersonalBest((uint)i, (uint)k);
                    if (attempt > glj)
                    {
                        glj = attempt;
                    }
                }
            }
        }
        gljString = ConvertIntToDistanceString(glj);
        return gljString;
    }

    public static string GetViewerAppealRecord()
    {
        string gljString = string.Empty;
        int glj = 0;
        int totalnumberofstunts = StuntDataManager.GetTotalNumberOfStunts();
        for (int i = 0; i < totalnumberofstunts; i++)
        {
            // Viewer appeal bests are kept per stunt with no challenge. The result is a bare
            // number without the viewers text.
            int attempt = PlayerProgress.GetCurrentViewerAppealPersonalBest((uint)i);
            if (attempt > glj)
            {
                glj = attempt;
            }
        }
        gljString = string.Empty + glj;
        return gljString;
    }

    public static string GetBestQuickPlayStuntName()
    {
        string returnStr = string.Empty;
        int stuntAndStage = StuntDataManager.GetBestQuickPlayStuntIdentifier();
        // Undoes the packing from GetBestQuickPlayStuntIdentifier: the mask keeps the stunt and
        // the division gives the stage.
        int sta = stuntAndStage & 65535;
        int stage = stuntAndStage / 65536;
        returnStr = "STUNTNUM="+sta+" CHALLNUM="+stage;
        returnStr = StuntDataManager.GetStuntName(sta);
        returnStr += " : ";
        // Stages 0 to 3 map to the stage 1, 2, 3 and pro labels, then the name and label are
        // upper-cased together.
        if(stage == 0)
        {
			returnStr += TextHandler.GetString("stage1Mess");
        }
        if(stage == 1)
        {
			returnStr += TextHandler.GetString("stage2Mess");
        }
        if(stage == 2)
        {
			returnStr += TextHandler.GetString("stage3Mess");
        }
        if(stage == 3)
        {
			returnStr += TextHandler.GetString("stageProMess");
        }
        returnStr = returnStr.ToUpper();
        return returnStr;
    }

    public static void GetBestQuickPlayStuntAndStage(out int stunt, out int stage)
    {
        int stuntAndStage = StuntDataManager.GetBestQuickPlayStuntIdentifier();
        // Same unpacking as GetBestQuickPlayStuntName, returned as two values.
        stunt = stuntAndStage & 65535;
        stage = stuntAndStage / 65536;
    }

    public static int GetBestQuickPlayStuntIdentifier()
    {
        // Copied functionality from FStuntShuntChangeLabel.OnIndexChanged
        int mylstunt = -1;
        int mylchallenge = 0;
        bool silverfound = false;
        bool goldfound = false;

        // Scans open, bought stunts from the highest number down, so a lower-numbered stunt seen
        // later replaces an earlier pick in the same tier. The tiers, in priority order, are a
        // missing bronze, then a missing gold, then all gold at challenge 3. Within a tier the
        // lowest-numbered stunt wins, at its lowest qualifying challenge.
        for (int y = StuntDataManager.GetTotalNumberOfStunts()-1; y >= 0; y--)
        {
            //If it's unlocked...
            if (StuntDataManager.IsStuntOpen((uint)y, 0) && PlayerProgress.GetHasPlayerBoughtStunt((uint)y) == 1)
            {
	            int tempsilverfound = 0;

                // Counting u down keeps the last match, which is the lowest challenge lacking
                // bronze. silverfound stays set, so later stunts can only replace this pick with
                // another missing bronze.
                for (int u = 3; u >= 0; u--)
                {
                    if (!StuntDataManager.QuickCheckForBronzeTrophy((uint)y, (uint)u))
                    {
                        mylstunt = y;
                        mylchallenge = u;
                        silverfound = true;
                        tempsilverfound = 1;
                    }
                }
                if (!silverfound)
                {
                    if (tempsilverfound == 0)
                    {
                        // Reached only while no stunt has lacked a bronze. The lowest challenge
                        // lacking gold is kept, and goldfound stops fully golden stunts from
                        // replacing that pick.
                        for (int u = 3; u >= 0; u--)
                        {
                            if (!StuntDataManager.QuickCheckForGoldTrophy((uint)y, (uint)u))
                            {
                                mylstunt = y;
                                mylchallenge = u;
                                tempsilverfound = 1;
                                goldfound = true;
                            }
                        }
                    }
                    // A stunt with every challenge at gold, seen before any gap was found, becomes
                    // the pick at challenge 3, and a lower-numbered such stunt replaces it.
                    if (tempsilverfound == 0 && goldfound == false)
                    {
                        mylstunt = y;
                        mylchallenge = 3;
                    }
                }
            }
        }
        // When no stunt is both open and bought, the result falls back to stunt 0, stage 0.
        if (mylstunt == -1)
        {
            mylstunt = 0;
            mylchallenge = 0;
        }

        // Packs the stunt into the low 16 bits and the challenge above them: stunt 5 at challenge
        // 2 gives 5 + 2 * 65536 = 131077.
        return mylstunt + mylchallenge * 65536;
    }

    public static bool IsThereAFreshStunt()
    {
        bool freshStunt = false;
        // Copied functionality from FStuntShuntChangeLabel.OnIndexChanged

        bool deadbool;
        bool silverfound;
        // A true first out-value from PlayerProgress ends the search with false before any stunt
        // is examined.
        PlayerProgress.SetStuntandChallengeLocked(out deadbool, out silverfound);
        if (deadbool)
        {
            return false;
        }

        for (int y = StuntDataManager.GetTotalNumberOfStunts()-1; y >= 0; y--)
        {
            //If it's unlocked...
            if (StuntDataManager.IsStuntOpen((uint)y, 0) && PlayerProgress.GetHasPlayerBoughtStunt((uint)y) == 1)
            {
                // Becomes true once any open, bought stunt lacks bronze on any of challenges 0 to
                // 3.
                for (int u = 3; u >= 0; u--)
                {
                    if (!StuntDataManager.QuickCheckForBronzeTrophy((uint)y, (uint)u))
                    {
                        freshStunt = true;
                    }
                }
            }
        }
        return freshStunt;
    }

    public static int WhichGripToUse()
    {
        int theGrip = PartDataSet.DRY_GRIP;
        // Goals always get dry grip, whatever the selected stunt's scene.
        if (Game.comp.IsPlayingGoal())
        {
            // all challenges are on dry grip
            return theGrip;
        }

        string scenename = StuntDataManager.GetScene((int)Game.comp.selectedStunt);
                
        // Scene names must match exactly. These five get ice grip and all others keep dry grip.
        if (scenename == "MoscowStopTest")
        {
            theGrip = PartDataSet.ICE_GRIP;
        }
        if (scenename == "MoscowTT")
        {
            theGrip = PartDataSet.ICE_GRIP;
        }
        if (scenename == "MoscowIceHockey")
        {
            theGrip = PartDataSet.ICE_GRIP;
        }
        if (scenename == "MoscowGates")
        {
            theGrip = PartDataSet.ICE_GRIP;
        }
        if (scenename == "Farm_Collect")
        {
            theGrip = PartDataSet.ICE_GRIP;
        }
        return theGrip;
    }

	public static bool DoesThisStuntNumberExist(int num)
	{
		int numberOfStunts = GetTotalNumberOfStunts();
		// Valid indices end one below the stunt count.
		if (num >= numberOfStunts)
			return false;
		return true;
	}
}
