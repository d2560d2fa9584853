/*
 * Builds a static map from ids to scene names out of tab-separated text, given either directly or
 * as a TextAsset, with a fallback to the resource named by m_Name. Each Parse call replaces the
 * previous map. GetScene reads from the map, which stays null until some Parse has run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Dravevia;


public static class IdToSceneMap
{
    // Load a TSV file into a static id->Scene mapping

    static Dictionary<string, string> m_Dictionary;

    static int NumFields = 2;
    static string m_Name = "IdToSceneMap";

    public static void Parse(TextAsset file)
    {
        m_Dictionary = new Dictionary<string, string>();
        if (file == null)
        {
            // With no file given, the text asset is loaded from Resources under m_Name.
            file = (TextAsset)Resources.Load(m_Name, typeof(TextAsset));
        }

        ParseText(file.text);
    }
    
    public static void Parse(string text)
    {
        m_Dictionary = new Dictionary<string, string>();
        ParseText(text);
    }

    static void ParseText(string text)
    {
        TextUtils.LineFilter filter = new TextUtils.LineFilter();
        filter.m_StartsWith.m_Ignore = new[] { "//" };
        string[] lines = TextUtils.Lines(text, filter);
        foreach (string line in lines)
        {
            // Skip any bad lines
            string[] fields = line.Split(new[] { '\t' }, StringSplitOptions.RemoveEmptyEntries);
            int numFields = fields.Length;
            // Only lines with exactly two fields are kept. Because empty entries are removed,
            // "a\t\tb" still counts as two.
            if (numFields != NumFields)
            {
                continue;
            }


            // Process values
            string id = fields[0];
            string field = fields[1];

            // On a repeated id, Dictionary.Add throws even after the assert.
            Dev.Assert(!m_Dictionary.ContainsKey(id), "Duplicated id (" + id + ") in file " + m_Name);
            m_Dictionary.Add(id, field);
        }
    }

    public static string GetScene(string id)
    {
        // Unknown ids yield null.
        string level = null;
        bool success = m_Dictionary.TryGetValue(id, out level);
        if (success)
        {    
            return level;
        }
        return null;
    }


}
