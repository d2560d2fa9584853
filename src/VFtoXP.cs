using System;
using UnityEngine;

//-------------------------------------------------------------------------

//-------------------------------------------------------------------------
// VIEWERS TO XP
public class VFtoXP : MonoBehaviour
{
    //Assumes a TextAsset created in Unity for the file

    const int NumFields = 2;

    const int MAXXPLEVELS = 150;

    //------------------------------------
    private static int numXPlevelsfound;     //set automatically

    //this is the important XP value - viewers to XP  - index = XP and VF = viewer figure
    private static int[] VF = new int[MAXXPLEVELS];
    //-------------------------------------

    public static void PreParseTG_ViewerstoXPlink(TextAsset file )
    {
        //the file is stored in a table - we need to take the XP to complete line
        //and match the nth element of this number with the VF figure for that level
        //that is what the lookup actually tells us - where we need to be to comlete the nth level

        for (int i = 0; i < MAXXPLEVELS; ++i)
        {
            // Every call starts from an empty table, so reparsing a different file leaves none of
            // the old values behind.
            VF[i] = 0;
        }
        numXPlevelsfound = 0;    //we'll keep count of the number of levels found here


        // With no asset passed in, the table is loaded from Resources by name; a missing resource
        // would fail at file.text below.
        if (file == null)
        {
            string path = "TG_ViewerstoXPlink";
            file = (TextAsset)Resources.Load(path, typeof(TextAsset));
        }

        Dravevia.TextUtils.LineFilter filter = new Dravevia.TextUtils.LineFilter();
        // Lines starting with "//" are filtered out, so the file can carry comments beside its
        // tab-separated rows.
        filter.m_StartsWith.m_Ignore = new string[] { "//" };

        string[] splitLines = (Dravevia.TextUtils.Lines(file.text, filter));

        foreach (string line in splitLines)
        {
            //read line from text file - field [0] is the level, field [1] the VF figure
            string[] fields = line.Split(new char[] { '\t' }, StringSplitOptions.RemoveEmptyEntries);

            int nfields = fields.Length;

            // Rows without exactly two non-empty tab-separated fields are skipped silently, as are
            // rows where either field does not parse.
            if (nfields == NumFields)
            {
                bool ok = false;
                int index;
                ok = int.TryParse(fields[0], out index);
                if (ok)
                {
                    int vf;
                    ok = int.TryParse(fields[1], out vf);
                    if (ok)
                    {
                        //store lookup locally
                        VF[index] = vf;
                        // This counts parsed rows, not the highest index, so a file with gaps or
                        // repeated indices makes the count differ from the filled range.
                        numXPlevelsfound++;
                    }
                }
            }
        }
        

    }


    //------------------------
    /// <summary>
    /// Gets the total number XP levels.
    /// </summary>
    /// <returns>The total number XP levels.</returns>
    public static int GetTotalNumXPlevels()
    {
        return numXPlevelsfound;
    }


    //------------------------
    /// <summary>
    /// Gets the VF needed for next XP level
    /// </summary>
    /// <returns>The VF for next XP level.</returns>
    /// <param name="num">num.....1, 2, 3 (Level)</param>
    public static int GetVFforAGivenLevel( int num )
    {
        // There is no bounds check; num must be between 0 and MAXXPLEVELS - 1.
        return VF[num];
    }

    //-----------------------------
    public static int GetXPforAGivenXPPointsFigure( int num )
    {
        // This returns the highest level i with VF[i] <= num. For example, with VF = {0, 100, 250}
        // and num = 100, the loop picks level 1 and the check after it keeps 1.
        int level = 0;

        //go through the table looking for what level we're at
        int i = 0;
        for (i = 0; i < numXPlevelsfound - 1; i++)
        {
            // The upper bound is inclusive of VF[i + 1], so a value exactly on a threshold matches
            // both i and i + 1; the later i wins.
            if ( (num >= VF[i]) && ( num < ( VF[ i + 1 ] + 1 )))
            {
                level = i;
            }
        }

        // After the loop i is numXPlevelsfound - 1, so anything at or above the last threshold
        // maps to the last level.
        if (num >= VF[i]) level = i;

        return level;
    }

    //----------------
    public static int GetGapToLastXP( int vf )
    {
        int XPlevel = GetXPforAGivenXPPointsFigure( vf );
        return vf - VF[XPlevel];
    }

    //---------------
    public static int GetGapToNextXP( int vf )
    {
        int XPlevel = GetXPforAGivenXPPointsFigure( vf );

        if(XPlevel + 1 < numXPlevelsfound )
            return VF[XPlevel+1] - vf;

        // At the last level there is no next threshold, so a very large gap is returned, which
        // keeps the progress bar near empty.
        return 100000000;
    }

    //-------
    public static float GetPercentBetweenXPlevels(int vf)
    {
        float f2 = (float)GetGapToLastXP( vf );
        float f1 = (float)GetGapToNextXP( vf );
        // For example, a gap of 50 behind and 150 ahead gives 50 / 200 * 100 = 25. If both gaps
        // are zero the result is NaN.
        float ppc = ( (f2 / (f2+f1) ) * 100);
        return ppc;
    }
}
