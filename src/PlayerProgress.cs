using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// The player's profile. It lives in static fields, is read from PlayerPrefs on first use (or
/// by Load), and is written back group by group: each change marks its SaveFlags group in a
/// dirty mask, and SetNeedToSave writes every marked group and saves PlayerPrefs at once. The
/// play statistics (distance, time, top speed) change every physics step, so they only mark
/// their group and go out with the next save.
/// Scores are ints as StuntDataManager formats them (-1 = no score yet). Stunts are 0..79, stages
/// 0..3, goals and viewer rewards 0..49, vehicle classes 0..2.
/// </summary>
public static class PlayerProgress
{
	public static class SaveFlags
	{
		public const int Settings = 1;
		public const int Currency = 2;
		public const int Progress = 4;
		public const int Parts = 8;
		public const int Wheel = 16;
		public const int StuntCar = 32;
		public const int Misc = 64;
		public const int Stats = 128;
		public const int All = 65535;
	}

	public enum PreviousGameType
	{
		BOOTUP,
		FRONTEND,
		STUNT,
		GOAL,
		RANDOMGOAL
	}

	const int MaxStunts = 80;
	const int NumStages = 4;
	const int MaxGoals = 50;
	const int MaxViewerRewards = 50;
	const int NumClasses = 3;
	const int UnlimitedPermits = 1000000;
	const int MaxRacePermits = 5;
	const int TimeGapForPermitsMs = 300000;
	const int NumTips = 7;
	// The upgrade lesson runs on the first stunt's expert stage.
	const uint UpgradeLessonStunt = 0;
	const uint UpgradeLessonStage = 2;
	const string Prefix = "PP.";

	/// A saved int: PlayerPrefs key, save group and the value a new player starts with.
	class Value
	{
		public string key;
		public int group;
		public int start;
		public int value;
	}

	/// A saved list of ints, kept as one comma-separated PlayerPrefs string.
	class Table
	{
		public string key;
		public int group;
		public int start;
		public int[] data;
	}

	static List<Value> m_Values = new List<Value>();
	static List<Table> m_Tables = new List<Table>();

	static Value m_Coins = V("Coins", SaveFlags.Currency, 500);
	static Value m_Dollars = V("Dollars", SaveFlags.Currency, 5);
	static Value m_Permits = V("Permits", SaveFlags.Currency, MaxRacePermits);
	static Value m_TimeForNextPermit = V("NextPermit", SaveFlags.Currency, 0);
	static Value m_PermitsUsed = V("PermitsUsed", SaveFlags.Currency, 0);
	static Value m_HireTheStig = V("HireTheStig", SaveFlags.Currency, 0);
	static Value m_StigDouble = V("StigDouble", SaveFlags.Currency, 0);
	static Value m_XP = V("XP", SaveFlags.Progress, 0);
	static Value m_Viewers = V("Viewers", SaveFlags.Progress, 0);
	static Value m_StuntsCompleted = V("StuntsCompleted", SaveFlags.Progress, 0);
	static Value m_StuntsToday = V("StuntsToday", SaveFlags.Progress, 0);
	static Value m_EverythingOpen = V("EverythingOpen", SaveFlags.Progress, 0);
	static Value m_FreeSpins = V("FreeSpins", SaveFlags.Wheel, 0);
	static Value m_PaidForASpin = V("PaidForASpin", SaveFlags.Wheel, 0);
	static Value m_SeenSpinTheWheel = V("SeenSpinTheWheel", SaveFlags.Wheel, 0);
	static Value m_Tokens = V("Tokens", SaveFlags.Wheel, 0);
	static Value m_PrizeOn = V("PrizeOn", SaveFlags.Wheel, 0);
	static Value m_PermitLesson = V("PermitLesson", SaveFlags.Misc, 0);
	static Value m_Tip = V("Tip", SaveFlags.Misc, 0);
	static Value m_NoMoreRateThisApp = V("NoMoreRateThisApp", SaveFlags.Misc, 0);
	static Value m_HardAd = V("HardAd", SaveFlags.Misc, 0);
	static Value m_StigRewardsNumber = V("StigRewardsNumber", SaveFlags.Misc, 0);
	static Value m_StigRewardsScreenOn = V("StigRewardsScreenOn", SaveFlags.Misc, 0);
	static Value m_StigRewardsDismissed = V("StigRewardsDismissed", SaveFlags.Misc, 0);
	static Value m_RecruitmentRewards = V("RecruitmentRewards", SaveFlags.Misc, 0);
	static Value m_TodaysDayNum = V("TodaysDayNum", SaveFlags.Misc, 0);
	static Value m_LastPlayDate = V("LastPlayDate", SaveFlags.Misc, 0);
	static Value m_DrawAttention = V("DrawAttention", SaveFlags.Misc, 0);
	static Value m_Distance = V("Distance", SaveFlags.Stats, 0);
	static Value m_TimeInGame = V("TimeInGame", SaveFlags.Stats, 0);
	static Value m_TopSpeed = V("TopSpeed", SaveFlags.Stats, 0);

	static int[] m_BoughtStunt = T("BoughtStunt", SaveFlags.Progress, 0, MaxStunts);
	static int[] m_Best = T("Best", SaveFlags.Progress, -1, MaxStunts * NumStages);
	static int[] m_ViewerAppealBest = T("ViewerAppealBest", SaveFlags.Progress, 0, MaxStunts);
	static int[] m_BeatenGoal = T("BeatenGoal", SaveFlags.Progress, 0, MaxGoals);
	static int[] m_ViewerReward = T("ViewerReward", SaveFlags.Progress, 0, MaxViewerRewards);
	static int[] m_PerformancePosts = T("PerformancePosts", SaveFlags.Misc, 0, MaxStunts);
	static int[] m_ViewerAppealPosts = T("ViewerAppealPosts", SaveFlags.Misc, 0, MaxStunts);

	// Owned car parts: id -> level. Index 0 of every class and type is owned from the start.
	static Dictionary<string, int> m_Parts = new Dictionary<string, int>();

	// The garage selection, [vehicle class, stunt] -> part index, saved per stunt (StuntCar).
	public static int[,] WhichChassisSelected = new int[NumClasses, MaxStunts];
	public static int[,] WhichEngineSelected = new int[NumClasses, MaxStunts];
	public static int[,] WhichGearboxSelected = new int[NumClasses, MaxStunts];
	public static int[,] WhichTyresSelected = new int[NumClasses, MaxStunts];
	public static int[,] WhichBrakesSelected = new int[NumClasses, MaxStunts];
	public static int[,] WhichRoofSelected = new int[NumClasses, MaxStunts];
	public static int[,] WhichFrontSelected = new int[NumClasses, MaxStunts];
	public static int[,] WhichRearSelected = new int[NumClasses, MaxStunts];
	public static int[,] WhichSidesSelected = new int[NumClasses, MaxStunts];
	// In CarPartData.carpartType order.
	static int[][,] m_Selections = { WhichChassisSelected, WhichEngineSelected, WhichGearboxSelected, WhichTyresSelected,
		WhichBrakesSelected, WhichRoofSelected, WhichFrontSelected, WhichRearSelected, WhichSidesSelected };

	// The car the garage last built (not saved): special types of roof, sides, front and rear.
	public static CarPartData.specialType[] m_SpecialType = new CarPartData.specialType[4];
	public static int[] m_SpecialTypeControlVar = new int[4];
	public static int m_powerfromGarage;
	public static int m_dragfromGarage;
	public static int m_brakesfromGarage;
	public static int m_drygripfromGarage;
	public static int m_wetgripfromGarage;
	public static int m_icegripfromGarage;
	public static int m_frontweightfromGarage;
	public static int m_backweightfromGarage;
	public static int m_viewerappealfromGarage;

	// This session only.
	public static bool newxplevelJustReached;
	public static int LastViewerRewardGiven = -1;
	public static int ratethisapptimer;
	public static int m_laststuntplayed = -1;
	public static int m_laststuntfailcount;
	public static int m_lastgoalplayed = -1;
	public static int m_lastgoalfailcount;
	public static PreviousGameType m_previousgametype = PreviousGameType.BOOTUP;

	static int m_LastStuntFailedChallenge = -1;
	static int m_LastPlayResult = -1;
	static int m_LastPlayViewerAppealResult;
	static int m_LastXPPointsReward;
	static int m_LastGoldNutsReward;
	static int m_LastPermitsReward;
	static int m_LastStigDollarsReward;
	static int m_LastFreeSpinsReward;
	static bool m_LastXPRewardRaisedLevel;
	static bool m_ForceQuit;
	static int m_NeedToSave;

	static PlayerProgress()
	{
		RateThisApp.onRateNowOk += delegate { Set(m_NoMoreRateThisApp, 1); };
		Load();
	}

	static Value V(string key, int group, int start)
	{
		Value v = new Value { key = Prefix + key, group = group, start = start, value = start };
		m_Values.Add(v);
		return v;
	}

	static int[] T(string key, int group, int start, int length)
	{
		Table t = new Table { key = Prefix + key, group = group, start = start, data = new int[length] };
		m_Tables.Add(t);
		Fill(t);
		return t.data;
	}

	static void Fill(Table t)
	{
		for (int i = 0; i < t.data.Length; i++)
		{
			t.data[i] = t.start;
		}
	}

	static void Set(Value v, int value)
	{
		v.value = value;
		if (v.group == SaveFlags.Stats)
		{
			m_NeedToSave |= v.group;
		}
		else
		{
			SetNeedToSave(v.group);
		}
	}

	static void SetIn(int[] table, int index, int value, int group)
	{
		if (index >= 0 && index < table.Length)
		{
			table[index] = value;
			SetNeedToSave(group);
		}
	}

	static int GetIn(int[] table, int index)
	{
		return (index >= 0 && index < table.Length) ? table[index] : 0;
	}

	/// Save and load

	/// <summary>
	/// Rereads the whole profile from PlayerPrefs (a new player gets InitialisePlayerProgress) and
	/// hands the saved settings to Settings.comp.
	/// </summary>
	public static void Load()
	{
		if (!PlayerPrefs.HasKey(Prefix + "Version"))
		{
			InitialisePlayerProgress();
			SetNeedToSave(SaveFlags.All);
			return;
		}
		foreach (Value v in m_Values)
		{
			v.value = PlayerPrefs.HasKey(v.key) ? PlayerPrefs.GetInt(v.key) : v.start;
		}
		foreach (Table t in m_Tables)
		{
			Fill(t);
			ReadInts(t.key, (i, n) => { if (i < t.data.Length) t.data[i] = n; });
		}
		m_Parts.Clear();
		string parts = PlayerPrefs.HasKey(Prefix + "Parts") ? PlayerPrefs.GetString(Prefix + "Parts") : string.Empty;
		foreach (string entry in parts.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
		{
			string[] pair = entry.Split(':');
			int level;
			if (pair.Length == 2 && int.TryParse(pair[1], out level))
			{
				m_Parts[pair[0]] = level;
			}
		}
		for (int stunt = 0; stunt < MaxStunts; stunt++)
		{
			// 27 numbers per stunt: class by class, the nine part types in carpartType order.
			ReadInts(Prefix + "Car." + stunt, (i, n) => { if (i < NumClasses * 9) m_Selections[i % 9][i / 9, stunt] = n; });
		}
		if (Settings.comp != null && PlayerPrefs.HasKey(Prefix + "ControlType"))
		{
			Settings.comp.controlType = (Settings.ControlType)PlayerPrefs.GetInt(Prefix + "ControlType");
			Settings.comp.accelerometerSensitivity = PlayerPrefs.GetFloat(Prefix + "TiltSensitivity");
			Settings.comp.touchSensitivity = PlayerPrefs.GetFloat(Prefix + "TouchSensitivity");
			Settings.comp.musicVolume = PlayerPrefs.GetFloat(Prefix + "MusicVolume");
			Settings.comp.sfxVolume = PlayerPrefs.GetFloat(Prefix + "SfxVolume");
		}
		m_NeedToSave = 0;
	}

	static void ReadInts(string key, Action<int, int> store)
	{
		if (!PlayerPrefs.HasKey(key))
		{
			return;
		}
		string[] cells = PlayerPrefs.GetString(key).Split(',');
		for (int i = 0; i < cells.Length; i++)
		{
			int n;
			if (int.TryParse(cells[i], out n))
			{
				store(i, n);
			}
		}
	}

	/// <summary>
	/// Marks the groups in mask (SaveFlags) and writes every marked group to PlayerPrefs now.
	/// </summary>
	public static void SetNeedToSave(int mask)
	{
		m_NeedToSave |= mask;
		int dirty = m_NeedToSave;
		m_NeedToSave = 0;
		foreach (Value v in m_Values)
		{
			if ((v.group & dirty) != 0)
			{
				PlayerPrefs.SetInt(v.key, v.value);
			}
		}
		foreach (Table t in m_Tables)
		{
			if ((t.group & dirty) != 0)
			{
				PlayerPrefs.SetString(t.key, string.Join(",", t.data));
			}
		}
		if ((dirty & SaveFlags.Parts) != 0)
		{
			List<string> parts = new List<string>();
			foreach (KeyValuePair<string, int> part in m_Parts)
			{
				parts.Add(part.Key + ":" + part.Value);
			}
			PlayerPrefs.SetString(Prefix + "Parts", string.Join(",", parts.ToArray()));
		}
		if ((dirty & SaveFlags.StuntCar) != 0)
		{
			for (int stunt = 0; stunt < MaxStunts; stunt++)
			{
				SaveStuntCar(stunt);
			}
		}
		if ((dirty & SaveFlags.Settings) != 0 && Settings.comp != null)
		{
			PlayerPrefs.SetInt(Prefix + "ControlType", (int)Settings.comp.controlType);
			PlayerPrefs.SetFloat(Prefix + "TiltSensitivity", Settings.comp.accelerometerSensitivity);
			PlayerPrefs.SetFloat(Prefix + "TouchSensitivity", Settings.comp.touchSensitivity);
			PlayerPrefs.SetFloat(Prefix + "MusicVolume", Settings.comp.musicVolume);
			PlayerPrefs.SetFloat(Prefix + "SfxVolume", Settings.comp.sfxVolume);
		}
		PlayerPrefs.SetInt(Prefix + "Version", 1);
		PlayerPrefs.Save();
	}

	static void SaveStuntCar(int stunt)
	{
		int[] car = new int[NumClasses * 9];
		for (int i = 0; i < car.Length; i++)
		{
			car[i] = m_Selections[i % 9][i / 9, stunt];
		}
		PlayerPrefs.SetString(Prefix + "Car." + stunt, string.Join(",", car));
	}

	/// <summary>
	/// Saves the garage selection of one stunt (the garage calls it after SetNeedToSave(32)).
	/// </summary>
	public static void SetStuntToSave(int stunt)
	{
		if (stunt >= 0 && stunt < MaxStunts)
		{
			SaveStuntCar(stunt);
			PlayerPrefs.Save();
		}
	}

	/// <summary>
	/// Resets the profile to what a new player gets: some nuts and dollars, full permits, XP level
	/// 1 (0 here), stunt 0 bought, no scores, the index-0 part of every type owned and fitted, and
	/// default settings. Nothing is written until SetNeedToSave.
	/// </summary>
	public static void InitialisePlayerProgress()
	{
		foreach (Value v in m_Values)
		{
			v.value = v.start;
		}
		foreach (Table t in m_Tables)
		{
			Fill(t);
		}
		m_BoughtStunt[0] = 1;
		m_Parts.Clear();
		foreach (int[,] selection in m_Selections)
		{
			Array.Clear(selection, 0, selection.Length);
		}
		if (Settings.comp != null)
		{
			Settings.comp.controlType = Settings.DefaultControlType;
			Settings.comp.accelerometerSensitivity = Settings.DefaultAccelerometerSensitivity;
			Settings.comp.touchSensitivity = Settings.DefaultTouchSensitivity;
			Settings.comp.musicVolume = Settings.DefaultMusicVolume;
			Settings.comp.sfxVolume = Settings.DefaultSfxVolume;
		}
		newxplevelJustReached = false;
		LastViewerRewardGiven = -1;
		m_laststuntplayed = m_lastgoalplayed = m_LastStuntFailedChallenge = -1;
		m_laststuntfailcount = m_lastgoalfailcount = 0;
		m_LastPlayResult = -1;
		m_LastPlayViewerAppealResult = 0;
		m_LastXPRewardRaisedLevel = false;
	}

	/// Currency and permits

	public static int GetStigCoins() { return m_Coins.value; }
	public static void SetStigCoins(int coins) { Set(m_Coins, coins); }
	public static void IncreaseStigCoins(int coins) { Set(m_Coins, m_Coins.value + coins); }

	public static int GetStigDollars() { return m_Dollars.value; }
	public static void SetStigDollars(int dollars) { Set(m_Dollars, dollars); }
	public static void IncreaseStigDollars(int dollars) { Set(m_Dollars, m_Dollars.value + dollars); }

	public static int GetRacePermits() { return m_Permits.value; }

	/// <summary>
	/// A lower count counts the difference as permits used, unless permits were unlimited.
	/// </summary>
	public static void SetRacePermits(int permits)
	{
		int old = m_Permits.value;
		if (permits < old && old < UnlimitedPermits)
		{
			m_PermitsUsed.value += old - permits;
		}
		if (old >= MaxRacePermits && permits < MaxRacePermits)
		{
			// The timer stands still while the permits are full: the next one comes a whole gap
			// after the first is spent (seconds since the start of the year, as PermitTimer counts).
			System.DateTime now = System.DateTime.Now;
			int timeNow = now.DayOfYear * 24 * 60 * 60 + (int)now.TimeOfDay.TotalSeconds;
			Set(m_TimeForNextPermit, timeNow + TimeGapForPermitsMs / 1000);
		}
		Set(m_Permits, permits);
	}

	public static void IncreaseRacePermits(int permits) { SetRacePermits(m_Permits.value + permits); }
	public static int GetTotalRacePermitsUsed() { return m_PermitsUsed.value; }

	/// <summary>
	/// PermitTimer refills up to this many permits.
	/// </summary>
	public static int GetMaxRacePermits() { return MaxRacePermits; }

	/// <summary>
	/// Milliseconds between two free permits.
	/// </summary>
	public static int GetTimeGapForPermits() { return TimeGapForPermitsMs; }

	// In PermitTimer's seconds-of-the-year clock.
	public static int GetTimeForNextPermit() { return m_TimeForNextPermit.value; }
	public static void SetTimeForNextPermit(int time) { Set(m_TimeForNextPermit, time); }

	/// <summary>
	/// Every play of a stunt or goal costs a permit, except with unlimited permits (1,000,000 or
	/// more, from the store).
	/// </summary>
	public static bool IsPermitNeeded(uint stunt, uint challenge)
	{
		return m_Permits.value < UnlimitedPermits;
	}

	/// <summary>
	/// The get-more popup offers free permits while the fourth or sixth permits lesson is
	/// running.
	/// </summary>
	public static bool IsThereAFreeOptionToAcquirePermits()
	{
		return m_PermitLesson.value == 4 || m_PermitLesson.value == 7;
	}

	/// Level passes

	public static int GetHireTheStigCount() { return m_HireTheStig.value; }
	public static void SetHireTheStigCount(int count) { Set(m_HireTheStig, count); }

	/// <summary>
	/// A pass only makes sense while the target is not yet reached: the goal not beaten, or gold
	/// not won on this stage. Never in a friend challenge.
	/// </summary>
	public static bool IsItAppropriateToPresentALevelPass()
	{
		if (Game.comp.IsPlayingFC())
		{
			return false;
		}
		if (Game.comp.IsPlayingGoal())
		{
			return GetHasPlayerBeatenGoals(Game.comp.selectedGoal) == 0;
		}
		return !StuntDataManager.QuickCheckForGoldTrophy(Game.comp.selectedStunt, Game.comp.selectedChallenge);
	}

	/// <summary>
	/// A used pass beats the goal, or sets the stage's best to the gold target.
	/// </summary>
	public static void ActOnUseOfLevelPass()
	{
		if (Game.comp.IsPlayingGoal())
		{
			SetHasBeatenGoal(Game.comp.selectedGoal);
			return;
		}
		uint stunt = Game.comp.selectedStunt;
		uint challenge = Game.comp.selectedChallenge;
		bool highIsGood = StuntDataManager.GetHighIsGood((int)stunt) == 1;
		SetCurrentPersonalBest(stunt, challenge, StuntDataManager.GetGoldThresholdForChallenge(stunt, challenge), highIsGood);
	}

	/// XP and viewers

	public static int GetXPPoints() { return m_XP.value; }

	public static void SetXPPoints(int points)
	{
		int oldLevel = GetXPLevel();
		Set(m_XP, points);
		m_LastXPRewardRaisedLevel = GetXPLevel() > oldLevel;
		if (m_LastXPRewardRaisedLevel)
		{
			newxplevelJustReached = true;
		}
	}

	/// <summary>
	/// 0-based (shown plus one), from the XP points through TG_ViewerstoXPlink.
	/// </summary>
	public static int GetXPLevel() { return VFtoXP.GetXPforAGivenXPPointsFigure(m_XP.value); }

	public static bool GetDidLastXPPointsRewardResultInXPIncrease() { return m_LastXPRewardRaisedLevel; }

	/// <summary>
	/// Gives every part whose level-0 condition is A_XPLevel at or below level.
	/// </summary>
	public static void SetPartstobeownedonXPLevel(int level)
	{
		CarPartData.ForEachPart((id, data) =>
		{
			if (data.availability == CarPartData.availabilityCondition.A_XPLevel && data.user1 <= level && !m_Parts.ContainsKey(id))
			{
				m_Parts[id] = 0;
			}
		});
		SetNeedToSave(SaveFlags.Parts);
	}

	public static int GetTotalViewerFigures() { return m_Viewers.value; }

	/// <summary>
	/// Sets the viewer total and hands out, once each and in order, the TG_ViewerRewards rows now
	/// reached (coins and dollars doubled with the doubler); LastViewerRewardGiven is the last one.
	/// </summary>
	public static void SetViewers(int viewers)
	{
		m_Viewers.value = viewers;
		int times = GetStigDoubleOwned() ? 2 : 1;
		for (int i = 0; i < MaxViewerRewards; i++)
		{
			int threshold = RewardHandler.GetThresholdOnViewerReward(i);
			if (threshold < 0 || threshold > viewers || m_ViewerReward[i] != 0)
			{
				continue;
			}
			m_ViewerReward[i] = 1;
			m_Coins.value += RewardHandler.GetCoinsOnViewerReward(i) * times;
			m_Dollars.value += RewardHandler.GetDollarsOnViewerReward(i) * times;
			m_Permits.value += RewardHandler.GetPermitsOnViewerReward(i);
			string part = RewardHandler.GetCarPartIDOnViewerReward(i);
			if (part != null && part.StartsWith("ID_") && !DoesPlayerOwnCarPart(part))
			{
				m_Parts[part] = 0;
			}
			LastViewerRewardGiven = i;
		}
		SetNeedToSave(SaveFlags.Progress | SaveFlags.Currency | SaveFlags.Parts);
	}

	public static int GetHasBeenAwardedViewerReward(int index) { return GetIn(m_ViewerReward, index); }

	/// Last rewards (this session, shown on the results screens)

	public static int GetLastXPPointsReward() { return m_LastXPPointsReward; }
	public static void SetLastXPPointsReward(int xp) { m_LastXPPointsReward = xp; }
	public static int GetLastGoldNutsReward() { return m_LastGoldNutsReward; }
	public static void SetLastGoldNutsReward(int coins) { m_LastGoldNutsReward = coins; }
	public static int GetLastPermitsReward() { return m_LastPermitsReward; }
	public static void SetLastPermitsReward(int permits) { m_LastPermitsReward = permits; }
	public static int GetLastStigDollarsReward() { return m_LastStigDollarsReward; }
	public static void SetLastStigDollarsReward(int dollars) { m_LastStigDollarsReward = dollars; }
	public static void SetLastFreeSpinsReward(int spins) { m_LastFreeSpinsReward = spins; }

	/// Results and bests

	public static int GetCurrentPersonalBest(uint stunt, uint challenge)
	{
		return challenge < NumStages ? GetIn(m_Best, (int)(stunt * NumStages + challenge)) : -1;
	}

	/// <summary>
	/// Keeps attempt if it beats the best (any score beats none); true when it did.
	/// </summary>
	public static bool SetCurrentPersonalBest(uint stunt, uint challenge, int attempt, bool highIsGood)
	{
		int best = GetCurrentPersonalBest(stunt, challenge);
		bool better = best == -1 || (highIsGood ? attempt > best : attempt < best);
		if (better && challenge < NumStages)
		{
			SetIn(m_Best, (int)(stunt * NumStages + challenge), attempt, SaveFlags.Progress);
		}
		return better;
	}

	public static string GetCurrentPersonalBestString(uint stunt, uint challenge)
	{
		return StuntDataManager.GetCurrentPersonalBestString(stunt, challenge);
	}

	public static int GetCurrentViewerAppealPersonalBest(uint stunt) { return GetIn(m_ViewerAppealBest, (int)stunt); }

	public static bool SetCurrentViewerAppealPersonalBest(uint stunt, int viewerAppeal)
	{
		bool better = viewerAppeal > GetCurrentViewerAppealPersonalBest(stunt);
		if (better)
		{
			SetIn(m_ViewerAppealBest, (int)stunt, viewerAppeal, SaveFlags.Progress);
		}
		return better;
	}

	public static int GetLastPlayResult() { return m_LastPlayResult; }
	public static void SetLastPlayResult(int result) { m_LastPlayResult = result; }
	public static int GetLastPlayViewerAppealResult() { return m_LastPlayViewerAppealResult; }
	public static void SetLastPlayViewerAppealResult(int viewerAppeal) { m_LastPlayViewerAppealResult = viewerAppeal; }

	/// <summary>
	/// A new stunt starts a new run of fails.
	/// </summary>
	public static void SetLastStuntPlayed(int stunt)
	{
		if (stunt != m_laststuntplayed)
		{
			m_laststuntfailcount = 0;
		}
		m_laststuntplayed = stunt;
		m_previousgametype = PreviousGameType.STUNT;
	}

	/// <summary>
	/// Counts fails in a row on one stunt and stage.
	/// </summary>
	public static void UpdateLastStuntFailedCount(int stunt, int challenge)
	{
		if (stunt != m_laststuntplayed || challenge != m_LastStuntFailedChallenge)
		{
			m_laststuntfailcount = 0;
		}
		m_laststuntplayed = stunt;
		m_LastStuntFailedChallenge = challenge;
		m_laststuntfailcount++;
	}

	public static void ZeroLastStuntFailedCount() { m_laststuntfailcount = 0; }

	public static void SetLastGoalPlayed(int goal)
	{
		if (goal != m_lastgoalplayed)
		{
			m_lastgoalfailcount = 0;
		}
		m_lastgoalplayed = goal;
		m_previousgametype = PreviousGameType.GOAL;
	}

	public static void UpdateLastGoalFailedCount(int goal)
	{
		if (goal != m_lastgoalplayed)
		{
			m_lastgoalfailcount = 0;
		}
		m_lastgoalplayed = goal;
		m_lastgoalfailcount++;
	}

	public static void ZeroLastGoalFailedCount() { m_lastgoalfailcount = 0; }

	/// Stunts, goals and groups

	public static int GetHasPlayerBoughtStunt(uint stunt) { return GetIn(m_BoughtStunt, (int)stunt); }
	public static void SetHasPlayerBoughtStunt(uint stunt) { SetIn(m_BoughtStunt, (int)stunt, 1, SaveFlags.Progress); }

	public static int GetHasPlayerBeatenGoals(int goal) { return GetIn(m_BeatenGoal, goal); }
	public static void SetHasBeatenGoal(int goal) { SetIn(m_BeatenGoal, goal, 1, SaveFlags.Progress); }

	public static int GetNumberOfGoalsBeaten()
	{
		int count = 0;
		foreach (int beaten in m_BeatenGoal)
		{
			count += beaten;
		}
		return count;
	}

	// Medals (0 bronze, 1 silver, 2 gold) won over all stages of the stunts in group (0-based),
	// or of all stunts when group is -1.
	static int CountMedals(int group, int medal)
	{
		int count = 0;
		for (uint stunt = 0; stunt < StuntDataManager.GetTotalNumberOfStunts(); stunt++)
		{
			if (group != -1 && StuntDataManager.GetGroupNumForStunt((int)stunt) != group)
			{
				continue;
			}
			for (uint stage = 0; stage < NumStages; stage++)
			{
				bool bronze, silver, gold;
				StuntDataManager.QuickCheckForTrophies(stunt, stage, out bronze, out silver, out gold);
				if (medal == 0 ? bronze : medal == 1 ? silver : gold)
				{
					count++;
				}
			}
		}
		return count;
	}

	public static int HowManyBronzeWonInGroup(int group) { return CountMedals(group, 0); }
	public static int HowManySilverWonInGroup(int group) { return CountMedals(group, 1); }
	public static int HowManyGoldWonInGroup(int group) { return CountMedals(group, 2); }
	public static int GetTotalBronzeWon() { return CountMedals(-1, 0); }
	public static int GetTotalSilverWon() { return CountMedals(-1, 1); }
	public static int GetTotalGoldWon() { return CountMedals(-1, 2); }

	public static int HowManyStuntsInThisGroup(int group) { return StuntDataManager.GetTotalNumberOfStuntsInGroup(group); }

	// Open stunts of the group; with onlyNew, the open ones not yet bought (new to the player).
	static int CountOpenStunts(int group, bool onlyNew)
	{
		int count = 0;
		for (uint stunt = 0; stunt < StuntDataManager.GetTotalNumberOfStunts(); stunt++)
		{
			if (StuntDataManager.GetGroupNumForStunt((int)stunt) == group && StuntDataManager.IsStuntOpen(stunt, 0)
				&& (!onlyNew || GetHasPlayerBoughtStunt(stunt) == 0))
			{
				count++;
			}
		}
		return count;
	}

	public static int HowManyStuntsOpenInThisGroup(int group) { return CountOpenStunts(group, false); }
	public static int FindNewItemsForGroup(int group) { return CountOpenStunts(group, true); }

	/// <summary>
	/// stuntsLocked: no stunt but the first is open yet. challengesLocked: the first stunt's pro
	/// stage is still closed. Both false with everything open.
	/// </summary>
	public static void SetStuntandChallengeLocked(out bool stuntsLocked, out bool challengesLocked)
	{
		stuntsLocked = true;
		for (uint stunt = 1; stunt < StuntDataManager.GetTotalNumberOfStunts() && stuntsLocked; stunt++)
		{
			stuntsLocked = !StuntDataManager.IsStuntOpen(stunt, 0);
		}
		challengesLocked = !StuntDataManager.IsStuntOpen(0, 3);
		if (GetEverythingOpen() == 1)
		{
			stuntsLocked = challengesLocked = false;
		}
	}

	/// <summary>
	/// The first go at the first stunt's pro stage skips the garage.
	/// </summary>
	public static bool StraightOverGarageOnProStuntZero() { return GetCurrentPersonalBest(0, 3) == -1; }

	/// <summary>
	/// Parts of this type can be fitted from this XP level (0-based) on.
	/// </summary>
	public static int GetOpenedOnLevel(CarPartData.carpartType type)
	{
		switch (type)
		{
			case CarPartData.carpartType.T_Roof:
			case CarPartData.carpartType.T_Front:
				return 1;
			case CarPartData.carpartType.T_Rear:
			case CarPartData.carpartType.T_Sides:
				return 2;
			default:
				return 0;
		}
	}

	// Debug: 1 opens every stunt and stage.
	public static int GetEverythingOpen() { return m_EverythingOpen.value; }
	public static void SetEverythingOpen(int open) { Set(m_EverythingOpen, open); }

	public static int GetTotalStuntsCompleted() { return m_StuntsCompleted.value; }

	/// <summary>
	/// A rise also counts towards today's stunts.
	/// </summary>
	public static void SetTotalStuntsCompleted(int count)
	{
		if (count > m_StuntsCompleted.value)
		{
			m_StuntsToday.value += count - m_StuntsCompleted.value;
		}
		Set(m_StuntsCompleted, count);
	}

	public static int Getstuntscompletedtoday() { return m_StuntsToday.value; }
	public static void Zerostuntscompletedtoday() { Set(m_StuntsToday, 0); }

	/// Car parts and garage

	/// <summary>
	/// The index-0 part of each class and type is every player's from the start.
	/// </summary>
	public static bool DoesPlayerOwnCarPart(string id)
	{
		return AtWhatLevelDoesPlayerOwnCarPart(id) != -1;
	}

	/// <summary>
	/// -1 when the part is not owned.
	/// </summary>
	public static int AtWhatLevelDoesPlayerOwnCarPart(string id)
	{
		int level;
		if (string.IsNullOrEmpty(id))
		{
			return -1;
		}
		if (m_Parts.TryGetValue(id, out level))
		{
			return level;
		}
		return CarPartData.FindIndexfromIDString(id) == 0 ? 0 : -1;
	}

	/// <summary>
	/// Owning never goes down a level.
	/// </summary>
	public static void SetPlayerOwnsCarPart(string id, int level)
	{
		if (level > AtWhatLevelDoesPlayerOwnCarPart(id))
		{
			m_Parts[id] = level;
			SetNeedToSave(SaveFlags.Parts);
		}
	}

	/// <summary>
	/// The sound of the part of this type on the car: the garage's current set while there is a
	/// garage, else the goal's part, else the saved selection for the car class and stunt.
	/// </summary>
	public static CarPartData.sfxdata FindCarPartSFXData(CarPartData.carpartType type)
	{
		string id;
		int car = (int)Game.comp.selectedCar;
		if (GarageBackend.comp != null && GarageBackend.comp.currentPartDataSet != null && GarageBackend.comp.currentPartDataSet.chassisData != null)
		{
			id = PartInSet(GarageBackend.comp.currentPartDataSet, type).IDstring;
		}
		else if (Game.comp.IsPlayingGoal())
		{
			id = GoalPartId(Game.comp.selectedGoal, type);
		}
		else
		{
			int index = m_Selections[(int)type][car, Game.comp.selectedStunt];
			id = CarPartData.FindIDforCarPart(type, (CarPartData.vehicleClasses)car, index);
		}
		return CarPartData.FindSFXDatafromIDString(id);
	}

	static CarPartData.carpartdata PartInSet(PartDataSet set, CarPartData.carpartType type)
	{
		switch (type)
		{
			case CarPartData.carpartType.T_Chassis: return set.chassisData;
			case CarPartData.carpartType.T_Engine: return set.engineData;
			case CarPartData.carpartType.T_Gearbox: return set.gearboxData;
			case CarPartData.carpartType.T_Tyres: return set.tyresData;
			case CarPartData.carpartType.T_Brakes: return set.brakesData;
			case CarPartData.carpartType.T_Roof: return set.roofData;
			case CarPartData.carpartType.T_Front: return set.frontData;
			case CarPartData.carpartType.T_Rear: return set.rearData;
			default: return set.sidesData;
		}
	}

	static string GoalPartId(int goal, CarPartData.carpartType type)
	{
		switch (type)
		{
			case CarPartData.carpartType.T_Chassis: return Goals.GetChassisIDstring(goal);
			case CarPartData.carpartType.T_Engine: return Goals.GetEngineIDstring(goal);
			case CarPartData.carpartType.T_Gearbox: return Goals.GetGearboxIDstring(goal);
			case CarPartData.carpartType.T_Tyres: return Goals.GetTyresIDstring(goal);
			case CarPartData.carpartType.T_Brakes: return Goals.GetBrakesIDstring(goal);
			case CarPartData.carpartType.T_Roof: return Goals.GetRoofIDstring(goal);
			case CarPartData.carpartType.T_Front: return Goals.GetFrontIDstring(goal);
			case CarPartData.carpartType.T_Rear: return Goals.GetRearIDstring(goal);
			default: return Goals.GetSidesIDstring(goal);
		}
	}

	public static bool GetDrawAttentionToVehicleProperties() { return m_DrawAttention.value != 0; }
	public static void SetDrawAttentionToVehicleProperties(bool draw) { Set(m_DrawAttention, draw ? 1 : 0); }

	/// <summary>
	/// The upgrade lesson: on the first stunt's expert stage, until bronze, a sports or utility
	/// car fitted with its starting engine (ID_sports400bhp, ID_muscleV8) is told to upgrade it.
	/// Returns that engine's id, or null where the lesson does not apply.
	/// </summary>
	static string UpgradeLessonEngine()
	{
		if (Game.comp.IsPlayingGoal() || Game.comp.IsPlayingFC()
			|| Game.comp.selectedStunt != UpgradeLessonStunt || Game.comp.selectedChallenge != UpgradeLessonStage
			|| StuntDataManager.QuickCheckForBronzeTrophy(UpgradeLessonStunt, UpgradeLessonStage))
		{
			return null;
		}
		CarPartData.vehicleClasses vehClass = (CarPartData.vehicleClasses)Game.comp.selectedCar;
		string id = vehClass == CarPartData.vehicleClasses.C_Sports ? "ID_sports400bhp"
			: vehClass == CarPartData.vehicleClasses.C_Utility ? "ID_muscleV8" : null;
		int fitted = WhichEngineSelected[(int)vehClass, UpgradeLessonStunt];
		if (id == null || CarPartData.FindIDforCarPart(CarPartData.carpartType.T_Engine, vehClass, fitted) != id)
		{
			return null;
		}
		return id;
	}

	/// <summary>
	/// After a try at the lesson stage with the engine still at level 0, and only while the
	/// player can pay for level 1, so the garage's hidden play button never locks them out.
	/// </summary>
	public static bool IsItAppropriateToShowUpgradeLesson()
	{
		string id = UpgradeLessonEngine();
		if (id == null || AtWhatLevelDoesPlayerOwnCarPart(id) != 0)
		{
			return false;
		}
		bool tried = GetCurrentPersonalBest(UpgradeLessonStunt, UpgradeLessonStage) != -1
			|| (m_laststuntplayed == (int)UpgradeLessonStunt && m_LastStuntFailedChallenge == (int)UpgradeLessonStage && m_laststuntfailcount > 0);
		CarPartData.vehicleClasses vehClass = (CarPartData.vehicleClasses)Game.comp.selectedCar;
		int index = CarPartData.FindIndexfromIDString(id);
		return tried
			&& CarPartData.GetCarPartAvailabilityCondition(CarPartData.carpartType.T_Engine, vehClass, index, 1) == CarPartData.availabilityCondition.A_Coins
			&& CarPartData.GetCarPartAvailabilityUser1(CarPartData.carpartType.T_Engine, vehClass, index, 1) <= GetStigCoins();
	}

	/// <summary>
	/// The lesson's engine has been upgraded but the stage is not beaten yet.
	/// </summary>
	public static bool IsItAppropriateToShowUpgradeLessonConclusion()
	{
		string id = UpgradeLessonEngine();
		return id != null && AtWhatLevelDoesPlayerOwnCarPart(id) >= 1;
	}

	public static bool ShouldWeFlashTheCarUpgradeButton() { return IsItAppropriateToShowUpgradeLesson(); }

	/// Spin the wheel

	public static int GetFreeSpins() { return m_FreeSpins.value; }
	public static void SetFreeSpins(int spins) { Set(m_FreeSpins, spins); }
	public static int GetHasPaidForASpin() { return m_PaidForASpin.value; }
	public static void SetHasPaidForASpin(int count) { Set(m_PaidForASpin, count); }
	public static int GetHasSeenSpinTheWheel() { return m_SeenSpinTheWheel.value; }
	public static int GetSpinTheWheelNumberOfTokens() { return m_Tokens.value; }
	public static void SetSpinTheWheelNumberOfTokens(int tokens) { Set(m_Tokens, tokens); }
	public static int GetSpinTheWheelWhichPrizeOn() { return m_PrizeOn.value; }

	/// <summary>
	/// The wheel sets its prize each time it is shown, which also marks it as seen.
	/// </summary>
	public static void SetSpinTheWheelWhichPrizeOn(int prize)
	{
		m_SeenSpinTheWheel.value = 1;
		Set(m_PrizeOn, prize);
	}

	/// Store items and rewards

	public static bool GetStigDoubleOwned() { return m_StigDouble.value != 0; }
	public static void SetStigDoubleOwned() { Set(m_StigDouble, 1); }
	public static int GetStigRewardsNumber() { return m_StigRewardsNumber.value; }
	public static void SetStigRewardsNumber(int number) { Set(m_StigRewardsNumber, number); }
	public static int GetStigRewardsScreenOn() { return m_StigRewardsScreenOn.value; }
	public static void SetStigRewardsScreenOn(int count) { Set(m_StigRewardsScreenOn, count); }
	public static int GetStigRewardsDismissed() { return m_StigRewardsDismissed.value; }
	public static void SetStigRewardsDismissed(int dismissed) { Set(m_StigRewardsDismissed, dismissed); }
	public static int GetNumRecruitmentRewardsGiven() { return m_RecruitmentRewards.value; }
	public static void SetNumRecruitmentRewardsGiven(int count) { Set(m_RecruitmentRewards, count); }
	public static int GetNumberofPerformanceLeaderboardPosts(int stunt) { return GetIn(m_PerformancePosts, stunt); }
	public static void SetNumberofPerformanceLeaderboardPosts(int stunt, int posts) { SetIn(m_PerformancePosts, stunt, posts, SaveFlags.Misc); }
	public static int GetNumberofViewerAppealLeaderboardPosts(int stunt) { return GetIn(m_ViewerAppealPosts, stunt); }
	public static void SetNumberofViewerAppealLeaderboardPosts(int stunt, int posts) { SetIn(m_ViewerAppealPosts, stunt, posts, SaveFlags.Misc); }

	/// Lessons and nags

	// The permits lessons run in turn; the status is the last one shown. When out of permits:
	// lesson 1 (status 0 -> 1), lesson 2 gives free permits (1 -> 2), lesson 3 (2 -> 3), lesson 4
	// opens the permits popup with a free offer (3 -> 4, the offer sets 5), then lessons 5 and 6
	// repeat (5 -> 6 -> 7, the free offer or lesson 7 sets 5 again).
	public static bool ShouldWeShowFirstPermitsLesson() { return m_PermitLesson.value == 0; }
	public static bool ShouldWeShowSecondPermitsLesson() { return m_PermitLesson.value == 1; }
	public static bool ShouldWeShowThirdPermitsLesson() { return m_PermitLesson.value == 2; }
	public static bool ShouldWeShowFourthPermitsLesson() { return m_PermitLesson.value == 3; }
	public static bool ShouldWeShowFifthPermitsLesson() { return m_PermitLesson.value == 5; }
	public static bool ShouldWeShowSixthPermitsLesson() { return m_PermitLesson.value == 6; }
	public static bool ShouldWeShowSeventhPermitsLesson() { return m_PermitLesson.value == 7; }
	public static void SetPermitLessonStatus(int status) { Set(m_PermitLesson, status); }

	public static int Gettipofthedaynumber() { return m_Tip.value; }
	public static void Increasetipofthedaynumber() { Set(m_Tip, (m_Tip.value + 1) % NumTips); }

	/// <summary>
	/// Set once the player has agreed to rate the app.
	/// </summary>
	public static bool GetNoMoreRateThisApp() { return m_NoMoreRateThisApp.value != 0; }

	public static int GetWhichHardAdToShow() { return m_HardAd.value; }
	public static void SetWhichHardAdToShow(int slot) { Set(m_HardAd, slot); }

	/// Stats, days and play time

	// Centimetres.
	public static void AddtoDistanceTravelled(int distance) { Set(m_Distance, m_Distance.value + distance); }
	public static int GetDistanceTravelled() { return m_Distance.value; }
	// Milliseconds.
	public static void AddtoTimeInGame(int ms) { Set(m_TimeInGame, m_TimeInGame.value + ms); }
	public static int GetTimeInGame() { return m_TimeInGame.value; }
	// Whole km/h.
	public static int GetTopSpeed() { return m_TopSpeed.value; }
	public static void SetTopSpeed(int speed) { Set(m_TopSpeed, speed); }

	// MainMenu's day key (365 * year + day of year) and the 0..6 day of the daily bonus week.
	public static int GetLastPlayDate() { return m_LastPlayDate.value; }
	public static void SetLastPlayDate(int day) { Set(m_LastPlayDate, day); }
	public static int GetTodaysDayNum() { return m_TodaysDayNum.value; }
	public static void SetTodaysDayNum(int day) { Set(m_TodaysDayNum, day); }

	/// <summary>
	/// Shows the quick-play stunt as QuickPlay picks it: the first active goal unless there is a
	/// fresh stunt (goal 19 always), else the best stunt and stage to play next.
	/// </summary>
	public static string GetLabelForQuickPlayButton()
	{
		int goal = Goals.GetFirstActiveGoalNumber();
		if (goal != -1 && (goal == 19 || !StuntDataManager.IsThereAFreshStunt()))
		{
			return Goals.GetFirstActiveGoalName();
		}
		return StuntDataManager.GetBestQuickPlayStuntName();
	}

	/// <summary>
	/// Called on a new day: when this session has run since before today began, the app should
	/// quit rather than go on with yesterday's state.
	/// </summary>
	public static bool ShallIForceQuit()
	{
		m_ForceQuit = Time.realtimeSinceStartup > (float)DateTime.Now.TimeOfDay.TotalSeconds;
		return m_ForceQuit;
	}

	public static bool GetForceQuitFlag() { return m_ForceQuit; }
}
