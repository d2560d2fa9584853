using UnityEngine;
using Dravevia;
using System;
using System.Collections.Generic;

/// <summary>
/// The car-part table, parsed from TG_CarAssets: for each vehicle class and part type a list of
/// parts (index = order in the file), each with levels 0..n holding the stats and the way that
/// level is acquired.
/// </summary>
public static class CarPartData
{
	// StuntCarPartDataManager switches on these names; the order is used in part ids.
	public enum carpartType
	{
		T_Chassis,
		T_Engine,
		T_Gearbox,
		T_Tyres,
		T_Brakes,
		T_Roof,
		T_Front,
		T_Rear,
		T_Sides
	}

	// Cast from Game.comp.selectedCar (0..2), so the order must not change.
	public enum vehicleClasses
	{
		C_Compact,
		C_Sports,
		C_Utility
	}

	public enum specialType
	{
		S_None,
		S_Glide,
		S_Swim,
		S_Dart,
		S_ReduceDamage,
		S_Ram,
		S_TwoWheels,
		S_Thrower,
		S_Jet
	}

	// A_Coins and A_Dollars: user1 is the price. A_XPLevel: user1 is the XP level that gives the
	// part. A_Viewers: the part comes with a viewer reward (user1 is shown as the viewer count).
	public enum availabilityCondition
	{
		A_Coins,
		A_Dollars,
		A_XPLevel,
		A_Viewers
	}

	public enum sfxcontrol
	{
		SFXControl_OneShotRedStart,
		SFXControl_LoopPitchBend,
		SFXControl_OneShotEnd
	}

	// Engine sound sets, indices into EnginePlayer.m_EngineProperties (ResetEngineType takes int).
	public static class sfxOrder
	{
		public const int Common = 0;
		public const int NameSportCar = 1;
		public const int NameUtilityCar = 2;
		public const int NameCompactCar = 3;
		public const int NameElectricCar = 4;
	}

	// Engine sound names of the sfx column; other parts name an AddOnAudio clip.
	public static class sfxNames
	{
		public const string SFX_SportEngine = "SFX_SportEngine";
		public const string SFX_UtilityEngine = "SFX_UtilityEngine";
		public const string SFX_CompactEngine = "SFX_CompactEngine";
		public const string SFX_ElectricEngine = "SFX_ElectricEngine";
	}

	public class sfxdata
	{
		public string name;
		public sfxcontrol control;
	}

	// One level of one part. Shared with callers: treat as read-only.
	public class carpartdata
	{
		public string IDstring;
		public int weight;
		public int percentatfront;
		public int power;
		public int drag;
		public int brakes;
		public int drygrip;
		public int wetgrip;
		public int icegrip;
		public int viewerappeal;
		public int specialvar;
		public specialType specialtype;
		public availabilityCondition availability;
		public int user1;
	}

	class Part
	{
		public string id;
		public string nameKey;
		public string descKey;
		public vehicleClasses vehicleClass;
		public carpartType type;
		public int index;
		public specialType special;
		public sfxdata sfx;
		public List<carpartdata> levels = new List<carpartdata>();
	}

	const int NumClasses = 3;
	const int NumTypes = 9;

	static List<Part>[,] m_Parts = NewTable();
	// The ID_nopart* ids are shared by every class; the first row read wins here.
	static Dictionary<string, Part> m_ById = new Dictionary<string, Part>();
	static carpartdata m_Empty = new carpartdata { IDstring = string.Empty };
	static sfxdata m_NoSfx = new sfxdata { name = string.Empty };

	static List<Part>[,] NewTable()
	{
		var table = new List<Part>[NumClasses, NumTypes];
		for (int c = 0; c < NumClasses; c++)
		{
			for (int t = 0; t < NumTypes; t++)
			{
				table[c, t] = new List<Part>();
			}
		}
		return table;
	}

	/// <summary>
	/// TG_CarAssets format (tab-separated; only lines starting with # are read, so // comments and
	/// blank lines are skipped; empty cells are dropped, so every cell needs a value):
	///   #	PART	class	type	id	nameKey	descKey	special	sfxName	sfxControl
	///   #	LEVEL	condition	user1	weight	percentatfront	power	drag	brakes	drygrip	wetgrip	icegrip	viewerappeal	specialvar
	/// A PART line adds the next index for its class and type; each LEVEL line adds the next level
	/// (0, 1, ...) to the part above it. Enum cells use the enum names (C_Sports, T_Roof, S_Jet,
	/// A_Coins, SFXControl_LoopPitchBend).
	/// </summary>
	public static void PreParseTG_CarAssets(TextAsset file)
	{
		if (file == null)
		{
			file = (TextAsset)Resources.Load("TG_CarAssets", typeof(TextAsset));
		}

		// A second load rebuilds the table from scratch.
		m_Parts = NewTable();
		m_ById = new Dictionary<string, Part>();

		TextUtils.LineFilter filter = new TextUtils.LineFilter();
		filter.m_StartsWith.m_Require = new string[] { "#" };
		string[] lines = TextUtils.Lines(file.text, filter);
		Part part = null;
		foreach (string line in lines)
		{
			string[] cells = line.Split(new char[] { '\t' }, StringSplitOptions.RemoveEmptyEntries);
			if (cells.Length < 2)
			{
				continue;
			}
			if (cells[1] == "PART")
			{
				Dev.Assert(cells.Length == 10, "TG_CarAssets: PART line needs 10 cells: {0}", line);
				part = new Part();
				part.vehicleClass = ParseEnum<vehicleClasses>(cells[2]);
				part.type = ParseEnum<carpartType>(cells[3]);
				part.id = cells[4];
				part.nameKey = cells[5];
				part.descKey = cells[6];
				List<Part> list = m_Parts[(int)part.vehicleClass, (int)part.type];
				part.index = list.Count;
				list.Add(part);
				if (!m_ById.ContainsKey(part.id))
				{
					m_ById.Add(part.id, part);
				}
				part.special = ParseEnum<specialType>(cells[7]);
				part.sfx = new sfxdata { name = cells[8], control = ParseEnum<sfxcontrol>(cells[9]) };
			}
			else if (cells[1] == "LEVEL" && part != null)
			{
				Dev.Assert(cells.Length == 14, "TG_CarAssets: LEVEL line needs 14 cells: {0}", line);
				// The special type belongs to the part and is shared by its levels.
				carpartdata d = new carpartdata { IDstring = part.id, specialtype = part.special };
				part.levels.Add(d);
				int i = 2;
				d.availability = ParseEnum<availabilityCondition>(cells[i++]);
				d.user1 = ParseInt(cells[i++]);
				d.weight = ParseInt(cells[i++]);
				d.percentatfront = ParseInt(cells[i++]);
				d.power = ParseInt(cells[i++]);
				d.drag = ParseInt(cells[i++]);
				d.brakes = ParseInt(cells[i++]);
				d.drygrip = ParseInt(cells[i++]);
				d.wetgrip = ParseInt(cells[i++]);
				d.icegrip = ParseInt(cells[i++]);
				d.viewerappeal = ParseInt(cells[i++]);
				d.specialvar = ParseInt(cells[i++]);
			}
		}
	}

	static T ParseEnum<T>(string text) where T : struct
	{
		T value;
		bool ok = Enum.TryParse<T>(text, out value);
		Dev.Assert(ok, "TG_CarAssets: bad {0} '{1}'", typeof(T).Name, text);
		return value;
	}

	static int ParseInt(string text)
	{
		int value;
		bool ok = int.TryParse(text, out value);
		Dev.Assert(ok, "TG_CarAssets: bad number '{0}'", text);
		return value;
	}

	static Part FindPart(carpartType type, vehicleClasses vehClass, int index)
	{
		List<Part> list = m_Parts[(int)vehClass, (int)type];
		if (index < 0 || index >= list.Count)
		{
			return null;
		}
		return list[index];
	}

	static Part FindPart(string id)
	{
		Part part = null;
		if (id != null)
		{
			m_ById.TryGetValue(id, out part);
		}
		return part;
	}

	// A level above the last one reads the last one.
	static carpartdata FindLevel(Part part, int level)
	{
		if (part == null || part.levels.Count == 0)
		{
			return m_Empty;
		}
		return part.levels[Mathf.Clamp(level, 0, part.levels.Count - 1)];
	}

	/// Interface

	public static carpartdata FindCarPartDataFromTypeAndNum(carpartType type, vehicleClasses vehClass, int index, int level)
	{
		Part part = FindPart(type, vehClass, index);
		Dev.Assert(part != null, "No car part {0} {1} {2}", vehClass, type, index);
		return FindLevel(part, level);
	}

	/// <summary>
	/// Empty string for an index out of range.
	/// </summary>
	public static string FindIDforCarPart(carpartType type, vehicleClasses vehClass, int index)
	{
		Part part = FindPart(type, vehClass, index);
		return part != null ? part.id : string.Empty;
	}

	public static int FindNumCarPartsOfType(carpartType type, vehicleClasses vehClass)
	{
		return m_Parts[(int)vehClass, (int)type].Count;
	}

	/// <summary>
	/// -1 for an unknown id.
	/// </summary>
	public static int FindIndexfromIDString(string id)
	{
		Part part = FindPart(id);
		return part != null ? part.index : -1;
	}

	public static carpartType FindTypefromIDString(string id)
	{
		Part part = FindPart(id);
		return part != null ? part.type : carpartType.T_Chassis;
	}

	/// <summary>
	/// The localised name; an unknown id is returned as it is.
	/// </summary>
	public static string FindNameStringfromIDString(string id)
	{
		Part part = FindPart(id);
		return part != null ? TextHandler.GetString(part.nameKey) : id;
	}

	public static sfxdata FindSFXDatafromIDString(string id)
	{
		Part part = FindPart(id);
		return part != null ? part.sfx : m_NoSfx;
	}

	/// <summary>
	/// Names and descriptions are per part; every level shares them.
	/// </summary>
	public static string FindNameStringforCarPart(carpartType type, vehicleClasses vehClass, int index, int level)
	{
		Part part = FindPart(type, vehClass, index);
		return part != null ? TextHandler.GetString(part.nameKey) : string.Empty;
	}

	public static string FindDescriptionStringforCarPart(carpartType type, vehicleClasses vehClass, int index, int level)
	{
		Part part = FindPart(type, vehClass, index);
		return part != null ? TextHandler.GetString(part.descKey) : string.Empty;
	}

	public static availabilityCondition GetCarPartAvailabilityCondition(carpartType type, vehicleClasses vehClass, int index, int level)
	{
		return FindLevel(FindPart(type, vehClass, index), level).availability;
	}

	public static int GetCarPartAvailabilityUser1(carpartType type, vehicleClasses vehClass, int index, int level)
	{
		return FindLevel(FindPart(type, vehClass, index), level).user1;
	}

	/// <summary>
	/// One number per part and level for analytics: class*10000 + type*1000 + index*10 + level;
	/// e.g. Sports, T_Roof, index 3, level 2 gives 15032.
	/// </summary>
	public static int CalculatePartID(int car, carpartType type, int index, int level)
	{
		return car * 10000 + (int)type * 1000 + index * 10 + level;
	}

	/// <summary>
	/// -1 for an unknown id.
	/// </summary>
	public static int CalculatePartID(string id, int level)
	{
		Part part = FindPart(id);
		if (part == null)
		{
			return -1;
		}
		return CalculatePartID((int)part.vehicleClass, part.type, part.index, level);
	}

	/// <summary>
	/// Calls back for level 0 of every part of every class, e.g. to grant the parts of an XP level.
	/// </summary>
	public static void ForEachPart(Action<string, carpartdata> action)
	{
		foreach (List<Part> list in m_Parts)
		{
			foreach (Part part in list)
			{
				action(part.id, FindLevel(part, 0));
			}
		}
	}
}
