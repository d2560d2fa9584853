/*
 * Splits text into lines with a StringReader and can filter them by prefix through a LineFilter,
 * whose nested StartsWith holds an ignore list and a require list; the one-argument Lines passes a
 * null filter, so every line is kept.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;

namespace Dravevia
{
public static class TextUtils
{
	public class LineFilter
	{
		public class StartsWith
		{
			public string[] m_Ignore;
			public string[] m_Require;
		}
		
		public StartsWith m_StartsWith = new StartsWith();
	}
	
	public static string[] Lines(string text)
	{
		LineFilter filter = null;
		
		return Lines(text, filter);
	}
	
	public static string[] Lines(string text, LineFilter filter)
	{
		ArrayList lines = new ArrayList();
        StringReader istream = new StringReader(text);

		while (istream.Peek() != -1) 
		{
			bool accept = true;
			string line = istream.ReadLine();
         
			if(filter != null)
			{
				if(filter.m_StartsWith.m_Ignore != null)
				{
					foreach(string ignore in filter.m_StartsWith.m_Ignore)
					{
						if(line.StartsWith(ignore))
						{
							accept = false;
							break;
						}
					}
				}
				
				if(filter.m_StartsWith.m_Require != null)
				{
					// When a require list exists it decides alone, so a line matching both lists
					// is kept: with ignore {"//"} and require {"//x"}, the line "//x a" is
					// accepted.
					accept = false;
					
					foreach(string require in filter.m_StartsWith.m_Require)
					{
						if(line.StartsWith(require))
						{
							accept = true;
							break;
						}
					}
				}
			}
			
			if(accept)
			{
				lines.Add(line);
			}
		}
      
		return lines.ToArray(typeof(string)) as string[];
	}
	
	
}
}
