/*
 * Loads a tab-separated stunt parts access file into two fixed-size static tables and answers
 * lookups against them. One table, keyed by challenge level and stunt number, records which
 * chassis classes (compact, sports, utility) a stunt allows at that level. The other, keyed by car
 * class and stunt number, holds fixed part IDs plus allowed and restricted ID lists.
 * PreParseTGStuntsPartsAccess must run before any lookup, because every query reads the arrays as
 * they stand. Each parse resets the part table but not the chassis-class table.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class StuntCarPartDataManager
{
    /// <summary>
    /// Row index is challengetype * 80 + stunt number; for example Expert (2) for stunt 5 is row
    /// 165. Stunt numbers must stay within 0–79.
    /// </summary>
    private static cpstuntdata[] parsedStuntClassPerChallengeData = new cpstuntdata[320]; // 4 challenge types X 80 stunts
    /// <summary>
    /// Row index is carclass * 80 + stunt number; for example C_Sports (1) for stunt 12 is row 92.
    /// </summary>
    private static cpperclassdata[] parsedStuntCarParts = new cpperclassdata[240];	// 3 classes X 80 challenges

    // Which parts are fixed, which can be customised
    public struct cpperclassdata
    {
        /// <summary>
        /// 1 once a FixedParts line has been parsed for this row, otherwise 0 after the reset in
        /// the parser.
        /// </summary>
        public int isfixed;
        /// <summary>
        /// Part ID fields hold String.Empty unless a FixedParts line named that slot.
        /// </summary>
        public string chassisID;
        public string engineID;
        public string gearboxID;
        public string brakesID;
        public string wheelsID;
        public string frontID;
        public string roofID;
        public string rearID;
        public string sidesID;
        /// <summary>
        /// Both lists hold 10 slots and end at the first empty string. Allowed lists may include
        /// section headings such as T_Roof followed by IDs and an endsection marker, which
        /// IsThisItemAllowedForStuntAndCarclass interprets. Restricted lists are read as a flat
        /// list of IDs.
        /// </summary>
        public string[] allowedIDs;
        public string[] restrictedIDs;
    }

    // One overall data gathering structure
    public struct cpstuntdata
    {
        public string stuntname;
        /// <summary>
        /// 0–3 for Novice, Rookie, Expert and Pro, as set by the parser.
        /// </summary>
        public int challengetype;
        /// <summary>
        /// The lookups treat only the value 1 as allowed; any other integer counts as not allowed.
        /// </summary>
        public int compactallowed;
        public int sportsallowed;
        public int utilityallowed;
    }

    private static Dictionary<string, int> ada;
    private static Dictionary<string, int> adb;
    private static Dictionary<string, int> adc;
    private static Dictionary<string, int> ade;



    // parse the textfile holding information about what chassis classes are allowed for each stunt+challenge
    // and fill up a structure containing all that data. Then the rest of the game can ask for any individual items.
    public static void PreParseTGStuntsPartsAccess(TextAsset file)
    {
        // A null argument falls back to the TextAsset named TG_StuntsPartsAccess, loaded from a
        // Resources folder.
        if (file == null)
        {
            string filename = "TG_StuntsPartsAccess";
            file = (TextAsset)Resources.Load(filename, typeof(TextAsset));
        }

        int i = 0;

        // Every one of the 240 part rows is reset to isfixed 0, empty IDs and new 10-slot lists
        // whose first slot is empty, meaning no entries. Rows the file does not mention keep these
        // values.
        for (i = 0; i < 240; i++)
        {
            parsedStuntCarParts[i].isfixed = 0;

            parsedStuntCarParts[i].chassisID = String.Empty;
            parsedStuntCarParts[i].engineID = String.Empty;
            parsedStuntCarParts[i].gearboxID = String.Empty;
            parsedStuntCarParts[i].brakesID = String.Empty;
            parsedStuntCarParts[i].wheelsID = String.Empty;
            parsedStuntCarParts[i].frontID = String.Empty;
            parsedStuntCarParts[i].roofID = String.Empty;
            parsedStuntCarParts[i].rearID = String.Empty;
            parsedStuntCarParts[i].sidesID = String.Empty;

            parsedStuntCarParts[i].allowedIDs = new string[10];
            parsedStuntCarParts[i].allowedIDs[0] = string.Empty;

            parsedStuntCarParts[i].restrictedIDs = new string[10];
            parsedStuntCarParts[i].restrictedIDs[0] = string.Empty;

        }
        // Only lines that pass this filter are parsed. Field 0 of each parsed line is never read,
        // because j starts at 1.
        var filter = new Dravevia.TextUtils.LineFilter();
        filter.m_StartsWith.m_Require = new string[] { "#" };
        string[] lines = Dravevia.TextUtils.Lines(file.text, filter);

        foreach (string entry in lines)
        {
            // Empty entries are dropped, so two adjacent tabs do not create a blank field; a
            // missing cell shifts every later field one place to the left.
            string[] parsedfileline = entry.Split(new Char[] { '\t' }, StringSplitOptions.RemoveEmptyEntries);
            int j = 1;
            bool success = false;
            string tempstring;

            // Field 1 is the stunt name, field 2 the stunt number and field 3 a keyword that
            // decides the kind of line.
            string tempstunt = parsedfileline[j++];

            tempstring = parsedfileline[j++];
            int tempint1;

            // If the parse fails, TryParse leaves tempint1 at 0, so the line is filed under stunt
            // number 0.
            success = Int32.TryParse(tempstring, out tempint1);

            tempstring = parsedfileline[j++];

            int tempint2 = 0;
            // A value of -1 marks the line as a chassis-class line; a C_ keyword replaces it with
            // the car class 0–2.
            int tempint3 = -1;

            // An unknown keyword matches nothing and leaves tempint2 at 0 and tempint3 at -1, so
            // the line is read as a Novice chassis-class line.
            switch (tempstring)
            {
                case "Novice":
                    tempint2 = 0;
                    break;
                case "Rookie":
                    tempint2 = 1;
                    break;
                case "Expert":
                    tempint2 = 2;
                    break;
                case "Pro":
                    tempint2 = 3;
                    break;
                case "C_Compact":
                    tempint3 = 0;
                    break;
                case "C_Sports":
                    tempint3 = 1;
                    break;
                case "C_Utility":
                    tempint3 = 2;
                    break;
                default:
                    break;
            }

            if (tempint3 == -1)
            {
                // For example, a Pro line for stunt 7 is stored in row 3 * 80 + 7 = 247.
                int currentrow = tempint2 * 80 + tempint1;

                parsedStuntClassPerChallengeData[currentrow].stuntname = tempstunt;
                parsedStuntClassPerChallengeData[currentrow].challengetype = tempint2;

                // The next three fields are the compact, sports and utility flags, in that order;
                // Dev.Assert reports any field that is not an integer.
                tempstring = parsedfileline[j++];
                int validity;
                success = Int32.TryParse(tempstring, out validity);
                Dev.Assert(success);
                parsedStuntClassPerChallengeData[currentrow].compactallowed = validity;

                tempstring = parsedfileline[j++];
                success = Int32.TryParse(tempstring, out validity);
                Dev.Assert(success);
                parsedStuntClassPerChallengeData[currentrow].sportsallowed = validity;

                tempstring = parsedfileline[j++];
                success = Int32.TryParse(tempstring, out validity);
                Dev.Assert(success);
                parsedStuntClassPerChallengeData[currentrow].utilityallowed = validity;
            }
            else
            {
                int currentcarclass = tempint3;
                // For example, a C_Utility line for stunt 3 uses part row 2 * 80 + 3 = 163.
                int tempcarpart = currentcarclass * 80 + tempint1;

                // This field names the section, FixedParts, AllowedParts or RestrictedParts; any
                // other value leaves the row unchanged apart from the initial reset.
                tempstring = parsedfileline[j++];

                switch (tempstring)
                {
                    // Pairs of part type and ID follow until a "-1" field. A pair whose type is
                    // not one of the nine listed still consumes its ID but is ignored.
                    case "FixedParts":
                        parsedStuntCarParts[tempcarpart].isfixed = 1;

                        string temppartname = parsedfileline[j++];
                        while (temppartname != "-1")
                        {
                            string temppartid = parsedfileline[j++];
                            switch (temppartname)
                            {
                                case "T_Chassis":
                                    parsedStuntCarParts[tempcarpart].chassisID = temppartid;
                                    break;
                                case "T_Engine":
                                    parsedStuntCarParts[tempcarpart].engineID = temppartid;
                                    break;
                                case "T_Gearbox":
                                    parsedStuntCarParts[tempcarpart].gearboxID = temppartid;
                                    break;
                                case "T_Brakes":
                                    parsedStuntCarParts[tempcarpart].brakesID = temppartid;
                                    break;
                                case "T_Tyres":
                                    parsedStuntCarParts[tempcarpart].wheelsID = temppartid;
                                    break;
                                case "T_Front":
                                    parsedStuntCarParts[tempcarpart].frontID = temppartid;
                                    break;
                                case "T_Roof":
                                    parsedStuntCarParts[tempcarpart].roofID = temppartid;
                                    break;
                                case "T_Rear":
                                    parsedStuntCarParts[tempcarpart].rearID = temppartid;
                                    break;
                                case "T_Sides":
                                    parsedStuntCarParts[tempcarpart].sidesID = temppartid;
                                    break;
                                default:
                                    break;
                            }
                            temppartname = parsedfileline[j++];
                        }
                        break;
                    // Every field up to "-1" is copied in order, section headings and endsection
                    // markers included, so one line can carry several sections.
                    case "AllowedParts":
                        temppartname = parsedfileline[j++];
                        int tempindex3 = 0;
                        while (temppartname != "-1")
                        {
                            parsedStuntCarParts[tempcarpart].allowedIDs[tempindex3] = temppartname;
                            tempindex3++;
                            temppartname = parsedfileline[j++];
                        }
                        // Writes the empty-string terminator, so a list fits at most nine entries
                        // before it.
                        parsedStuntCarParts[tempcarpart].allowedIDs[tempindex3] = String.Empty;
                        break;

                    // Same layout as AllowedParts: IDs up to "-1", then an empty terminator.
                    case "RestrictedParts":
                        temppartname = parsedfileline[j++];
                        tempindex3 = 0;
                        while (temppartname != "-1")
                        {
                            parsedStuntCarParts[tempcarpart].restrictedIDs[tempindex3] = temppartname;
                            tempindex3++;
                            temppartname = parsedfileline[j++];
                        }
                        parsedStuntCarParts[tempcarpart].restrictedIDs[tempindex3] = String.Empty;
                        break;
                    default:
                        break;
                }
            }
            i++;
        }
    }

    // check if a particular chassisclass is allowed for this stunt+challenge
    public static bool IsChassisTypeAllowed(string stuntname, int challengetype, int chassistype)
    {
        // Scans all 320 rows for a matching name and challenge level; a row whose flag for the
        // requested class is not 1 does not stop the scan, so a later matching row can still allow
        // the class.
        for (int i = 0; i < 320; i++)
        {
            if (parsedStuntClassPerChallengeData[i].stuntname == stuntname && parsedStuntClassPerChallengeData[i].challengetype == challengetype)
            {
                if (chassistype == (int)Chassis.Type.Compact)
                {
                    if (parsedStuntClassPerChallengeData[i].compactallowed == 1)
                    {
                        return true;
                    }
                }

                if (chassistype == (int)Chassis.Type.Sports)
                {
                    if (parsedStuntClassPerChallengeData[i].sportsallowed == 1)
                    {
                        return true;
                    }
                }

                if (chassistype == (int)Chassis.Type.Utility)
                {
                    if (parsedStuntClassPerChallengeData[i].utilityallowed == 1)
                    {
                        return true;
                    }
                }
            }
        }
        // False when no row matches, when the class is not allowed, or when chassistype is not one
        // of the three Chassis.Type values tested.
        return false;
    }

    // all of em
    public static bool IsChassisTypeAllowed(string stuntname, int challengetype, out bool compact, out bool sports, out bool utility)
    {
        // Only the first matching row is used. True means a row was found, even if all three flags
        // come out false.
        for (int i = 0; i < 320; i++)
        {
            if (parsedStuntClassPerChallengeData[i].stuntname == stuntname && parsedStuntClassPerChallengeData[i].challengetype == challengetype)
            {
                compact = (parsedStuntClassPerChallengeData[i].compactallowed == 1);
                sports = (parsedStuntClassPerChallengeData[i].sportsallowed == 1);
                utility = (parsedStuntClassPerChallengeData[i].utilityallowed == 1);

                return true;
            }
        }

        // With no matching row all three flags are false and the method returns false.
        compact = sports = utility = false;
        return false;
    }

    // these functions look up the fixed parts for a stunt and car class
    public static int FindisfixedForStuntAndCarclass(int stuntnum, int carclass)
    {
        // No bounds check: carclass 0–2 and stuntnum 0–79 keep the index inside the 240 rows.
        int carindex = (carclass * 80 + stuntnum);

        return parsedStuntCarParts[carindex].isfixed;
    }

    /// <summary>
    /// Like the other Find methods, returns String.Empty when no FixedParts line set this slot for
    /// the row.
    /// </summary>
    public static string FindChassisIDForStuntAndCarclass(int stuntnum, int carclass)
    {
        int carindex = (carclass * 80 + stuntnum);

        return parsedStuntCarParts[carindex].chassisID;
    }

    public static string FindEngineIDForStuntAndCarclass(int stuntnum, int carclass)
    {
        int carindex = (carclass * 80 + stuntnum);

        return parsedStuntCarParts[carindex].engineID;
    }

    public static string FindGearboxIDForStuntAndCarclass(int stuntnum, int carclass)
    {
        int carindex = (carclass * 80 + stuntnum);

        return parsedStuntCarParts[carindex].gearboxID;
    }

    public static string FindWheelsIDForStuntAndCarclass(int stuntnum, int carclass)
    {
        int carindex = (carclass * 80 + stuntnum);

        return parsedStuntCarParts[carindex].wheelsID;
    }
    //brake

    public static string FindBrakesIDForStuntAndCarclass(int stuntnum, int carclass)
    {
        int carindex = (carclass * 80 + stuntnum);

        return parsedStuntCarParts[carindex].brakesID;
    }

    //Sides

    public static string FindSidesIDForStuntAndCarclass(int stuntnum, int carclass)
    {
        int carindex = (carclass * 80 + stuntnum);

        return parsedStuntCarParts[carindex].sidesID;
    }

    //Roof

    public static string FindRoofIDForStuntAndCarclass(int stuntnum, int carclass)
    {
        int carindex = (carclass * 80 + stuntnum);

        return parsedStuntCarParts[carindex].roofID;
    }

    //rear

    public static string FindRearIDForStuntAndCarclass(int stuntnum, int carclass)
    {
        int carindex = (carclass * 80 + stuntnum);

        return parsedStuntCarParts[carindex].rearID;
    }

    //Front

    public static string FindFrontIDForStuntAndCarclass(int stuntnum, int carclass)
    {
        int carindex = (carclass * 80 + stuntnum);

        return parsedStuntCarParts[carindex].frontID;
    }



    // ok now this is primarily for the carganganger to call, for each slot of a random car.
    // this will tell it whether it's allowed to choose an item of that slot type with that IDstring and use it for the current loaded stunt and challenge
    public static int IsThisItemAllowedForStuntAndCarclass(int stuntnum, int carclass, CarPartData.carpartType type, string IDstring)
    {
        // An empty ID is always allowed and skips both lists.
        if (IDstring == String.Empty)
        {
            return 1;
        }



        int carindex = (carclass * 80 + stuntnum);

        // The allowed list is checked first. Example: for [T_Roof, R1, R2, endsection, ""], a
        // T_Roof query for R2 returns 1, one for R3 returns 0, and a T_Tyres query passes the
        // section by and goes on to the restricted list.
        if (parsedStuntCarParts[carindex].allowedIDs[0] != String.Empty)  // if there are any allowed types in here
        {
            for (int j = 0; (parsedStuntCarParts[carindex].allowedIDs[j] != String.Empty && j < 10); j++)
            {
                int i = j;

                // Only five headings are recognised; any other entry, such as an ID outside a
                // recognised section, is stepped over one slot at a time.
                switch (parsedStuntCarParts[carindex].allowedIDs[i])
                {
                    case "T_Chassis":
                        j++;
                        // The scan stops only at endsection, so every recognised section must be
                        // closed by that marker inside the list.
                        while (parsedStuntCarParts[carindex].allowedIDs[j] != "endsection")
                        {
                            if (type == CarPartData.carpartType.T_Chassis && parsedStuntCarParts[carindex].allowedIDs[j] == IDstring)
                            {
                                return 1;
                            }
                            j++;
                        }
                        // Reaching endsection without a match rejects the item only when this
                        // section is for its own part type; otherwise the loop moves past the
                        // marker.
                        if (type == CarPartData.carpartType.T_Chassis)
                        {
                            return 0;
                        }
                        break;
                    case "T_Roof":
                        j++;
                        while (parsedStuntCarParts[carindex].allowedIDs[j] != "endsection")
                        {
                            if (type == CarPartData.carpartType.T_Roof && parsedStuntCarParts[carindex].allowedIDs[j] == IDstring)
                            {
                                return 1;
                            }
                            j++;
                        }
                        if (type == CarPartData.carpartType.T_Roof)
                        {
                            return 0;
                        }
                        break;
                    case "T_Tyres":
                        j++;
                        while (parsedStuntCarParts[carindex].allowedIDs[j] != "endsection")
                        {
                            if (type == CarPartData.carpartType.T_Tyres && parsedStuntCarParts[carindex].allowedIDs[j] == IDstring)
                            {
                                return 1;
                            }
                            j++;
                        }
                        if (type == CarPartData.carpartType.T_Tyres)
                        {
                            return 0;
                        }
                        break;
                    case "T_Front":
                        j++;
                        while (parsedStuntCarParts[carindex].allowedIDs[j] != "endsection")
                        {
                            if (type == CarPartData.carpartType.T_Front && parsedStuntCarParts[carindex].allowedIDs[j] == IDstring)
                            {
                                return 1;
                            }
                            j++;
                        }
                        if (type == CarPartData.carpartType.T_Front)
                        {
                            return 0;
                        }

                        break;
                    case "T_Rear":
                        j++;
                        while (parsedStuntCarParts[carindex].allowedIDs[j] != "endsection")
                        {
                            if (type == CarPartData.carpartType.T_Rear && parsedStuntCarParts[carindex].allowedIDs[j] == IDstring)
                            {
                                return 1;
                            }
                            j++;
                        }
                        if (type == CarPartData.carpartType.T_Rear)
                        {
                            return 0;
                        }
                        break;
                }
            }
        }


        // Any restricted ID equal to IDstring rejects the item, whatever its part type.
        if (parsedStuntCarParts[carindex].restrictedIDs[0] != String.Empty)  // if there are any restricted types in here
        {
            for (int j = 0; (parsedStuntCarParts[carindex].restrictedIDs[j] != String.Empty && j < 10); j++)
            {
                if (parsedStuntCarParts[carindex].restrictedIDs[j] == IDstring)
                {
                    return 0;
                }
            }
        }

        // Allowed when no section for this part type exists and no restriction matched.
        return 1;
    }

}
