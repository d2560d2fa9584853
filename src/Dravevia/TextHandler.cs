using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

#if UNITY_EDITOR
using UnityEditor;
#endif

namespace Dravevia
{
public static class TextHandler
{
	static Dictionary<string, string> m_Dictionary = null;
	static List<Dictionary<string, string>> m_DictionaryList = null;
	static Dictionary<string, string> m_LastDictionary = null;
	
	// loc
	public  static int NumberOfLanguages=0;
	public static string[] languagenames = new string[20];

	public static bool isReady
	{
		get { return m_Dictionary != null; }
	}
	
	public static void SetUpTextFile( TextAsset file, string language )
	{
		int lang = 1;
		
		m_Dictionary = new Dictionary<string, string>();
		m_DictionaryList = new List<Dictionary<string, string>>(1);
		m_LastDictionary = null;
		
		if (file == null)
		{
			string filename = "TGtext";
			// this assumes that the text file is in the resources folder
			file = (TextAsset)Resources.Load(filename, typeof(TextAsset));
		}
		
		string[] lines = TextUtils.Lines(file.text);
		
		int first = 0;
		
		foreach(string line in lines)
		{
			if(line.StartsWith("//"))
				continue;
			
			string []entries = line.Split(new char[] { '\t' }, StringSplitOptions.None);
			
			int size = entries.Length;
			
			if(size>1)
			{
				//lang headings
				if(first == 0 && entries[0]=="langageheadingsMess")
				{
					// lang setup
					NumberOfLanguages=0;
					bool done=true;
					while(done)
					{
						string headername   = entries[NumberOfLanguages+1];
						int testValue=0;
		            	bool isInt = false;

                    	isInt = int.TryParse(headername, out testValue);
						
						if(isInt==false)
						{
							languagenames[NumberOfLanguages]=headername;
							NumberOfLanguages++;
						}
						else
						{
							Dev.Assert(testValue==NumberOfLanguages);
							done = false;
						}
					}
					
					for(int i=0 ; i <NumberOfLanguages ; i++)
					{
						if( languagenames[i] == language)
						{
							lang = i+1;
						}
					}
					first=1;
				}
				string label = entries[0].ToLower();
				
				if(label.EndsWith("mess"))
				{
					AddToken(label, entries[lang]);
				}	
			}
		}
	}

	public static string GetString(string label)
	{
		string lc_label = label.ToLower();
		string text     = GetToken(lc_label);
		Dev.Assert(text, "Key not found: {0}", lc_label);
		if (text == null) text = "@@@@";		
		return text;
	}
	
	public static IEnumerator WaitUntilReady()
	{
		while(!isReady)
		{
			yield return null;
		}
	}
	
	static void AddToken(string key, string token)
	{
		if(m_LastDictionary == null || m_LastDictionary.Count == 256)
		{
			m_LastDictionary = new Dictionary<string, string>();
			m_DictionaryList.Add(m_LastDictionary);
		}
		
		if (GetToken(key) != null)
		{
			Dev.Assert("duplicate key: {0}", key);
		} 
		else 
		{
			m_LastDictionary.Add(key, token);
		}
	}
	
	static string GetToken(string key)
	{
		foreach(Dictionary<string, string> dict in m_DictionaryList)
		{
			if(dict.ContainsKey(key))
			{
				return dict[key];				
			}
		}
		
		return null;
	}
}
}
