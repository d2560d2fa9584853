/*
 * Parses a tab-separated text asset into a table that maps a lower-cased key to its array of
 * values, and answers lookups by key and column. Ints and floats are parsed with the invariant
 * culture, so a value such as "1.5" reads the same on every device. Init must run before any
 * lookup, because the lookups read the dictionary that Init sets. WaitUntilReady lets a coroutine
 * wait for that.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using System;

namespace Dravevia
{
/// <summary>
/// The config table: "key<TAB>value<TAB>value..." lines, "//" comments. Keys are not case
/// sensitive; the index argument picks the value column (0 = first value).
/// </summary>
public static class ConfigHandler
{
	static Dictionary<string, string[]> m_Dictionary = null;

	public static bool isReady
	{
		get { return m_Dictionary != null; }
	}

	public static void Init( TextAsset file )
	{
		Dictionary<string, string[]> dictionary = new Dictionary<string, string[]>();

		if (file == null)
		{
			string filename = "config";
			// this assumes that the config file is in the resources folder
			file = (TextAsset)Resources.Load(filename, typeof(TextAsset));
		}

		string[] lines = TextUtils.Lines(file.text);

		foreach(string line in lines)
		{
			if(line.StartsWith("//"))
				continue;

			// Empty entries are dropped, so two tabs in a row count as one: "speed<TAB><TAB>10"
			// gives the single value "10" at index 0.
			string []entries = line.Split(new char[] { '\t' }, StringSplitOptions.RemoveEmptyEntries);

			// A key with no values is not stored, so KeyExists reports it as missing.
			if(entries.Length > 1)
			{
				string label = entries[0].ToLower();
				string[] values = new string[entries.Length - 1];
				Array.Copy(entries, 1, values, 0, values.Length);

				// A repeated key is reported, and the later line replaces the earlier one.
				Dev.Assert(!dictionary.ContainsKey(label), "duplicate key: {0}", label);
				dictionary[label] = values;
			}
		}

		// Set last, so that isReady only turns true once the whole table is read.
		m_Dictionary = dictionary;
	}

	public static IEnumerator WaitUntilReady()
	{
		while(!isReady)
		{
			yield return null;
		}
	}

	public static bool KeyExists(string key)
	{
		return m_Dictionary.ContainsKey(key.ToLower());
	}

	public static string GetString(string key)
	{
		return Value(key, 0);
	}

	static string Value(string key, int index)
	{
		string[] values;
		if (m_Dictionary.TryGetValue(key.ToLower(), out values) && index < values.Length)
		{
			return values[index];
		}
		// A missing key or a column past the end is reported and gives an empty string. GetInt and
		// GetFloat then fail to parse it, report again and return 0.
		Dev.Assert(false, "Config key not found: {0}[{1}]", key, index);
		return string.Empty;
	}

	public static int GetInt(string key)
	{
		return GetInt(key, 0);
	}

	public static int GetInt(string key, int index)
	{
		int value = 0;
		bool ok = int.TryParse(Value(key, index), NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
		Dev.Assert(ok, "Config value not an int: {0}[{1}]", key, index);
		return value;
	}

	public static float GetFloat(string key, int index)
	{
		float value = 0.0f;
		bool ok = float.TryParse(Value(key, index), NumberStyles.Float, CultureInfo.InvariantCulture, out value);
		Dev.Assert(ok, "Config value not a float: {0}[{1}]", key, index);
		return value;
	}
}
}
