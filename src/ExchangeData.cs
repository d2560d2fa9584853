/*
 * Loads a tab-separated text asset into a static lookup where each first-column key maps to a list
 * of rows holding the remaining four columns, kept in file order. Parse must run before
 * NumInstances or Field, because both read the dictionary it creates, and each Parse call replaces
 * whatever an earlier call loaded.
 */
#define LOG

using System;
using System.Collections.Generic;
using UnityEngine;

public static class ExchangeData
{
	static Dictionary<string, RowGroup>	m_Dictionary;

	static int NumTokens = 5;
	/// <summary>
	/// Each row stores the tokens after the key, so a five-token line gives four fields indexed 0
	/// to 3.
	/// </summary>
	static int NumFields = NumTokens-1;


	public static void Parse( TextAsset file )
	{												// probably redundant
		m_Dictionary = new Dictionary<string, RowGroup>();

		// A null asset falls back to the TG_Exchange text asset loaded from Resources.
		if (file==null)
		{
			string assetname = "TG_Exchange";
			file = Resources.Load(assetname, typeof(TextAsset)) as TextAsset;
		}

		var Filter = new Dravevia.TextUtils.LineFilter();

		Filter.m_StartsWith.m_Ignore = new String[]{ "//" };

		var lines = Dravevia.TextUtils.Lines( file.text, Filter );

		// now split each valid line into separate sub strings

		foreach(var line in lines)
		{
			// split the field using string with empty or space space delimited, and remove any space
			
			var toks = line.Split(new Char[] {'\t'}, System.StringSplitOptions.RemoveEmptyEntries);
			// Empty entries are removed, so a line with a blank column yields fewer than five
			// tokens and is skipped rather than stored with an empty field.
			int len = toks.Length;
			
			if (len != NumTokens)
			{
				continue;
			}
		
			// make a rowinfo 
			var key = toks[0];
			if(key.Length==0)
			{
				continue;
			}
			
			RowGroup	rg = null;

			// A repeated key appends another row to the same group, which becomes instance 1, 2
			// and so on.
			if (m_Dictionary.ContainsKey(key))
			{
				rg = m_Dictionary[key];
			}
			else
			{
				rg = new RowGroup();
				m_Dictionary.Add(key, rg);
			}

			Row	r = new Row();

			for(int i=1;i<len;i++)
			{
				r.m_Fields[i-1] = toks[i];
			}
			rg.m_Rows.Add(r);

		} // end of foreach

	} // end of Parse

	public static int NumInstances( string key )
	{
		RowGroup rg = null;

		if (m_Dictionary.TryGetValue( key, out rg ))
		{
			return rg.m_Rows.Count;
		}
		return 0;
	}
		

	/// <summary>
	/// Returns null for an unknown key, but an instance or field index outside the stored range
	/// throws.
	/// </summary>
	public static string Field( string key, int instance, int field )
	{
		RowGroup rg = null;

		if (m_Dictionary.TryGetValue( key, out rg ))
		{
			var row = rg.m_Rows[instance];

			return row.m_Fields[field];
		}
		return null;
	}

	// ---------------------------------------------------------------------

	class Row
	{
		public 	String[]		m_Fields = new String[NumFields] ;
	}

	class RowGroup
	{
		public	List<Row>		m_Rows = new List<Row>();
	}

}
