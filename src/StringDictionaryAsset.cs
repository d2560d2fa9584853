/*
 * Serializes string key-value pairs as an array and mirrors them in a Dictionary for lookup.
 * Refresh rebuilds the dictionary from m_Pairs in OnEnable and after every SetValue, which either
 * edits the matching pair or appends a new one.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

public class StringDictionaryAsset : ScriptableObject
{
	[Serializable]
	public class Pair
	{
		public string m_Key;
		public string m_Value;
	}
	
	public Pair[] m_Pairs;
	Dictionary<string, string> m_Dictionary;
	
	void Refresh()
	{
		if(m_Pairs != null)
		{
			m_Dictionary = new Dictionary<string, string>();
			
			foreach(var pair in m_Pairs)
			{
				// Empty keys are skipped; a repeated key makes Dictionary.Add throw an
				// ArgumentException.
				if(pair.m_Key.Length > 0)
				{
					m_Dictionary.Add(pair.m_Key, pair.m_Value);
				}
			}
			
			foreach(KeyValuePair<string, string> pair in m_Dictionary)
			{
				Debug.Log(pair.Key+"->"+pair.Value);
			}
		}
		else 
		{
			m_Dictionary = null;
		}
	}
	
	void OnEnable()
	{
		Refresh();
	}
	
	public bool HasKey(string key)
	{
		return m_Dictionary.ContainsKey(key);
	}
	
	public string GetValue(string key)
	{
		string val = null;
		
		if(HasKey(key))
		{
			val = m_Dictionary[key];
		}
		
		return val;
	}
	
	public void SetValue(string key, string val)
	{
		if(HasKey(key))
		{
			foreach(var pair in m_Pairs)
			{
				if(pair.m_Key == key)
				{
					pair.m_Value = val;
					break;
				}
			}
		}
		else 
		{
			// Appending copies the array into a list and back, growing m_Pairs by one.
			List<Pair> list = m_Pairs.ToList();
		
			list.Add(new Pair() { m_Key = key, m_Value = val } );
			
			m_Pairs = list.ToArray();
		}
		
		Refresh();
	}
}
