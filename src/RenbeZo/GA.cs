using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Security.Cryptography;
using System.Xml;

namespace RenbeZo
{
    /// <summary>
    /// Main RenbeZo implementatation
    /// </summary>
    public sealed class GA
    {
        /// <summary>
        /// In-memory copy of the settings file. The three backing properties write through into it,
        /// and WriteSettingsFile saves it after every stored event and after a confirmed user id.
        /// When saving, keys already present here win over the values on disk.
        /// </summary>
        private Dictionary<string, string> settings;

        /// <summary>
        /// Once true, UploadData's upload loop ends and every later call to UploadData returns at
        /// its first branch. Only the constructor sets it back to false, so the flag lasts for the
        /// rest of the process.
        /// </summary>
        private bool connectionError;
        /// <summary>
        /// Stops a second UploadData coroutine from running while one is active. It is set when an
        /// upload begins and cleared when the files run out, when burst mode completes, when no
        /// user id could be obtained, or when the offline branch reaches the attempt limit.
        /// </summary>
        private bool currentlyProcessing;
        /// <summary>
        /// Counts upload attempts that failed, timed out, found no user id, or found the network
        /// unreachable during this process. Successes do not reset it, so it is compared with
        /// GA_MAX_EVENT_REQUESTS as a running total.
        /// </summary>
        private int connectionAttemptsThisSession;
        
        // private vars that are backed by the settings dictionary
        private string _lastSessionId;
        /// <summary>
        /// Write-through property: every assignment also updates settings["LastSessionId"], so the
        /// value reaches disk at the next WriteSettingsFile. AddSessionId and Engagement set it,
        /// and the failure events read it because they are raised where no session id is passed in.
        /// </summary>
        private string lastSessionId
        {
            get { return _lastSessionId; }
            set { _lastSessionId = value;
                  settings["LastSessionId"] = _lastSessionId;
            }
        }

        private string _userId;
        /// <summary>
        /// Write-through property like lastSessionId. The constructor and GAInit's fallback
        /// branches assign _userId directly, which is consistent because those values either came
        /// from the dictionary or, in the null case, the dictionary has no UserId key at all.
        /// </summary>
        private string userId
        {
            get { return _userId; }
            set { _userId = value;
                  settings["UserId"] = _userId;
            }
        }

        private int _rowId;
        /// <summary>
        /// Row id stamped on each record. It is stored in settings as a decimal string so numbering
        /// continues after a restart. The server acknowledges uploads by these ids, and
        /// UploadedEvents matches against them.
        /// </summary>
        private int rowId
        {
            get { return _rowId; }
            set { 
                _rowId = value;
                settings["RowId"] = _rowId.ToString();
            }
        }

        private string apiKey;
        private string apiUrl;
        private string engageApiUrl;

        /// <summary>
        /// Turns on Debug.Log tracing throughout the class; it has no effect on what is stored or
        /// sent.
        /// </summary>
        public bool GA_DEBUG;
        /// <summary>
        /// LAZY waits GA_REQUEST_DELAY after each successful file upload and then moves on to the
        /// next file. BURST ends the coroutine after one successful upload.
        /// </summary>
        public GA_UPLOAD_MODE GA_MODE;
        /// <summary>
        /// Chooses whether Engagement sends a GET or a POST; any other value makes Engagement
        /// return null.
        /// </summary>
        public GA_ENGAGE_MODE GA_ENGAGE_MODE;

        /// <summary>
        /// A null value means not configured, and the matching getter then returns its built-in
        /// default. A setter that rejects a value throws before assigning, so the previous value
        /// stays in place.
        /// </summary>
        private int? _GA_MAX_FILE_SIZE;
        private int? _GA_MAX_STORE_SIZE;
        private int? _GA_MAX_USER_REQUESTS;
        private int? _GA_MAX_EVENT_REQUESTS;
        private float? _GA_REQUEST_DELAY;
        private float? _GA_REQUEST_ERROR_DELAY;
        private float? _GA_REQUEST_TIMEOUT;
        private float? _GA_UPLOAD_TIMEOUT;
        private float? _GA_ENGAGE_TIMEOUT;
        private float? _GA_REQUEST_POLLING_FREQUENCY;
        private float? _GA_ENGAGE_POLLING_FREQUENCY;

        /// <summary>
        /// Folder for event files, for example "&lt;persistentDataPath&gt;/data/". GetNewestFile
        /// creates it on demand, and the other file methods treat a missing folder as empty.
        /// </summary>
        public string DATA_DIRECTORY = String.Format ("{0}/{1}/", Application.persistentDataPath, "data");
        /// <summary>
        /// Each line of the settings file holds a key and a value separated by a tab;
        /// LoadSettingsFile and WriteSettingsFile share this format.
        /// </summary>
        public string SETTINGS_FILE_NAME = Application.persistentDataPath + "/GASettings.ini";

        public string VERSION = "1.4.3";
        public string API_VERSION = "1";

        /// <summary>
        /// Runs once, when the static instance field is initialised. It reads the settings file and
        /// restores the user id, row id and last session id from it, so events recorded later carry
        /// on from the previous run.
        /// </summary>
        private GA ()
        {
            // load instance variables from settings dictionary, assigning defaults when required
            settings = LoadSettingsFile(new Dictionary<string, string>());
            // Without a saved UserId, _userId stays null, and UploadData will ask the server for
            // one before it uploads.
            if (settings.ContainsKey("UserId"))
            {
                this._userId = settings["UserId"];
            }
            if (settings.ContainsKey("RowId"))
            {
                // TryParse sets _rowId to 0 when it fails, but the explicit reset below keeps the
                // intent plain.
                bool parseSuccess = Int32.TryParse(settings["RowId"], out this._rowId);

                // ensure clean
                if (!parseSuccess) {
                    // After a reset to 0, the next AddRecordId produces id 1, so ids stay
                    // positive, as ValidateUpload requires.
                    this._rowId = 0;
                }
            } else {
                // With no RowId saved, as on a first launch, numbering also starts from 1 with the
                // first record.
                this._rowId = 0;
            }
            if (settings.ContainsKey("LastSessionId"))
            {
                // Restored so the failure events have a session id even before this run has logged
                // any event.
                this._lastSessionId = settings["LastSessionId"];
            }

            // default member variables per session
            this.connectionError = false;
            // Attempts are counted per process, so a fresh launch gets the full
            // GA_MAX_EVENT_REQUESTS budget again.
            this.connectionAttemptsThisSession = 0;
        }

        // implements a singleton
        private static readonly GA instance = new GA ();
        /// <summary>
        /// The only way to reach the class, because the constructor is private; every caller shares
        /// the same settings, counters and upload state.
        /// </summary>
        public static GA Instance 
        {
            get { return instance; }
        }

        #region "Config overrides, to allow setting early but cache after"

        /// <summary>
        /// Size in bytes at which StoreEvent starts a new data file. The default is 100000, and
        /// values from 1000 to 1000000 inclusive are accepted; for example, 500 throws
        /// GAInvalidConfigurationException. The check happens before the append, so a file can grow
        /// past the limit by one record.
        /// </summary>
        public int GA_MAX_FILE_SIZE
        {
            // The same null-means-default pattern is used by every getter in this region.
            get { return (this._GA_MAX_FILE_SIZE == null ? 100000 : (int) this._GA_MAX_FILE_SIZE); }
            set
            {
                // UpperLimit and LowerLimits, must not be outside these range
                var UPPER_LIMIT = 1000000;
                var LOWER_LIMIT = 1000;
                // Both bounds are inclusive, so exactly 1000 or exactly 1000000 is accepted.
                if (value <= UPPER_LIMIT && value >= LOWER_LIMIT)
                {
                    this._GA_MAX_FILE_SIZE = value;
                }
                else
                {
                    throw new GAInvalidConfigurationException(
                        String.Format("[RenbeZo] Invalid GA_MAX_FILE_SIZE, must be between {0} and {1} inclusive", LOWER_LIMIT, UPPER_LIMIT));    
                }
            }
        }

        /// <summary>
        /// Total bytes allowed across all data files, 5000000 by default, accepted from 4000 to
        /// 20000000. Once CanStoreEvent finds the total at or above this, new events are dropped
        /// rather than written.
        /// </summary>
        public int GA_MAX_STORE_SIZE
        {
            get { return (this._GA_MAX_STORE_SIZE == null ? 5000000 : (int) this._GA_MAX_STORE_SIZE); }
            set
            {
                // UpperLimit and LowerLimits, must not be outside these range
                var UPPER_LIMIT = 20000000;
                var LOWER_LIMIT = 4000;
                // As above, both limits are inclusive.
                if (value <= UPPER_LIMIT && value >= LOWER_LIMIT)
                {
                    this._GA_MAX_STORE_SIZE = value;
                }
                else
                {
                    throw new GAInvalidConfigurationException(
                        String.Format("[RenbeZo] Invalid GA_MAX_STORE_SIZE, must be between {0} and {1} inclusive", LOWER_LIMIT, UPPER_LIMIT));
                }
            }
        }

        /// <summary>
        /// Caps how many user id requests one UploadData run makes before it gives up for that run.
        /// The default is 5, and values from 1 to 20 are accepted.
        /// </summary>
        public int GA_MAX_USER_REQUESTS
        {
            get { return (this._GA_MAX_USER_REQUESTS == null ? 5 : (int) this._GA_MAX_USER_REQUESTS); }
            set
            {
                // UpperLimit and LowerLimits, must not be outside these range
                var UPPER_LIMIT = 20;
                var LOWER_LIMIT = 1;
                if (value <= UPPER_LIMIT && value >= LOWER_LIMIT)
                {
                    this._GA_MAX_USER_REQUESTS = value;
                }
                else
                {
                    throw new GAInvalidConfigurationException(
                        String.Format("[RenbeZo] Invalid GA_MAX_USER_REQUESTS, must be between {0} and {1} inclusive", LOWER_LIMIT, UPPER_LIMIT));
                }
            }
        }

        /// <summary>
        /// Threshold for connectionAttemptsThisSession. Reaching it sets connectionError and logs a
        /// ConnectConnectionFailure event. The default is 5, and values from 1 to 20 are accepted.
        /// </summary>
        public int GA_MAX_EVENT_REQUESTS
        {
            get { return (this._GA_MAX_EVENT_REQUESTS == null ? 5 : (int) this._GA_MAX_EVENT_REQUESTS); }
            set
            {
                // UpperLimit and LowerLimits, must not be outside these range
                var UPPER_LIMIT = 20;
                var LOWER_LIMIT = 1;
                if (value <= UPPER_LIMIT && value >= LOWER_LIMIT)
                {
                    this._GA_MAX_EVENT_REQUESTS = value;
                }
                else
                {
                    throw new GAInvalidConfigurationException(
                        String.Format("[RenbeZo] Invalid GA_MAX_EVENT_REQUESTS, must be between {0} and {1} inclusive", LOWER_LIMIT, UPPER_LIMIT));
                }
            }
        }

        /// <summary>
        /// Seconds to wait after a user id request that finished, and between files in LAZY mode.
        /// The default is 30, and only a lower bound of 1 is checked.
        /// </summary>
        public float GA_REQUEST_DELAY
        {
            get { return (this._GA_REQUEST_DELAY == null ? 30 : (float) this._GA_REQUEST_DELAY); }
            set
            {
                // UpperLimit and LowerLimits, must not be outside these range
                var LOWER_LIMIT = 1;
                // There is no upper bound, so any large value is accepted and simply lengthens the
                // wait.
                if (value >= LOWER_LIMIT)
                {
                    this._GA_REQUEST_DELAY = value;
                }
                else
                {
                    throw new GAInvalidConfigurationException(
                        String.Format("[RenbeZo] Invalid GA_REQUEST_DELAY, must be greater than or equal to {0} seconds", LOWER_LIMIT));
                }
            }
        }

        /// <summary>
        /// Seconds to wait after a failed or timed-out request. The default is 60, and values below
        /// 5 are rejected.
        /// </summary>
        public float GA_REQUEST_ERROR_DELAY
        {
            get { return (this._GA_REQUEST_ERROR_DELAY == null ? 60 : (float) this._GA_REQUEST_ERROR_DELAY); }
            set
            {
                // UpperLimit and LowerLimits, must not be outside these range
                var LOWER_LIMIT = 5;
                if (value >= LOWER_LIMIT)
                {
                    this._GA_REQUEST_ERROR_DELAY = value;
                }
                else
                {
                    throw new GAInvalidConfigurationException(
                        String.Format("[RenbeZo] Invalid GA_REQUEST_ERROR_DELAY, must be greater than or equal to {0} seconds", LOWER_LIMIT));
                }
            }
        }

        /// <summary>
        /// Seconds UploadData polls a user id request before treating it as timed out. The default
        /// is 10, and the minimum is 0.2.
        /// </summary>
        public float GA_REQUEST_TIMEOUT
        {
            get { return (this._GA_REQUEST_TIMEOUT == null ? 10 : (float) this._GA_REQUEST_TIMEOUT); }
            set
            {
                // UpperLimit and LowerLimits, must not be outside these range
                var LOWER_LIMIT = 0.2f;
                if (value >= LOWER_LIMIT)
                {
                    this._GA_REQUEST_TIMEOUT = value;
                }
                else
                {
                    throw new GAInvalidConfigurationException(
                        String.Format("[RenbeZo] Invalid GA_REQUEST_TIMEOUT, must be greater than or equal to {0} seconds", LOWER_LIMIT));   
                }
            }
        }

        /// <summary>
        /// Seconds UploadData polls an upload request before giving up on it. The default is 60,
        /// and the minimum is 1.
        /// </summary>
        public float GA_UPLOAD_TIMEOUT
        {
            get { return (this._GA_UPLOAD_TIMEOUT == null ? 60 : (float) this._GA_UPLOAD_TIMEOUT); }
            set
            {
                // UpperLimit and LowerLimits, must not be outside these range
                var LOWER_LIMIT = 1;
                if (value >= LOWER_LIMIT)
                {
                    this._GA_UPLOAD_TIMEOUT = value;
                }
                else
                {
                    throw new GAInvalidConfigurationException(
                        String.Format("[RenbeZo] Invalid GA_UPLOAD_TIMEOUT, must be greater than or equal to {0} seconds", LOWER_LIMIT));   
                }
            }
        }

        /// <summary>
        /// The default equals the minimum, 0.2 seconds, so it can be raised but never lowered.
        /// </summary>
        public float GA_ENGAGE_TIMEOUT
        {
            get { return (this._GA_ENGAGE_TIMEOUT == null ? 0.2f : (float) this._GA_ENGAGE_TIMEOUT); }
            set
            {
                // UpperLimit and LowerLimits, must not be outside these range
                var LOWER_LIMIT = 0.2f;
                if (value >= LOWER_LIMIT)
                {
                    this._GA_ENGAGE_TIMEOUT = value;
                }
                else
                {
                    throw new GAInvalidConfigurationException(
                        String.Format("[RenbeZo] Invalid GA_ENGAGE_TIMEOUT, must be greater than or equal to {0} seconds", LOWER_LIMIT));
                }
            }
        }

        /// <summary>
        /// Seconds between isDone checks in UploadData. Each check adds this amount to the timeout
        /// counter, so the real timeout rounds up to a multiple of it: with a 10 second timeout and
        /// 0.3 here, polling stops after about 34 waits, or 10.2 seconds.
        /// </summary>
        public float GA_REQUEST_POLLING_FREQUENCY
        {
            get { return (this._GA_REQUEST_POLLING_FREQUENCY == null ? 0.1f : (float) this._GA_REQUEST_POLLING_FREQUENCY); }
            set
            {
                // UpperLimit and LowerLimits, must not be outside these range
                var LOWER_LIMIT = 0.1f;
                if (value >= LOWER_LIMIT)
                {
                    this._GA_REQUEST_POLLING_FREQUENCY = value;
                }
                else
                {
                    throw new GAInvalidConfigurationException(
                        String.Format("[RenbeZo] Invalid GA_REQUEST_POLLING_FREQUENCY, must be greater than or equal to {0} seconds", LOWER_LIMIT));
                }
            }
        }

        public float GA_ENGAGE_POLLING_FREQUENCY
        {
            get { return (this._GA_ENGAGE_POLLING_FREQUENCY == null ? 0.1f : (float) this._GA_ENGAGE_POLLING_FREQUENCY); }
            set
            {
                // UpperLimit and LowerLimits, must not be outside these range
                var LOWER_LIMIT = 0.1f;
                if (value >= LOWER_LIMIT)
                {
                    this._GA_ENGAGE_POLLING_FREQUENCY = value;
                }
                else
                {
                    throw new GAInvalidConfigurationException(
                        String.Format("[RenbeZo] Invalid GA_ENGAGE_POLLING_FREQUENCY, must be greater than or equal to {0} seconds", LOWER_LIMIT));
                }
            }
        }

        #endregion

        #region "Public API Endpoints"

        /// <summary>
        /// May return null or empty until GAInit passes an id or UploadData obtains one from the
        /// server.
        /// </summary>
        public string GetUserId()
        {
            return this.userId;
        }

        // Init variables from unity editor
        public void GAInit(string userId, string apiUrl, string apiKey, string engageApiUrl)
        {
            // Stores the endpoint settings used to build every upload, user id and engagement URL.
            // An empty engageApiUrl makes Engagement throw.
            this.apiKey = apiKey;
            this.apiUrl = apiUrl;
            this.engageApiUrl = engageApiUrl;

            // detect user id changes and handle them
            if (!String.IsNullOrEmpty(userId))
            {
                // Goes through the property, so a new id passed here replaces the saved one at the
                // next settings write.
                this.userId = userId;
            } 
            // otherwise use past used userId, or null
            else if (settings.ContainsKey("UserId"))
            {
                // An empty or null argument keeps the id saved from an earlier run.
                this._userId = settings ["UserId"];
            } 
            else
            {
                // With no id passed and none saved, uploads will first ask the server for one, and
                // Engagement returns null until an id exists.
                this._userId = null;
            }
        }

        // Overload to support older config files
        public void GAInit(string userId, string apiUrl,string apiKey)
        {
            // Passes an empty engage URL, so callers that use this overload cannot make engagement
            // requests: Engagement throws for them.
            GAInit (userId, apiUrl, apiKey, String.Empty);
        }

        #endregion

        #region "API Format and Timestamping helpers"

        /// <summary>
        /// These helpers turn values into raw bytes. BitConverter uses the machine's byte order,
        /// which is little-endian on the usual Unity targets, so the server has to read multi-byte
        /// numbers in that order.
        /// </summary>
        private byte[] BytesForInt8(byte val)
        {
            return (new byte[] { val });
        }

        private byte[] BytesForInt16(Int16 val)
        {
            // Int16 produces 2 bytes, Int32 produces 4 and Int64 produces 8.
            return BitConverter.GetBytes(val);
        }

        private byte[] BytesForInt32(Int32 val)
        {
            return BitConverter.GetBytes(val);
        }

        private byte[] BytesForInt64(Int64 val)
        {
            return BitConverter.GetBytes(val);
        }

        private byte[] BytesForString(string val)
        {
            // UnicodeEncoding with default settings gives UTF-16 little-endian with no byte-order
            // mark, so each char takes 2 bytes.
            UnicodeEncoding encoding = new UnicodeEncoding();
            return encoding.GetBytes(val);
        }

        /// <summary>
        /// Writes the char count, not the byte count. "abc" is written as length 3 followed by 6
        /// bytes, so a reader must double the length to find the byte count.
        /// </summary>
        private byte[] BytesForStringLength(string val)
        {
            return BytesForInt32(val.Length);
        }

        /// <summary>
        /// The overload is chosen by the argument's static type, so the cast or declared type at
        /// each call site decides the field width. An Int32 revenue value takes 4 bytes, while an
        /// Int64 item value takes 8.
        /// </summary>
        private void AddNumber(List<byte> byteList, byte val)
        {
            byteList.AddRange(BytesForInt8(val));
        }

        private void AddNumber(List<byte> byteList, Int16 val)
        {
            byteList.AddRange(BytesForInt16(val));
        }

        private void AddNumber(List<byte> byteList, Int32 val)
        {
            byteList.AddRange(BytesForInt32(val));
        }

        private void AddNumber(List<byte> byteList, Int64 val)
        {
            byteList.AddRange(BytesForInt64(val));
        }

        /// <summary>
        /// Produces the same single byte as AddNumber(byte); callers use it for enum states and
        /// flag bytes.
        /// </summary>
        private void AddByte(List<byte> byteList, byte val)
        {
            byteList.AddRange(BytesForInt8(val));
        }

        private void AddDateTime(List<byte> byteList, DateTime dateTime)
        {
            // Whole seconds since 2001-01-01, with the fraction cut off by the cast; for example,
            // 2001-01-01 00:01:30.9 gives 90. DateTime.Now is local time, so the value depends on
            // the device's clock and time zone.
            byteList.AddRange(BytesForInt64((Int64) (dateTime - new DateTime (2001, 1, 1)).TotalSeconds));
        }

        private void AddRecordId(List<byte> byteList)
        {
            // The counter is increased before it is written, so ids start at 1 after a reset. The
            // property setter puts the new value in settings, but it reaches disk only when
            // StoreEvent or ConfirmUserId writes the settings file.
            rowId++;
            byteList.AddRange(BytesForInt32(rowId));
        }

        // Add goal count to the provided bytelist
        private void AddGoalCount(List<byte> byteList, GoalCountCollection goalCounts)
        {
            // The goal block is a 16-bit flag word followed by the values that are present, in
            // flag order. Score, level, experiencePoints, paidCurrency and grindCurrency take bits
            // 1 to 16 as 8-byte values, and goalCount1 to goalCount10 take bits 32 to 16384 as
            // 4-byte values. For example, score 10 with goalCount1 3 gives flags 33, then 8 bytes
            // for 10 and 4 bytes for 3.
            Int16 goalFlags = 0;

            // allow goalcounts to be nulled out if none are supplied
            if (goalCounts != null)
            {
                // Values are gathered in a separate list because the flag word has to come first,
                // and it is only known once every field has been checked.
                var goalByteList = new List<byte>();
                if (goalCounts.score != null)
                {
                    // Each present field ORs in its own fixed bit, so the server can work out
                    // which values follow, and in what order, from the flag word alone.
                    goalFlags = (Int16)(goalFlags | 1);
                    AddNumber(goalByteList, (Int64)goalCounts.score);
                }
                if (goalCounts.level != null)
                {
                    goalFlags = (Int16)(goalFlags | 2);
                    AddNumber(goalByteList, (Int64)goalCounts.level);
                }
                if (goalCounts.experiencePoints != null)
                {
                    goalFlags = (Int16)(goalFlags | 4);
                    AddNumber(goalByteList, (Int64)goalCounts.experiencePoints);
                }
                if (goalCounts.paidCurrency != null)
                {
                    goalFlags = (Int16)(goalFlags | 8);
                    AddNumber(goalByteList, (Int64)goalCounts.paidCurrency);
                }
                if (goalCounts.grindCurrency != null)
                {
                    goalFlags = (Int16)(goalFlags | 16);
                    AddNumber(goalByteList, (Int64)goalCounts.grindCurrency);
                }
                if (goalCounts.goalCount1 != null)
                {
                    goalFlags = (Int16)(goalFlags | 32);
                    AddNumber(goalByteList, (Int32)goalCounts.goalCount1);
                }
                if (goalCounts.goalCount2 != null)
                {
                    goalFlags = (Int16)(goalFlags | 64);
                    AddNumber(goalByteList, (Int32)goalCounts.goalCount2);
                }
                if (goalCounts.goalCount3 != null)
                {
                    goalFlags = (Int16)(goalFlags | 128);
                    AddNumber(goalByteList, (Int32)goalCounts.goalCount3);
                }
                if (goalCounts.goalCount4 != null)
                {
                    goalFlags = (Int16)(goalFlags | 256);
                    AddNumber(goalByteList, (Int32)goalCounts.goalCount4);
                }
                if (goalCounts.goalCount5 != null)
                {
                    goalFlags = (Int16)(goalFlags | 512);
                    AddNumber(goalByteList, (Int32)goalCounts.goalCount5);
                }
                if (goalCounts.goalCount6 != null)
                {
                    goalFlags = (Int16)(goalFlags | 1024);
                    AddNumber(goalByteList, (Int32)goalCounts.goalCount6);
                }
                if (goalCounts.goalCount7 != null)
                {
                    goalFlags = (Int16)(goalFlags | 2048);
                    AddNumber(goalByteList, (Int32)goalCounts.goalCount7);
                }
                if (goalCounts.goalCount8 != null)
                {
                    goalFlags = (Int16)(goalFlags | 4096);
                    AddNumber(goalByteList, (Int32)goalCounts.goalCount8);
                }
                if (goalCounts.goalCount9 != null)
                {
                    goalFlags = (Int16)(goalFlags | 8192);
                    AddNumber(goalByteList, (Int32)goalCounts.goalCount9);
                }
                if (goalCounts.goalCount10 != null)
                {
                    goalFlags = (Int16)(goalFlags | 16384);
                    AddNumber(goalByteList, (Int32)goalCounts.goalCount10);
                }

                // add flags and data
                AddNumber(byteList, goalFlags);
                // The values are appended only after the flag word, so their order matches the
                // ascending order of the bits.
                byteList.AddRange(goalByteList.ToArray());

                // print out a binary for flags
                if (GA_DEBUG)
                {
                    // Prints the flags as 16 binary digits; for example, 33 prints as
                    // 0000000000100001.
                    Debug.Log(String.Format("[RenbeZo] Goal Flags {0}", Convert.ToString(goalFlags, 2).PadLeft(16, '0')));
                }
            }
            else
            {
                // A null collection still writes a flag word of 0, so every record ends with at
                // least 2 bytes of goal data and the layout stays fixed.
                AddNumber(byteList, goalFlags);
            }
        }
        #endregion

        #region "Record Writing and Reading"

        // Create a new record byte list
        // and insert required leading fields
        private List<byte> NewRecord()
        {
            // Every record starts with a 4-byte row id and an 8-byte timestamp. ReadRecordId
            // relies on the id occupying the first 4 bytes.
            List<byte> byteList = new List<byte>();
            this.AddRecordId(byteList);
            this.AddDateTime(byteList, DateTime.Now);
            return byteList;
        }

        // Add string, preceded by Int32 for string length
        private void AddString(List<byte> byteList, string val)
        {
            // Null and empty strings are both written as length 0 with no text, so a reader cannot
            // tell them apart.
            if (!String.IsNullOrEmpty(val))
            {
                byteList.AddRange(BytesForInt32(val.Length));
                byteList.AddRange(BytesForString(val));
            }
            else
            {
                // Writes the 4-byte zero length.
                byteList.AddRange(BytesForInt32(0));
            }
        }

        // Add the event code for an event
        // proxying straight through to the cast int conversation
        private void AddEventCode(List<byte> byteList, GA_EVENT_CODES eventCode)
        {
            // Written as a 4-byte integer straight after the 12-byte record header.
            byteList.AddRange(BytesForInt32((Int32)eventCode));
        }

        // For all events require:
        // sessionId, so we can record the sessionId as used in all events
        private void AddSessionId(List<byte> byteList, string sessionId)
        {
            // super important, there is a case where events are buffered and do not 
            // make use of this sessionId, only GA_START is guaranteed to happen on session start
            // @see #1467
            lastSessionId = sessionId;
            
            // The assignment above runs before this check, so lastSessionId takes even an empty
            // value. If this throws, the record is abandoned after NewRecord has already used up a
            // row id, which leaves a gap in the numbering.
            if (!String.IsNullOrEmpty(sessionId))
            {
                AddString(byteList, sessionId);
            }
            else
            {
                // This exception goes back to the Evt caller, and nothing is stored for that
                // event.
                throw new GAInvalidParameterException("sessionId must be a non-empty string value");
            }
        }

        // For all events require:
        // userId, so we can record the userId as used in all events
        // this allows us to update userId's between sessions
        private void AddUserId(List<byte> byteList, string userId)
        {
            // Stricter than AddString: a null or empty id throws instead of being written as
            // length 0.
            if (!String.IsNullOrEmpty(userId))
            {
                AddString(byteList, userId);
            }
            else
            {
                throw new GAInvalidParameterException("userId must be a non-empty string value");
            }
        }

        // Have to cover individual casting to int versus short versus string
        // Cannot add non opt params as 'plain' methods
        // have to use opt flags


        private void AddFlaggedSequence(ref byte index, List<byte> flaggedByteList, ref byte flags, GA_GENDER itemValue)
        {
            // All AddFlaggedSequence overloads follow the same rule. When a value is present, the
            // current index bit is set and the value goes to the side list; either way, index
            // doubles afterwards, so each field keeps a fixed bit (1, 2, 4, ...) whether it was
            // sent or not. A byte index wraps to 0 after eight doublings, so a sequence can hold
            // at most eight fields.
            if (itemValue != GA_GENDER.UNKNOWN)
            {
                // For gender, UNKNOWN leaves the bit clear; any other value is written as a single
                // byte.
                flags = (byte)(flags | index);
                AddByte(flaggedByteList, (byte)itemValue);
            }
            // Doubling happens outside the if, so a missing field still moves the later fields to
            // higher bits.
            index = (byte)(index * 2);
        }

        private void AddFlaggedSequence(ref byte index, List<byte> flaggedByteList, ref byte flags, Int16? itemValue)
        {
            // Nullable numbers count as present whenever they have a value, including 0.
            if (itemValue != null)
            {
                flags = (byte)(flags | index);
                AddNumber(flaggedByteList, (Int16)itemValue);
            }
            index = (byte)(index * 2);
        }

        private void AddFlaggedSequence(ref byte index, List<byte> flaggedByteList, ref byte flags, Int32? itemValue)
        {
            if (itemValue != null)
            {
                flags = (byte)(flags | index);
                AddNumber(flaggedByteList, (Int32)itemValue);
            }
            index = (byte)(index * 2);
        }

        private void AddFlaggedSequence(ref byte index, List<byte> flaggedByteList, ref byte flags, Int64? itemValue)
        {
            if (itemValue != null)
            {
                flags = (byte)(flags | index);
                AddNumber(flaggedByteList, (Int64)itemValue);
            }
            index = (byte)(index * 2);
        }

        /// <summary>
        /// Only exactly String.Empty is treated as absent. A null string sets the bit, and
        /// AddString then writes it as length 0.
        /// </summary>
        private void AddFlaggedSequence(ref byte index, List<byte> flaggedByteList, ref byte flags, string itemValue)
        {
            if (itemValue != String.Empty)
            {
                flags = (byte)(flags | index);
                AddString(flaggedByteList, itemValue);
            }
            index = (byte)(index * 2);
        }

        private void AddFlaggedSequence(ref byte index, List<byte> flaggedByteList, ref byte flags, byte itemValue)
        {
            if (itemValue != -1)
            {
                flags = (byte)(flags | index);
                AddByte(flaggedByteList, itemValue);
            }
            index = (byte)(index * 2);
        }

        /// <summary>
        /// Completes the additions of a flag sequence, writing the flags and the optional fields to the order
        /// </summary>
        /// <param name="byteList">Byte list.</param>
        /// <param name="flaggedByteList">Flagged byte list.</param>
        /// <param name="flags">Flags.</param>
        private void CompleteFlaggedSequence(List<byte> byteList, List<byte> flaggedByteList, ref byte flags)
        {
            // The flag byte goes first so a reader knows which of the following values exist; the
            // gathered values follow in bit order.
            AddByte(byteList, flags);
            byteList.AddRange(flaggedByteList.ToArray());
        }
        
        #endregion

        #region "Per-Event API endpoints"

        /// <summary>
        /// Layout after the header and event code: session id, acquisitionChannel,
        /// uniqueTrackingCode, subType2, subType3, each as a length-prefixed string, then the goal
        /// block. Empty strings still take their 4-byte length slot, so every field stays in its
        /// position.
        /// </summary>
        public void EvtInstalled(string sessionId, string acquisitionChannel, string uniqueTrackingCode, string subType2, string subType3, GoalCountCollection goalCounts)
        {
            // use this method for attributing an install to a particular acquisition channel of traffic. This may be obtained through a deeplink,
            // and then the related attributes stored and set when initialising the RenbeZo SDK. Then when GA.EvtInstalled() is called let us know the actual acquisition channel, tracking code, and two sub types which will enable us to provide a report of installs.
            // if you arent doing any sort of campaign tracking you can skip this event as it is optional - your installs will be attributed to Organic.
            // if you supply just the acquisition channel with not additional data we will attribute installs to that channel, and if you do supply additional data we will match against the subtypes and tracking code. If one of the subtypes is unknown then we will match just by the tracking code
            List<byte> byteList = this.NewRecord();

            // Event codes are written as the enum's Int32 value; the server tells record types
            // apart by this number.
            this.AddEventCode(byteList, GA_EVENT_CODES.INSTALLED);
            this.AddSessionId(byteList, sessionId);
            // The shorter overloads fill missing strings with String.Empty, which takes the same
            // 4-byte zero slot.
            this.AddString(byteList, acquisitionChannel);
            this.AddString(byteList, uniqueTrackingCode);
            this.AddString(byteList, subType2);
            this.AddString(byteList, subType3);
            
            // Goal counts close every event type, so they are the last thing a reader meets in any
            // record.
            this.AddGoalCount(byteList, goalCounts);
            
            // The event is written straight to disk before this method returns; nothing is sent
            // over the network here.
            this.StoreEvent(byteList);
        }

        public void EvtInstalled(string sessionId, string acquisitionChannel, string uniqueTrackingCode, string subType2, string subType3)
        {
            // Passes null goal counts, which writes a zero flag word.
            this.EvtInstalled(sessionId, acquisitionChannel, uniqueTrackingCode, subType2, subType3, null);
        }

        public void EvtInstalled(string sessionId, string acquisitionChannel, string uniqueTrackingCode, string subType2)
        {
            this.EvtInstalled(sessionId, acquisitionChannel, uniqueTrackingCode, subType2, String.Empty, null);
        }

        public void EvtInstalled(string sessionId, string acquisitionChannel, string uniqueTrackingCode)
        {
            this.EvtInstalled(sessionId, acquisitionChannel, uniqueTrackingCode, String.Empty, String.Empty, null);
        }

        public void EvtInstalled(string sessionId, string acquisitionChannel)
        {
            this.EvtInstalled(sessionId, acquisitionChannel, String.Empty, String.Empty, String.Empty, null);
        }

        /// <summary>
        /// The smallest record: the header, the event code, the session id and the goal block.
        /// </summary>
        public void EvtRemoved(string sessionId, GoalCountCollection goalCounts)
        {
            List<byte> byteList = this.NewRecord();

            this.AddEventCode(byteList, GA_EVENT_CODES.REMOVED);
            this.AddSessionId(byteList, sessionId);
            
            this.AddGoalCount(byteList, goalCounts);
            
            this.StoreEvent(byteList);
        }

        public void EvtRemoved(string sessionId)
        {
            this.EvtRemoved(sessionId, null);
        }
        
        /// <summary>
        /// The flags byte starts as the state enum's value, and bit 2 is added when version is
        /// positive. The 4-byte version is written whatever the flag says, so the record length
        /// does not depend on it.
        /// </summary>
        public void EvtGameStartOrEnd(string sessionId, GA_GAME_STATE state, Int32 version, GoalCountCollection goalCounts)
        {
            List<byte> byteList = this.NewRecord();

            this.AddEventCode(byteList, GA_EVENT_CODES.GAME_START_END);
            this.AddSessionId(byteList, sessionId);
            // Casting the state to a byte assumes its value fits in the low bits and does not
            // collide with bit 2.
            Byte flags = (Byte) state;

            // single flag for presence of version number
            if (version > 0)
            {   
                // this is a hacky fix for #666, i accidently made a breaking change
                // by making version optional, which shifts the bit around by 1
                // to fix we currently just dont send up version from flash clients
                // it does not seem to be used by the system at all, or it 
                // was purely for curiousity sake and convenience

                // therefore, its right shifted
                flags |= 2;
            }
            else
            {
                // A version of zero or less leaves the byte as the plain state value.
                flags |= 0;
            }

            // The flags byte comes before the version, and both come before the goal block.
            this.AddByte(byteList, flags);
            // The overloads without a version pass -1, so that value is written here with bit 2
            // clear.
            this.AddNumber(byteList, version);
            
            this.AddGoalCount(byteList, goalCounts);
            
            this.StoreEvent(byteList);
        }

        public void EvtGameStart(string sessionId, Int32 version, GoalCountCollection goalCounts)
        {
            // Start and end share one event code and differ only in the state bits.
            this.EvtGameStartOrEnd(sessionId, GA_GAME_STATE.STARTED, version, goalCounts);
        }

        public void EvtGameStart(string sessionId, Int32 version)
        {
            this.EvtGameStart(sessionId, version, null);
        }

        public void EvtGameStart(string sessionId)
        {
            // -1 marks the version as absent and keeps the version bit clear.
            this.EvtGameStart(sessionId, -1, null);
        }

        public void EvtGameEnd(string sessionId, Int32 version, GoalCountCollection goalCounts)
        {            
            this.EvtGameStartOrEnd(sessionId, GA_GAME_STATE.ENDED, version, goalCounts);
        }

        public void EvtGameEnd(string sessionId, Int32 version)
        {
            this.EvtGameEnd(sessionId, version, null);
        }

        public void EvtGameEnd(string sessionId)
        {
            this.EvtGameEnd(sessionId, -1, null);
        }

        /// <summary>
        /// Records only the goal block, for reporting progress without any other event fields.
        /// </summary>
        public void EvtGoalCount(string sessionId, GoalCountCollection goalCounts)
        {
            List<byte> byteList = this.NewRecord();

            this.AddEventCode(byteList, GA_EVENT_CODES.GOAL);
            this.AddSessionId(byteList, sessionId);

            this.AddGoalCount(byteList, goalCounts);
            
            this.StoreEvent(byteList);
        }

        /// <summary>
        /// The recipients are written as an Int32 count followed by one length-prefixed string
        /// each. A null array throws NullReferenceException at Length, after the row id has already
        /// been used; an empty array writes count 0 and nothing else.
        /// </summary>
        public void EvtInviteSent(string sessionId, string[] recipientUserIds, string uniqueTrackingCode, string subType1, string subType2, string subType3, GoalCountCollection goalCounts)
        {
            List<byte> byteList = this.NewRecord();

            this.AddEventCode(byteList, GA_EVENT_CODES.INVITE);
            this.AddSessionId(byteList, sessionId);
            
            // The count has to come first so the reader knows how many strings follow before the
            // tracking code.
            this.AddNumber(byteList, recipientUserIds.Length);
            foreach (string recipientUserId in recipientUserIds)
            {
                this.AddString(byteList, recipientUserId);    
            }
            this.AddString(byteList, uniqueTrackingCode);
            this.AddString(byteList, subType1);
            this.AddString(byteList, subType2);
            this.AddString(byteList, subType3);

            this.AddGoalCount(byteList, goalCounts);
            
            this.StoreEvent(byteList);
        }

        public void EvtInviteSent(string sessionId, string recipientUserId, string uniqueTrackingCode, string subType1, string subType2, string subType3, GoalCountCollection goalCounts)
        {
            // The single-recipient overloads wrap the id in a one-element array, so the record
            // looks the same as a list of one.
            this.EvtInviteSent(sessionId, new [] {recipientUserId}, uniqueTrackingCode, subType1, subType2, subType3, goalCounts);
        }

        public void EvtInviteSent(string sessionId, string recipientUserId, string uniqueTrackingCode, string subType1, string subType2, string subType3)
        {
            this.EvtInviteSent(sessionId, new [] {recipientUserId}, uniqueTrackingCode, subType1, subType2, subType3, null);
        }

        public void EvtInviteSent(string sessionId, string recipientUserId, string uniqueTrackingCode, string subType1, string subType2)
        {
            this.EvtInviteSent(sessionId, new [] {recipientUserId}, uniqueTrackingCode, subType1, subType2, String.Empty, null);
        }

        public void EvtInviteSent(string sessionId, string recipientUserId, string uniqueTrackingCode, string subType1)
        {
            this.EvtInviteSent(sessionId, new [] {recipientUserId}, uniqueTrackingCode, subType1, String.Empty, String.Empty, null);
        }

        public void EvtInviteSent(string sessionId, string recipientUserId, string uniqueTrackingCode)
        {
            this.EvtInviteSent(sessionId, new [] {recipientUserId}, uniqueTrackingCode, String.Empty, String.Empty, String.Empty, null);
        }

        public void EvtInviteSent(string sessionId, string[] recipientUserIds, string uniqueTrackingCode, string subType1, string subType2, string subType3)
        {
            this.EvtInviteSent(sessionId, recipientUserIds, uniqueTrackingCode, subType1, subType2, subType3, null);
        }

        public void EvtInviteSent(string sessionId, string[] recipientUserIds, string uniqueTrackingCode, string subType1, string subType2)
        {
            this.EvtInviteSent(sessionId, recipientUserIds, uniqueTrackingCode, subType1, subType2, String.Empty, null);
        }

        public void EvtInviteSent(string sessionId, string[] recipientUserIds, string uniqueTrackingCode, string subType1)
        {
            this.EvtInviteSent(sessionId, recipientUserIds, uniqueTrackingCode, subType1, String.Empty, String.Empty, null);
        }

        public void EvtInviteSent(string sessionId, string[] recipientUserIds, string uniqueTrackingCode)
        {
            this.EvtInviteSent(sessionId, recipientUserIds, uniqueTrackingCode, String.Empty, String.Empty, String.Empty, null);
        }

        /// <summary>
        /// Unlike most events, the installed state byte sits between the event code and the session
        /// id, so a reader has to take it first.
        /// </summary>
        public void EvtInviteResponse(string sessionId, GA_INSTALLED_STATE installed, string uniqueTrackingCode, string recipientUserId, string subType1, string subType2, string subType3, GoalCountCollection goalCounts)
        {
            List<byte> byteList = this.NewRecord();

            this.AddEventCode(byteList, GA_EVENT_CODES.RESPONSE);
            // The enum is cast to a single byte, so its values must fit in 0 to 255.
            this.AddByte(byteList, (byte)installed);
            this.AddSessionId(byteList, sessionId);
            this.AddString(byteList, recipientUserId);
            this.AddString(byteList, uniqueTrackingCode);
            this.AddString(byteList, subType1);
            this.AddString(byteList, subType2);
            this.AddString(byteList, subType3);

            this.AddGoalCount(byteList, goalCounts);
            
            this.StoreEvent(byteList);
        }

        public void EvtInviteResponse(string sessionId, GA_INSTALLED_STATE installed, string uniqueTrackingCode, string recipientUserId, string subType1, string subType2, string subType3)
        {
            this.EvtInviteResponse(sessionId, installed, uniqueTrackingCode, recipientUserId, subType1, subType2, subType3, null);
        }

        public void EvtInviteResponse(string sessionId, GA_INSTALLED_STATE installed, string uniqueTrackingCode, string recipientUserId, string subType1, string subType2)
        {
            this.EvtInviteResponse(sessionId, installed, uniqueTrackingCode, recipientUserId, subType1, subType2, String.Empty, null);
        }

        public void EvtInviteResponse(string sessionId, GA_INSTALLED_STATE installed, string uniqueTrackingCode, string recipientUserId, string subType1)
        {
            this.EvtInviteResponse(sessionId, installed, uniqueTrackingCode, recipientUserId, subType1, String.Empty, String.Empty, null);
        }

        public void EvtInviteResponse(string sessionId, GA_INSTALLED_STATE installed, string uniqueTrackingCode, string recipientUserId)
        {
            this.EvtInviteResponse(sessionId, installed, uniqueTrackingCode, recipientUserId, String.Empty, String.Empty, String.Empty, null);
        }

        /// <summary>
        /// The fields are written in a different order from the parameters: recipients,
        /// communicationType, then uniqueTrackingCode and the sub types. Changing either order
        /// breaks the server's reading.
        /// </summary>
        public void EvtMessageSent(string sessionId, string[] recipientUserIds, string uniqueTrackingCode, string communicationType, string subType1, string subType2, string subType3, GoalCountCollection goalCounts)
        {
            List<byte> byteList = this.NewRecord();

            this.AddEventCode(byteList, GA_EVENT_CODES.MESSAGE_SENT);
            this.AddSessionId(byteList, sessionId);
            
            this.AddNumber(byteList, recipientUserIds.Length);
            foreach (string recipientUserId in recipientUserIds)
            {
                this.AddString(byteList, recipientUserId);    
            }
            // communicationType is written before uniqueTrackingCode even though the parameters
            // list it after.
            this.AddString(byteList, communicationType);
            this.AddString(byteList, uniqueTrackingCode);
            this.AddString(byteList, subType1);
            this.AddString(byteList, subType2);
            this.AddString(byteList, subType3);

            this.AddGoalCount(byteList, goalCounts);
            
            this.StoreEvent(byteList);
        }

        public void EvtMessageSent(string sessionId, string recipientUserId, string uniqueTrackingCode, string communicationType, string subType1, string subType2, string subType3, GoalCountCollection goalCounts)
        {
            this.EvtMessageSent(sessionId, new [] {recipientUserId}, uniqueTrackingCode, communicationType, subType1, subType2, subType3, goalCounts);
        }

        public void EvtMessageSent(string sessionId, string recipientUserId, string uniqueTrackingCode, string communicationType, string subType1, string subType2, string subType3)
        {
            this.EvtMessageSent(sessionId, new [] {recipientUserId}, uniqueTrackingCode, communicationType, subType1, subType2, subType3, null);
        }

        public void EvtMessageSent(string sessionId, string recipientUserId, string uniqueTrackingCode, string communicationType, string subType1, string subType2)
        {
            this.EvtMessageSent(sessionId, new [] {recipientUserId}, uniqueTrackingCode, communicationType, subType1, subType2, String.Empty, null);
        }

        public void EvtMessageSent(string sessionId, string recipientUserId, string uniqueTrackingCode, string communicationType, string subType1)
        {
            this.EvtMessageSent(sessionId, new [] {recipientUserId}, uniqueTrackingCode, communicationType, subType1, String.Empty, String.Empty, null);
        }

        public void EvtMessageSent(string sessionId, string recipientUserId, string uniqueTrackingCode, string communicationType)
        {
            this.EvtMessageSent(sessionId, new [] {recipientUserId}, uniqueTrackingCode, communicationType, String.Empty, String.Empty, String.Empty, null);
        }

        public void EvtMessageSent(string sessionId, string recipientUserId, string uniqueTrackingCode)
        {
            // With only a tracking code given, communicationType and all sub types are sent as
            // empty strings.
            this.EvtMessageSent(sessionId, new [] {recipientUserId}, uniqueTrackingCode, String.Empty, String.Empty, String.Empty, String.Empty, null);
        }

        public void EvtMessageSent(string sessionId, string[] recipientUserIds, string uniqueTrackingCode, string communicationType, string subType1, string subType2, string subType3)
        {
            this.EvtMessageSent(sessionId, recipientUserIds, uniqueTrackingCode, communicationType, subType1, subType2, subType3, null);
        }

        public void EvtMessageSent(string sessionId, string[] recipientUserIds, string uniqueTrackingCode, string communicationType, string subType1, string subType2)
        {
            this.EvtMessageSent(sessionId, recipientUserIds, uniqueTrackingCode, communicationType, subType1, subType2, String.Empty, null);
        }

        public void EvtMessageSent(string sessionId, string[] recipientUserIds, string uniqueTrackingCode, string communicationType, string subType1)
        {
            this.EvtMessageSent(sessionId, recipientUserIds, uniqueTrackingCode, communicationType, subType1, String.Empty, String.Empty, null);
        }

        public void EvtMessageSent(string sessionId, string[] recipientUserIds, string uniqueTrackingCode, string communicationType)
        {
            this.EvtMessageSent(sessionId, recipientUserIds, uniqueTrackingCode, communicationType, String.Empty, String.Empty, String.Empty, null);
        }

        public void EvtMessageSent(string sessionId, string[] recipientUserIds, string uniqueTrackingCode)
        {
            this.EvtMessageSent(sessionId, recipientUserIds, uniqueTrackingCode, String.Empty, String.Empty, String.Empty, String.Empty, null);
        }

        /// <summary>
        /// Like EvtInviteResponse, the installed byte comes before the session id; then come the
        /// recipient, communicationType, tracking code and sub types.
        /// </summary>
        public void EvtMessageResponse(string sessionId, GA_INSTALLED_STATE installed, string uniqueTrackingCode, string recipientUserId, string communicationType, string subType1, string subType2, string subType3, GoalCountCollection goalCounts)
        {
            List<byte> byteList = this.NewRecord();

            this.AddEventCode(byteList, GA_EVENT_CODES.MESSAGE_RESPONSE);
            this.AddByte(byteList, (byte) installed);
            this.AddSessionId(byteList, sessionId);
            this.AddString(byteList, recipientUserId);
            this.AddString(byteList, communicationType);
            this.AddString(byteList, uniqueTrackingCode);
            this.AddString(byteList, subType1);
            this.AddString(byteList, subType2);
            this.AddString(byteList, subType3);

            this.AddGoalCount(byteList, goalCounts);
            
            this.StoreEvent(byteList);
        }

        public void EvtMessageResponse(string sessionId, GA_INSTALLED_STATE installed, string uniqueTrackingCode, string recipientUserId, string communicationType, string subType1, string subType2, string subType3)
        {
            this.EvtMessageResponse(sessionId, installed, uniqueTrackingCode, recipientUserId, communicationType, subType1, subType2, subType3, null);
        }

        public void EvtMessageResponse(string sessionId, GA_INSTALLED_STATE installed, string uniqueTrackingCode, string recipientUserId, string communicationType, string subType1, string subType2)
        {
            this.EvtMessageResponse(sessionId, installed, uniqueTrackingCode, recipientUserId, communicationType, subType1, subType2, String.Empty, null);
        }

        public void EvtMessageResponse(string sessionId, GA_INSTALLED_STATE installed, string uniqueTrackingCode, string recipientUserId, string communicationType, string subType1)
        {
            this.EvtMessageResponse(sessionId, installed, uniqueTrackingCode, recipientUserId, communicationType, subType1, String.Empty, String.Empty, null);
        }

        public void EvtMessageResponse(string sessionId, GA_INSTALLED_STATE installed, string uniqueTrackingCode, string recipientUserId, string communicationType)
        {
            this.EvtMessageResponse(sessionId, installed, uniqueTrackingCode, recipientUserId, communicationType, String.Empty, String.Empty, String.Empty, null);
        }

        public void EvtMessageResponse(string sessionId, GA_INSTALLED_STATE installed, string uniqueTrackingCode, string recipientUserId)
        {
            this.EvtMessageResponse(sessionId, installed, uniqueTrackingCode, recipientUserId, String.Empty, String.Empty, String.Empty, String.Empty, null);
        }

        /// <summary>
        /// The caller's timeStamp is a separate 4-byte field, independent of the 8-byte record
        /// timestamp written by NewRecord.
        /// </summary>
        public void EvtGeoLocation(string sessionId, Int32 timeStamp, string ipAddress, string pageAddress, GoalCountCollection goalCounts)
        {
            List<byte> byteList = this.NewRecord();

            this.AddEventCode(byteList, GA_EVENT_CODES.GEOLOCATION);
            this.AddSessionId(byteList, sessionId);
            // Written as an Int32 because of the parameter's type, so a value beyond Int32's range
            // cannot be passed here.
            this.AddNumber(byteList, timeStamp);
            this.AddString(byteList, ipAddress);
            this.AddString(byteList, pageAddress);
            
            this.AddGoalCount(byteList, goalCounts);
            
            this.StoreEvent(byteList);
        }

        public void EvtGeoLocation(string sessionId, Int32 timeStamp, string ipAddress, string pageAddress)
        {
            this.EvtGeoLocation(sessionId, timeStamp, ipAddress, pageAddress, null);
        }

        public void EvtGeoLocation(string sessionId, Int32 timeStamp, string ipAddress)
        {
            this.EvtGeoLocation(sessionId, timeStamp, ipAddress, String.Empty, null);
        }

        public void EvtGeoLocation(string sessionId, Int32 timeStamp)
        {
            this.EvtGeoLocation(sessionId, timeStamp, String.Empty, String.Empty, null);
        }

        /// <summary>
        /// revenueValue is a fixed 4-byte field. engagementId goes through a one-field flag
        /// sequence: flags 1 followed by 4 bytes when present, or flags 0 and nothing when null.
        /// The sub types and goal block follow.
        /// </summary>
        public void EvtRevenue(string sessionId, Int32 revenueValue, Int32? engagementId, string subType1, string subType2, string subType3, GoalCountCollection goalCounts)
        {
           List<byte> byteList = this.NewRecord();

            this.AddEventCode(byteList, GA_EVENT_CODES.REVENUE);
            this.AddSessionId(byteList, sessionId);
            // The revenue amount is a fixed Int32 that is always present, unlike the optional
            // engagement id after it.
            this.AddNumber(byteList, revenueValue);

            // enforce order for better writing and reading, missing fields are NOT null and are represented as a blank instance of the type
            // subsequently all strings can be addressed after this
            // @see #1463
            byte index = 0x01;
            // The flags start at 0, so any bit left clear means the field was absent.
            byte flags = 0x00;
            var flaggedByteList = new List<byte>();
            // engagementId takes bit 1, the first and only bit in this sequence.
            this.AddFlaggedSequence(ref index, flaggedByteList, ref flags, engagementId);
            // The flag byte and the optional id are appended only once the sequence is finished,
            // so the sub types start right after them.
            this.CompleteFlaggedSequence(byteList, flaggedByteList, ref flags);
            
            // Sub types come after the flagged block, so a reader finds them once the flags say
            // how many bytes to skip.
            this.AddString(byteList, subType1);
            this.AddString(byteList, subType2);
            this.AddString(byteList, subType3);
            
            this.AddGoalCount(byteList, goalCounts);

            this.StoreEvent(byteList);
        }

        public void EvtRevenue(string sessionId, Int32 revenueValue, Int32? engagementId, string subType1, string subType2, string subType3)
        {
            this.EvtRevenue(sessionId, revenueValue, engagementId, subType1, subType2, subType3, null);
        }

        public void EvtRevenue(string sessionId, Int32 revenueValue, Int32? engagementId, string subType1, string subType2)
        {
            this.EvtRevenue(sessionId, revenueValue, engagementId, subType1, subType2, String.Empty, null);
        }

        public void EvtRevenue(string sessionId, Int32 revenueValue, Int32? engagementId, string subType1)
        {
            this.EvtRevenue(sessionId, revenueValue, engagementId, subType1, String.Empty, String.Empty, null);
        }

        public void EvtRevenue(string sessionId, Int32 revenueValue, Int32? engagementId)
        {
            this.EvtRevenue(sessionId, revenueValue, engagementId, String.Empty, String.Empty, String.Empty, null);
        }

        public void EvtRevenue(string sessionId, Int32 revenueValue)
        {
            this.EvtRevenue(sessionId, revenueValue, null, String.Empty, String.Empty, String.Empty, null);
        }

        /// <summary>
        /// Same as EvtRevenue, except that the currency string comes before the flagged engagement
        /// id and there is no subType1.
        /// </summary>
        public void EvtRevenueWithCurrency(string sessionId, Int32 revenueValue, string currency, Int32? engagementId, string subType2, string subType3, GoalCountCollection goalCounts)
        {
            List<byte> byteList = this.NewRecord();

            this.AddEventCode(byteList, GA_EVENT_CODES.REVENUE_WITH_CURRENCY);
            this.AddSessionId(byteList, sessionId);
            this.AddNumber(byteList, revenueValue);
            // A null or empty currency is written as length 0.
            this.AddString(byteList, currency);
            
            // enforce order for better writing and reading, missing fields are NOT null and are represented as a blank instance of the type
            // subsequently all strings can be addressed after this
            // @see #1463
            byte index = 0x01;
            byte flags = 0x00;
            var flaggedByteList = new List<byte>();
            // Bit 1 again marks whether engagementId follows.
            this.AddFlaggedSequence(ref index, flaggedByteList, ref flags, engagementId);
            this.CompleteFlaggedSequence(byteList, flaggedByteList, ref flags);
            
            this.AddString(byteList, subType2);
            this.AddString(byteList, subType3);
            
            this.AddGoalCount(byteList, goalCounts);
            
            this.StoreEvent(byteList);
        }

        public void EvtRevenueWithCurrency(string sessionId, Int32 revenueValue, string currency, Int32? engagementId, string subType2, string subType3)
        {
            this.EvtRevenueWithCurrency(sessionId, revenueValue, currency, engagementId, subType2, subType3, null);
        }

        public void EvtRevenueWithCurrency(string sessionId, Int32 revenueValue, string currency, Int32? engagementId, string subType2)
        {
            this.EvtRevenueWithCurrency(sessionId, revenueValue, currency, engagementId, subType2, String.Empty, null);
        }

        public void EvtRevenueWithCurrency(string sessionId, Int32 revenueValue, string currency, Int32? engagementId)
        {
            this.EvtRevenueWithCurrency(sessionId, revenueValue, currency, engagementId, String.Empty, String.Empty, null);
        }

        public void EvtRevenueWithCurrency(string sessionId, Int32 revenueValue, string currency)
        {
            this.EvtRevenueWithCurrency(sessionId, revenueValue, currency, null, String.Empty, String.Empty, null);
        }

        /// <summary>
        /// The optional fields use bits birthYear 1, gender 2, country 4, state 8 and friendCount
        /// 16. For example, birthYear 1990 with country "XY" and nothing else gives flags 5, then 4
        /// bytes for 1990, then length 2 and 4 bytes of UTF-16 for "XY".
        /// </summary>
        public void EvtPlayerInformation(string sessionId, Int32? birthYear, GA_GENDER gender, string country, string state, string postalCode, Int32? friendCount, GoalCountCollection goalCounts)
        {
            List<byte> byteList = this.NewRecord();

            this.AddEventCode(byteList, GA_EVENT_CODES.PLAYER_INFORMATION);
            this.AddSessionId(byteList, sessionId);

            // enforce order for better writing and reading, missing fields are NOT null and are represented as a blank instance of the type
            // subsequently all strings can be addressed after this
            // @see #1463
            byte index = 0x01;
            byte flags = 0x00;
            var flaggedByteList = new List<byte>();
            // Each call moves index to the next bit, so the order of these calls fixes the bit
            // layout the server reads.
            this.AddFlaggedSequence(ref index, flaggedByteList, ref flags, birthYear);
            this.AddFlaggedSequence(ref index, flaggedByteList, ref flags, gender);
            this.AddFlaggedSequence(ref index, flaggedByteList, ref flags, country);
            this.AddFlaggedSequence(ref index, flaggedByteList, ref flags, state);
            /* post code is not sent, the protocol does not carry it */
            this.AddFlaggedSequence(ref index, flaggedByteList, ref flags, friendCount);
            // The flag byte and the gathered optional values are written before the goal block.
            this.CompleteFlaggedSequence(byteList, flaggedByteList, ref flags);

            this.AddGoalCount(byteList, goalCounts);
            
            this.StoreEvent(byteList);
        }

        /// <summary>
        /// birthYear is a plain Int32 in these overloads, so it always converts to a non-null value
        /// and sets bit 1; only the session-only overload sends no birth year.
        /// </summary>
        public void EvtPlayerInformation(string sessionId, Int32 birthYear, GA_GENDER gender, string country, string state, string postalCode, Int32? friendCount)
        {
            this.EvtPlayerInformation(sessionId, birthYear, gender, country, state, postalCode, friendCount, null);
        }

        public void EvtPlayerInformation(string sessionId, Int32 birthYear, GA_GENDER gender, string country, string state, string postalCode)
        {
            this.EvtPlayerInformation(sessionId, birthYear, gender, country, state, postalCode, null, null);
        }

        public void EvtPlayerInformation(string sessionId, Int32 birthYear, GA_GENDER gender, string country, string state)
        {
            this.EvtPlayerInformation(sessionId, birthYear, gender, country, state, String.Empty, null, null);
        }

        public void EvtPlayerInformation(string sessionId, Int32 birthYear, GA_GENDER gender, string country)
        {
            this.EvtPlayerInformation(sessionId, birthYear, gender, country, String.Empty, String.Empty, null, null);
        }

        public void EvtPlayerInformation(string sessionId, Int32 birthYear, GA_GENDER gender)
        {
            this.EvtPlayerInformation(sessionId, birthYear, gender, String.Empty, String.Empty, String.Empty, null, null);
        }

        public void EvtPlayerInformation(string sessionId, Int32 birthYear)
        {
            this.EvtPlayerInformation(sessionId, birthYear, GA_GENDER.UNKNOWN, String.Empty, String.Empty, String.Empty, null, null);
        }

        public void EvtPlayerInformation(string sessionId)
        {
            // Passes null birthYear, UNKNOWN gender and empty strings, so the flag byte is 0 and
            // no optional values follow.
            this.EvtPlayerInformation(sessionId, null, GA_GENDER.UNKNOWN, String.Empty, String.Empty, String.Empty, null, null);
        }

        /// <summary>
        /// Same recipient list encoding as EvtInviteSent, followed by a 4-byte itemId, the tracking
        /// code and the sub types.
        /// </summary>
        public void EvtGiftItem(string sessionId, string[] recipientUserIds, Int32 itemId, string uniqueTrackingCode, string subType1, string subType2, string subType3, GoalCountCollection goalCounts)
        {
            List<byte> byteList = this.NewRecord();

            this.AddEventCode(byteList, GA_EVENT_CODES.GIFT_ITEM);
            this.AddSessionId(byteList, sessionId);
            
            this.AddNumber(byteList, recipientUserIds.Length);
            foreach (string recipientUserId in recipientUserIds)
            {
                this.AddString(byteList, recipientUserId);
            }
            // itemId comes after the whole recipient list, so a reader has to go through every
            // recipient string first.
            this.AddNumber(byteList, itemId);
            this.AddString(byteList, uniqueTrackingCode);
            this.AddString(byteList, subType1);
            this.AddString(byteList, subType2);
            this.AddString(byteList, subType3);

            this.AddGoalCount(byteList, goalCounts);
            
            this.StoreEvent(byteList);
        }

        public void EvtGiftItem(string sessionId, string recipientUserId, Int32 itemId, string uniqueTrackingCode, string subType1, string subType2, string subType3, GoalCountCollection goalCounts)
        {
            this.EvtGiftItem(sessionId, new [] {recipientUserId}, itemId, uniqueTrackingCode, subType1, subType2, subType3, goalCounts);
        }

        public void EvtGiftItem(string sessionId, string recipientUserId, Int32 itemId, string uniqueTrackingCode, string subType1, string subType2, string subType3)
        {
            this.EvtGiftItem(sessionId, new [] {recipientUserId}, itemId, uniqueTrackingCode, subType1, subType2, subType3, null);
        }

        public void EvtGiftItem(string sessionId, string recipientUserId, Int32 itemId, string uniqueTrackingCode, string subType1, string subType2)
        {
            this.EvtGiftItem(sessionId, new [] {recipientUserId}, itemId, uniqueTrackingCode, subType1, subType2, String.Empty, null);
        }

        public void EvtGiftItem(string sessionId, string recipientUserId, Int32 itemId, string uniqueTrackingCode, string subType1)
        {
            this.EvtGiftItem(sessionId, new [] {recipientUserId}, itemId, uniqueTrackingCode, subType1, String.Empty, String.Empty, null);
        }

        public void EvtGiftItem(string sessionId, string recipientUserId, Int32 itemId, string uniqueTrackingCode)
        {
            this.EvtGiftItem(sessionId, new [] {recipientUserId}, itemId, uniqueTrackingCode, String.Empty, String.Empty, String.Empty, null);
        }

        public void EvtGiftItem(string sessionId, string[] recipientUserIds, Int32 itemId, string uniqueTrackingCode, string subType1, string subType2, string subType3)
        {
            this.EvtGiftItem(sessionId, recipientUserIds, itemId, uniqueTrackingCode, subType1, subType2, subType3, null);
        }

        public void EvtGiftItem(string sessionId, string[] recipientUserIds, Int32 itemId, string uniqueTrackingCode, string subType1, string subType2)
        {
            this.EvtGiftItem(sessionId, recipientUserIds, itemId, uniqueTrackingCode, subType1, subType2, String.Empty, null);
        }

        public void EvtGiftItem(string sessionId, string[] recipientUserIds, Int32 itemId, string uniqueTrackingCode, string subType1)
        {
            this.EvtGiftItem(sessionId, recipientUserIds, itemId, uniqueTrackingCode, subType1, String.Empty, String.Empty, null);
        }

        public void EvtGiftItem(string sessionId, string[] recipientUserIds, Int32 itemId, string uniqueTrackingCode)
        {
            this.EvtGiftItem(sessionId, recipientUserIds, itemId, uniqueTrackingCode, String.Empty, String.Empty, String.Empty, null);
        }

        /// <summary>
        /// The gift state byte comes before the session id, as in the response events. The
        /// recipient here is an 8-byte number, not a string.
        /// </summary>
        public void EvtReceivedGift(string sessionId, GA_GIFT_STATE giftState, string uniqueTrackingCode, Int64 recipientUserId, string subType1, string subType2, string subType3, GoalCountCollection goalCounts)
        {            
            List<byte> byteList = this.NewRecord();

            this.AddEventCode(byteList, GA_EVENT_CODES.RECEIVE_GIFT);
            // The enum is cast to one byte.
            this.AddByte(byteList, (byte)giftState);
            this.AddSessionId(byteList, sessionId);
            // The Int64 overload of AddNumber writes 8 bytes.
            this.AddNumber(byteList, recipientUserId);
            this.AddString(byteList, uniqueTrackingCode);
            this.AddString(byteList, subType1);
            this.AddString(byteList, subType2);
            this.AddString(byteList, subType3);

            this.AddGoalCount(byteList, goalCounts);
            
            this.StoreEvent(byteList);
        }

        public void EvtReceivedGift(string sessionId, GA_GIFT_STATE giftState, string uniqueTrackingCode, Int64 recipientUserId, string subType1, string subType2, string subType3)
        {
            this.EvtReceivedGift(sessionId, giftState, uniqueTrackingCode, recipientUserId, subType1, subType2, subType3, null);
        }

        public void EvtReceivedGift(string sessionId, GA_GIFT_STATE giftState, string uniqueTrackingCode, Int64 recipientUserId, string subType1, string subType2)
        {
            this.EvtReceivedGift(sessionId, giftState, uniqueTrackingCode, recipientUserId, subType1, subType2, String.Empty, null);
        }

        public void EvtReceivedGift(string sessionId, GA_GIFT_STATE giftState, string uniqueTrackingCode, Int64 recipientUserId, string subType1)
        {
            this.EvtReceivedGift(sessionId, giftState, uniqueTrackingCode, recipientUserId, subType1, String.Empty, String.Empty, null);
        }

        public void EvtReceivedGift(string sessionId, GA_GIFT_STATE giftState, string uniqueTrackingCode, Int64 recipientUserId)
        {
            this.EvtReceivedGift(sessionId, giftState, uniqueTrackingCode, recipientUserId, String.Empty, String.Empty, String.Empty, null);
        }

        /// <summary>
        /// itemId is 4 bytes and itemValue is 8, because of their declared types; itemName takes
        /// the first string slot, followed by subType2 and subType3.
        /// </summary>
        public void EvtBuyItem(string sessionId, Int32 itemId, Int64 itemValue, string itemName, string subType2, string subType3, GoalCountCollection goalCounts)
        {
            List<byte> byteList = this.NewRecord();

            this.AddEventCode(byteList, GA_EVENT_CODES.BUY_ITEM);
            this.AddSessionId(byteList, sessionId);
            this.AddNumber(byteList, itemId);
            // The Int64 value gives room for prices or amounts that exceed Int32.
            this.AddNumber(byteList, itemValue);
            this.AddString(byteList, itemName);
            this.AddString(byteList, subType2);
            this.AddString(byteList, subType3);

            this.AddGoalCount(byteList, goalCounts);
            
            this.StoreEvent(byteList);
        }

        public void EvtBuyItem(string sessionId, Int32 itemId, Int64 itemValue, string itemName, string subType2, string subType3)
        {
            this.EvtBuyItem(sessionId, itemId, itemValue, itemName, subType2, subType3, null);
        }

        public void EvtBuyItem(string sessionId, Int32 itemId, Int64 itemValue, string itemName, string subType2)
        {
            this.EvtBuyItem(sessionId, itemId, itemValue, itemName, subType2, String.Empty, null);
        }

        public void EvtBuyItem(string sessionId, Int32 itemId, Int64 itemValue, string itemName)
        {
            this.EvtBuyItem(sessionId, itemId, itemValue, itemName, String.Empty, String.Empty, null);
        }

        /// <summary>
        /// missionId is 4 bytes, followed by the mission state as a single byte, then the mission
        /// name and the sub types.
        /// </summary>
        public void EvtMissions(string sessionId, Int32 missionId, GA_MISSION_STATE missionState, string missionName, string subType2, string subType3, GoalCountCollection goalCounts)
        {
            List<byte> byteList = this.NewRecord();

            this.AddEventCode(byteList, GA_EVENT_CODES.MISSION);
            this.AddSessionId(byteList, sessionId);
            this.AddNumber(byteList, missionId);
            // The state is written after the id and before the name; the reader depends on this
            // order.
            this.AddByte(byteList, (byte)missionState);
            this.AddString(byteList, missionName);
            this.AddString(byteList, subType2);
            this.AddString(byteList, subType3);
            
            this.AddGoalCount(byteList, goalCounts);
            
            this.StoreEvent(byteList);
        }

        public void EvtMissions(string sessionId, Int32 missionId, GA_MISSION_STATE missionState, string missionName, string subType2, string subType3)
        {
            this.EvtMissions(sessionId, missionId, missionState, missionName, subType2, subType3, null);
        }

        public void EvtMissions(string sessionId, Int32 missionId, GA_MISSION_STATE missionState, string missionName, string subType2)
        {
            this.EvtMissions(sessionId, missionId, missionState, missionName, subType2, String.Empty, null);
        }

        public void EvtMissions(string sessionId, Int32 missionId, GA_MISSION_STATE missionState, string missionName)
        {
            this.EvtMissions(sessionId, missionId, missionState, missionName, String.Empty, String.Empty, null);
        }

        /// <summary>
        /// Records the outcome of an engagement: engagementId and messageId as 4 bytes each, the
        /// state as one byte, then the sub types and goal block.
        /// </summary>
        public void EvtEngagement(string sessionId, Int32 engagementId, Int32 messageId, GA_ENGAGEMENT_STATE engagementState, string subType1, string subType2, string subType3, GoalCountCollection goalCounts)
        {
            List<byte> byteList = this.NewRecord();

            this.AddEventCode(byteList, GA_EVENT_CODES.ENGAGE);
            this.AddSessionId(byteList, sessionId);
            this.AddNumber(byteList, engagementId);
            this.AddNumber(byteList, messageId);
            // The state enum is cast to a single byte.
            this.AddByte(byteList, (Byte) engagementState);
            this.AddString(byteList, subType1);
            this.AddString(byteList, subType2);
            this.AddString(byteList, subType3);

            this.AddGoalCount(byteList, goalCounts);
            
            this.StoreEvent(byteList);
        }

        public void EvtEngagement(string sessionId, Int32 engagementId, Int32 messageId, GA_ENGAGEMENT_STATE engagementState, string subType1, string subType2, string subType3)
        {
            this.EvtEngagement(sessionId, engagementId, messageId, engagementState, subType1, subType2, subType3, null);
        }

        public void EvtEngagement(string sessionId, Int32 engagementId, Int32 messageId, GA_ENGAGEMENT_STATE engagementState, string subType1, string subType2)
        {
            this.EvtEngagement(sessionId, engagementId, messageId, engagementState, subType1, subType2, String.Empty, null);
        }
        
        public void EvtEngagement(string sessionId, Int32 engagementId, Int32 messageId, GA_ENGAGEMENT_STATE engagementState, string subType1)
        {
            this.EvtEngagement(sessionId, engagementId, messageId, engagementState, subType1, String.Empty, String.Empty, null);
        }
        
        public void EvtEngagement(string sessionId, Int32 engagementId, Int32 messageId, GA_ENGAGEMENT_STATE engagementState)
        {
            this.EvtEngagement(sessionId, engagementId, messageId, engagementState, String.Empty, String.Empty, String.Empty, null);
        }

        /// <summary>
        /// eventName is a plain string field. The flag sequence then uses recipient 1, item id 2,
        /// level 4 and value 8, followed by the sub types and goal block.
        /// </summary>
        public void EvtCustom(string sessionId, string eventName, string recipientUserId, Int32? eventItemId, Int32? eventLevel, Int32? eventValue, string subType1, string subType2, string subType3, GoalCountCollection goalCounts)
        {
            List<byte> byteList = this.NewRecord();

            this.AddEventCode(byteList, GA_EVENT_CODES.CUSTOM);
            this.AddSessionId(byteList, sessionId);
            // The name is not flagged; an empty name is still written as length 0.
            this.AddString(byteList, eventName);
            
            // The flags and index are set up in the opposite order from the revenue events, which
            // makes no difference to the bytes.
            byte flags = 0x00;
            byte index = 0x01;
            var flaggedByteList = new List<byte>();
            // A null recipient still sets bit 1 and writes a zero-length string, because the
            // string overload treats only String.Empty as absent.
            this.AddFlaggedSequence(ref index, flaggedByteList, ref flags, recipientUserId);
            this.AddFlaggedSequence(ref index, flaggedByteList, ref flags, eventItemId);
            this.AddFlaggedSequence(ref index, flaggedByteList, ref flags, eventLevel);
            this.AddFlaggedSequence(ref index, flaggedByteList, ref flags, eventValue);
            this.CompleteFlaggedSequence(byteList, flaggedByteList, ref flags);

            this.AddString(byteList, subType1);
            this.AddString(byteList, subType2);
            this.AddString(byteList, subType3);
            
            this.AddGoalCount(byteList, goalCounts);
            
            this.StoreEvent(byteList);
        }

        public void EvtCustom(string sessionId, string eventName, string recipientUserId, Int32? eventItemId, Int32? eventLevel, Int32? eventValue, string subType1, string subType2, string subType3)
        {
            this.EvtCustom(sessionId, eventName, recipientUserId, eventItemId, eventLevel, eventValue, subType1, subType2, subType3, null);
        }

        public void EvtCustom(string sessionId, string eventName, string recipientUserId, Int32? eventItemId, Int32? eventLevel, Int32? eventValue, string subType1, string subType2)
        {
            this.EvtCustom(sessionId, eventName, recipientUserId, eventItemId, eventLevel, eventValue, subType1, subType2, String.Empty, null);
        }

        public void EvtCustom(string sessionId, string eventName, string recipientUserId, Int32? eventItemId, Int32? eventLevel, Int32? eventValue, string subType1)
        {
            this.EvtCustom(sessionId, eventName, recipientUserId, eventItemId, eventLevel, eventValue, subType1, String.Empty, String.Empty, null);
        }
        
        /// <summary>
        /// The shortest overload still takes every nullable field; pass null for the ones that
        /// don't apply.
        /// </summary>
        public void EvtCustom(string sessionId, string eventName, string recipientUserId, Int32? eventItemId, Int32? eventLevel, Int32? eventValue)
        {
            this.EvtCustom(sessionId, eventName, recipientUserId, eventItemId, eventLevel, eventValue, String.Empty, String.Empty, String.Empty, null);
        }

        #endregion

        #region "Engagement Implementation"

        // all engagements emit custom events of their failure state
        private void EvtEngageFailure(string sessionId)
        {
            // Logs the failure as a custom event that is stored like any other, with a null
            // recipient, which sets flag bit 1, and no numbers. It needs a non-empty
            // lastSessionId, or AddSessionId throws GAInvalidParameterException from here.
            this.EvtCustom(sessionId, "EngageConnectionFailure", null, null, null, null);
        }

        // all engagements emit custom events of their failure state
        private void EvtCollectFailure(string sessionId)
        {
            // Uses the same pattern with a different event name; UploadData calls it when the
            // attempt limit is reached. The same non-empty lastSessionId requirement applies.
            this.EvtCustom(sessionId, "ConnectConnectionFailure", null, null, null, null);
        }

        /// Engagement response format
        /// Currently XML only
        /// {
        ///   "Response": {
        ///      "Engage": {EngageState},
        ///      "Message": "{Message}",
        ///      "Status":"{Status}"
        ///   }
        /// }
        /// 
        /// For XML response mode engage-mode, there will be a data attribute set on the params with 
        /// the base64 representation of the XML.
        /// {
        ///   "data":"[base64 encoded XML]"
        /// }
        ///
        /// An example of what a engagement response simulated at a browser would look like:
        /// Decoding base64:  <Response><Engage>true</Engage><Message>A message to deliver to the user.</Message><Status>OK</Status></Response>
        /// {
        /// 	data: "PFJlc3BvbnNlPjxFbmdhZ2U + YXJn...8L1Jlc3BvbnNlPg=="
        /// }
        /// 
        /// Example XML helper hooks for Unity
        /// http://forum.unity3d.com/threads/194448-www-post-and-response
        ///
        /// Expected responses from Web server (plain text)    
        /// Returns in format 'code':'message'
        /// 0:'OK'                   - Processing completed
        /// 1:'ERROR::Description'   - An error occured
        private EngagementResponse EngageResponse(GA_ENGAGE_RESPONSE_MODE mode, WWW response)
        {
            // Starts blank, and each branch below fills in either failure fields or the parsed
            // values. The method returns it without throwing for a null, unfinished or failed
            // request.
            var eng = new EngagementResponse();

            // Engagement returns null when there is no user id or the engage mode is unknown, and
            // this branch turns that into a plain failure.
            if (response == null)
            {
                eng.Engage = false;
                eng.Status = "Failed";
                eng.Error = true;
                eng.ErrorMessage = "Service Not Available";
            }
            // inspect the error string for emptiness to determine if valid result is available
            else if (!response.isDone || response.error != null)
            {
                // An unfinished request or one with an error string is reported as unavailable,
                // without reading any text.
                eng.Engage = false;
                eng.Status = "Failed";
                eng.Error = true;
                eng.ErrorMessage = "Service Not Availabe";
            }
            else
            {
                // chop off the first character of the response
                // as its lowercase 'j' in AG which is a valid character for XML
                var string_reader = new StringReader(response.text);
                // Drops exactly one character before parsing; ConfirmUserId trims upload replies
                // the same way, so both endpoints are expected to add one leading character.
                string_reader.Read(); 
                var parameters = string_reader.ReadToEnd();
                if (GA_DEBUG) 
                {
                    Debug.Log(string.Format("[RenbeZo] {0}", parameters));
                }

                // Only the XML mode can succeed; JSON mode is reported as a failure without
                // looking at the text.
                switch(mode)
                {
                    // Every JSON request ends here as unsupported.
                    case GA_ENGAGE_RESPONSE_MODE.JSON:
                        eng.Engage = false;
                        eng.Status = "Failed";
                        eng.Error = true;
                        eng.ErrorMessage = "JSON version not currently supported";
                        break;
                    // Parsing errors are caught and turned into a failure result, and a failure
                    // event is logged.
                    case GA_ENGAGE_RESPONSE_MODE.XML:
                        if (response.error == null)
                        {
                            var doc = new XmlDocument();
                            // With no resolver, external DTDs or entities named in the reply are
                            // not fetched while loading.
                            doc.XmlResolver = null;
                            try
                            {
                                doc.LoadXml(parameters);
                                // eng.ParseXml reads the loaded document into the response fields.
                                eng.ParseXml(doc);
                            }
                            catch (XmlException e)
                            {
                                // bundles up and emits a data blob of the exception
                                // its really useful for figuring out what engagement made on the server that failed
                                this.EvtEngageFailure(this.lastSessionId);

                                // Only XmlException is caught here; any other exception goes back
                                // to the caller.
                                eng.Engage = false;
                                eng.Status = "Failed";
                                eng.Error = true;
                                eng.ErrorMessage = String.Format("Error Parsing XML {0}", e.Message);
                            }
                        }
                        else {
                            eng.Engage = false;
                            eng.Status = "Failed";
                            eng.Error = true;
                            eng.ErrorMessage = "Service Not Available";
                        }
                    break;
                }
            }

            return eng;
        }

        // Provides a XML only option, to reduce older ios client implementation
        public EngagementResponse EngageResponse(WWW response)
        {
            // Public shortcut that always parses in XML mode, matching the public Engagement entry
            // point.
            return EngageResponse(GA_ENGAGE_RESPONSE_MODE.XML, response);
        }

        // Solely responsible for pulling out the required data form the Engagement Values 
        private WWW EngagementPost(string sessionId, string scenario, string language, GA_ENGAGE_RESPONSE_MODE mode, EngagementValueCollection engagementValues, int? messageId)
        {
            // Sends the user id as "s", the language, whichever v1 to v10 values are set, the
            // response mode as "rm" and an optional "mid". WWWForm encodes the form fields itself,
            // so no escaping is done here.
            var form = new WWWForm();
            
            // Always add the userId
            form.AddField("s", this.userId);
            // A null language is passed to AddField as is; no default is put in its place.
            form.AddField("lang", language);
            
            // for each 'v' value in case, if the value is set, add it
            // NOTE: type does not mean reported velocity on the wire will always be 'actual', we're tied
            // currently to how engagement builder works 
            if (engagementValues != null)
            {

                // v1 to v5 are sent when non-null, as text produced by ToString.
                if (engagementValues.v1 != null)
                {
                    form.AddField("v1", engagementValues.v1.ToString());
                }

                if (engagementValues.v2 != null) 
                {
                    form.AddField("v2", engagementValues.v2.ToString());
                }

                if (engagementValues.v3 != null)
                {
                    form.AddField("v3", engagementValues.v3.ToString());
                }

                if (engagementValues.v4 != null)
                {
                    form.AddField("v4", engagementValues.v4.ToString());
                }

                if (engagementValues.v5 != null)
                {
                    form.AddField("v5", engagementValues.v5.ToString());
                }

                // v6 to v10 are left out only when exactly String.Empty; any other value,
                // including a null reference, reaches AddField.
                if (engagementValues.v6 != String.Empty)
                {
                    form.AddField("v6", engagementValues.v6);
                }

                if (engagementValues.v7 != String.Empty)
                {
                    form.AddField("v7", engagementValues.v7);
                }

                if (engagementValues.v8 != String.Empty)
                {
                    form.AddField("v8", engagementValues.v8);
                }

                if (engagementValues.v9 != String.Empty)
                {
                    form.AddField("v9", engagementValues.v9);
                }

                if (engagementValues.v10 != String.Empty)
                {
                    form.AddField("v10", engagementValues.v10);
                }
            }

            // POST sends the mode's numeric value, while EngagementGet sends its name; the server
            // has to accept both forms.
            form.AddField("rm", (int) mode);

            // The message id is included only when given; the public entry point never gives one.
            if (messageId != null) 
            {
                form.AddField("mid", messageId.ToString());
            }
            // For example, engageApiUrl "E", key "K" and scenario "abc" give "E/K/abc".
            var url = String.Format("{0}/{1}/{2}", this.engageApiUrl, this.apiKey, scenario);
            if (this.GA_DEBUG)
            {
                Debug.Log(string.Format ("[RenbeZo] Engagement Made {0}", url));
            }
            // Creating a WWW with a form starts a POST at once, and it is returned unfinished. The
            // caller waits on it and then passes it to EngageResponse.
            var www = new WWW (url, form);
            return www;
        }
        
        // Take our parameters (passed by post into the WWW function and urlencode them)
        private WWW EngagementGet(string sessionId, string scenario, string language, GA_ENGAGE_RESPONSE_MODE mode, EngagementValueCollection engagementValues, int? messageId)
        {    
            var processed_params = new Dictionary<string, string>();
            
            // Always add the userId
            processed_params.Add("s", this.userId);
            // The language is added without escaping, so it must already be safe in a URL.
            processed_params.Add("lang", language);
            
            // for each 'v' value in case, if the value is set, add it
            // NOTE: type does not mean reported velocity on the wire will always be 'actual', we're tied
            // currently to how engagement builder works 
            if (engagementValues != null)
            {
                // Numeric values give digits and signs from ToString, so they are added without
                // escaping.
                if (engagementValues.v1 != null)
                {
                    processed_params.Add("v1", engagementValues.v1.ToString());
                }

                if (engagementValues.v2 != null)
                {
                    processed_params.Add("v2", engagementValues.v2.ToString());
                }

                if (engagementValues.v3 != null)
                {
                    processed_params.Add("v3", engagementValues.v3.ToString());
                }

                if (engagementValues.v4 != null)
                {
                    processed_params.Add("v4", engagementValues.v4.ToString());
                }

                if (engagementValues.v5 != null)
                {
                    processed_params.Add("v5", engagementValues.v5.ToString());
                }
                
                if (engagementValues.v6 != String.Empty)
                {
                    // Free-text values are escaped so characters such as & or = do not split the
                    // query.
                    processed_params.Add("v6", WWW.EscapeURL(engagementValues.v6));
                }

                if (engagementValues.v7 != String.Empty)
                {
                    processed_params.Add("v7", WWW.EscapeURL(engagementValues.v7));
                }

                if (engagementValues.v8 != String.Empty)
                {
                    processed_params.Add("v8", WWW.EscapeURL(engagementValues.v8));
                }

                if (engagementValues.v9 != String.Empty)
                {
                    processed_params.Add("v9", WWW.EscapeURL(engagementValues.v9));
                }

                if (engagementValues.v10 != String.Empty)
                {
                    processed_params.Add("v10", WWW.EscapeURL(engagementValues.v10));
                }
            }

            // response mode is sent by name
            processed_params.Add("rm", mode.ToString());
            
            if (messageId != null) 
            {
                processed_params.Add("mid", messageId.ToString());
            }

            // "rm" was added above as the enum's name, for example "XML". This template joins the
            // base URL and the query with a single "?".
            var url = "{0}?{1}";
            var params_as_strings = new List<string>();
            
            // Each pair becomes "key=value", and the pairs are joined with "&" below.
            foreach (var kv in processed_params)
            {
                params_as_strings.Add(String.Format("{0}={1}", kv.Key, kv.Value));
            }
            
            // The path has the same shape as in the POST version: engage URL, API key, then
            // scenario.
            var engagement_url = String.Format("{0}/{1}/{2}", this.engageApiUrl, this.apiKey, scenario);
            if (this.GA_DEBUG)
            {
                Debug.Log(String.Format ("[RenbeZo] Engagement Made {0}", engagement_url));
            }

            // For example, "E/K/abc?s=u1&lang=en&rm=XML". A WWW created without a form sends a
            // GET, and it is returned before it completes.
            var www = new WWW(String.Format(url, engagement_url, String.Join ("&", params_as_strings.ToArray())));
            return www;
        }
        
        // @see #1221 refactored so test can be added
        private WWW Engagement(string sessionId, string scenario, string language, GA_ENGAGE_RESPONSE_MODE mode, EngagementValueCollection engagementValues, int? messageId)
        {   
            // if engageUrl is empty or scenario is empty
            // throw invalid param exception
            if (this.engageApiUrl == String.Empty)
                throw new GAInvalidParameterException("[RenbeZo] Attempting to make Engagement request without initialising GA with a valid engageApiUrl");
            
            // The scenario must be exactly three characters; a null scenario throws
            // NullReferenceException here instead.
            if (scenario.Length != 3)
                throw new GAInvalidParameterException("[RenbeZo] Scenario string should be a three letter identifier");
            
            // Solely responsible for ensuring we cant over report engagements without a uer id
            // callee is required to handle null return
            if (String.IsNullOrEmpty(this.userId))
            {
                // Without a user id no request is sent, and the caller gets null. EngageResponse
                // turns null into a failure result.
                return null;
            }

            // Saved so that a parse failure in EngageResponse can log EvtEngageFailure against
            // this session.
            this.lastSessionId = sessionId;
            // The checks above run whichever mode is chosen, so both GET and POST need a URL, a
            // three-character scenario and a user id.
            switch (this.GA_ENGAGE_MODE)
            {
                case GA_ENGAGE_MODE.GET:
                    return this.EngagementGet(sessionId, scenario, language, mode, engagementValues, messageId);
                case GA_ENGAGE_MODE.POST:
                    return this.EngagementPost(sessionId, scenario, language, mode, engagementValues, messageId);
                // An unknown mode returns null, which EngageResponse treats like an unavailable
                // service.
                default:
                    return null;
            }
        }

        private WWW Engagement(string sessionId, string scenario, string language, GA_ENGAGE_RESPONSE_MODE mode, EngagementValueCollection engagementValues)
        {
            // Internal overload used when no message id applies.
            return this.Engagement(sessionId, scenario, language, mode, engagementValues, null);
        }

        // Entry point for Engagements
        public WWW Engagement(string sessionId, string scenario, string language, EngagementValueCollection engagementValues)
        {   
            // The public entry point fixes the reply mode to XML, matching the public
            // EngageResponse.
            return this.Engagement(sessionId, scenario, language, GA_ENGAGE_RESPONSE_MODE.XML, engagementValues, null);    
        }

        #endregion

        #region "Settings File loading and saving"

        /// <summary>
        /// Merges the file into the dictionary it is given: keys already in the dictionary keep
        /// their values, and only missing keys are read from disk. With no file, the dictionary is
        /// returned unchanged.
        /// </summary>
        private Dictionary<string, string> LoadSettingsFile(Dictionary<string, string> settingsValues)
        {
            if (File.Exists (this.SETTINGS_FILE_NAME))
            {
                // load an array of strings, seperated by lines in the file 'K,V'
                // set instance member variables
                //
                // Legacy reasons, added data dictionary can be used as default settings passing in
                var lines = File.ReadAllLines(this.SETTINGS_FILE_NAME);
                // When a key appears on more than one line, the first line wins, because later
                // lines fail the ContainsKey check.
                foreach (var line in lines)
                {
                    // Only the first two tab-separated parts are used, so a value containing a tab
                    // is cut at that tab; a line with no tab has no kv[1].
                    var kv = line.Split('\t');
                    // A value already in memory is never overwritten by the file; this is what
                    // lets WriteSettingsFile save the newer in-memory values.
                    if (!settingsValues.ContainsKey(kv[0])) {
                        settingsValues[kv[0]] = kv[1];
                    }
                }
            }
            // The returned dictionary is the same object that was passed in, with file-only keys
            // added.
            return settingsValues;
        }

        private void WriteSettingsFile(Dictionary<string, string> settingsValues)
        {
            // settings is passed in by reference, so this merge also adds any keys found only on
            // disk to the live settings before the whole file is rewritten.
            settingsValues = LoadSettingsFile(settingsValues);

            // write the desired values to disk in the same structure
            // as described when reading
            var file = File.CreateText(this.SETTINGS_FILE_NAME);
            // CreateText has truncated the file, so the loop below writes the complete set of keys
            // from scratch.
            foreach (KeyValuePair<string, string> kvp in settingsValues)
            {
                file.WriteLine(string.Format("{0}\t{1}", kvp.Key, kvp.Value));
            }
            // The writer is closed only here, so an exception inside the loop would leave it open.
            file.Close();
        }

        /// <summary>
        /// Reads the row id that NewRecord placed in the first 4 bytes, using the same byte order
        /// BitConverter wrote it in.
        /// </summary>
        private Int32 ReadRecordId(byte[] record)
        {
            var bytes = new byte[4] {0, 0, 0, 0};
            // Copies exactly 4 bytes, so every record must be at least that long; records built by
            // NewRecord are 12 bytes or more.
            Array.Copy(record, bytes, 4);
            return BitConverter.ToInt32(bytes, 0);
        }

        /// <summary>
        /// Returns null when the folder is missing or empty, and does not create it; UploadData
        /// treats null as "nothing left to upload".
        /// </summary>
        private FileInfo GetOldestFile(string directory)
        {
            if (!Directory.Exists(directory))
            {
                return null;
            }
            var dirInfo = new DirectoryInfo(directory);
            var files = dirInfo.GetFiles();
            if (files.Length == 0) 
            {
                return null;
            }

            // Compares creation times; when two files have the same time, the one listed first by
            // GetFiles is kept.
            var result = files[0];
            foreach (var file in files)
            {
                // A file keeps its creation time when UploadedEvents truncates and rewrites it, so
                // a partly acknowledged file stays the oldest.
                if (file.CreationTime < result.CreationTime)
                {
                    result = file;
                }
            }
            
            return result;
        }

        /// <summary>
        /// Unlike GetOldestFile, this creates the folder and an empty randomly named file when none
        /// exists, so StoreEvent always has a file to append to.
        /// </summary>
        private FileInfo GetNewestFile(string directory)
        {
            if (!Directory.Exists(directory))
            {
                // Creating the folder here means the first stored event on a device also sets up
                // the data folder.
                Directory.CreateDirectory(directory);
            }

            var dirInfo = new DirectoryInfo(directory);

            var files = dirInfo.GetFiles();
            // An empty folder gets a new file of length 0, which passes the size check in
            // StoreEvent.
            if (files.Length == 0) 
            {
                // create if non existent
                var new_name = String.Format ("{0}/{1}", directory, Path.GetRandomFileName());
                // Path.GetRandomFileName gives a short random name; file order comes from creation
                // time, not from the name.
                var nowt = File.Create (new_name);
                nowt.Close();
                return new FileInfo(new_name);
            }

            // Picks the most recently created file, which is where new records are appended.
            var result = files[0];
            foreach (var file in files)
            {
                if (file.CreationTime > result.CreationTime)
                {
                    result = file;
                }
            }

            return result;
        }

        // Ensure per directory the GA_MAX_STORE_SIZE is obeyed on the current file
        private bool CanStoreEvent(string directory)
        {
            // A missing folder counts as empty, so storing is allowed.
            if (!Directory.Exists(directory))
            {
                return true;
            }

            // The limit applies to all data files together, not to a single file.
            var allFiles = Directory.GetFiles(directory);
            long dirSize = 0;
            foreach (var file in allFiles)
            {
                var info = new FileInfo (file);
                dirSize += info.Length;
            }

            // The check uses strict less-than, so a folder exactly at the limit is full. A folder
            // just under it still accepts one more record, which can take the total past the
            // limit: with a 5000000 limit, a folder at 4999990 bytes accepts a 50-byte record.
            if (dirSize < this.GA_MAX_STORE_SIZE)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Drops the record without any error when the store is full. The public paths call
        /// GetNewestFile before this check, so a file may already have been created even though the
        /// record is then dropped.
        /// </summary>
        private void StoreEvent(byte[] bytes, FileInfo fileInfo)
        {
            // The size check uses DATA_DIRECTORY, not the folder of fileInfo.
            if (!this.CanStoreEvent(this.DATA_DIRECTORY))
            {
                return;
            }

            // solely responsible for ensuring GA_MAX_FILE_SIZE is obeyed
            // if we're over a size, this increments the filename so its within the 
            // size by chance
            var fileName = fileInfo.Name;
            // A file at or above GA_MAX_FILE_SIZE makes this record start a new, randomly named
            // file. With the default 100000, a file of 100020 bytes stays as it is and the record
            // goes to a fresh file.
            if (fileInfo.Length >= this.GA_MAX_FILE_SIZE)
            {
                fileName = Path.GetRandomFileName();
            }

            // The record is always written inside DATA_DIRECTORY under the chosen name, even if
            // fileInfo points elsewhere.
            var path = String.Format ("{0}/{1}", this.DATA_DIRECTORY, fileName);

            FileStream file;
            // A new name from the size rollover does not exist yet, so it is created; otherwise
            // the record is appended.
            if (!File.Exists (path)) 
            {
                file = File.Create (path);
            } 
            else 
            { 
                file = File.Open (path, FileMode.Append);
            }

            // this file stores size as the leading 4 bytes of every record
            file.Write(this.BytesForInt32(bytes.Length), 0, this.BytesForInt32(bytes.Length).Length);
            // Each record is preceded by its 4-byte length, the framing that LoadEvents reads
            // back.
            file.Write(bytes, 0, bytes.Length);
            // After closing, the settings are written, which saves the row id just used so ids are
            // not reused after a restart.
            file.Close();

            // Persist userId/rowId to the settings file incase of disconnections
            this.WriteSettingsFile(this.settings);
        }

        private void StoreEvent(List<byte> bytes, FileInfo fileInfo)
        {
            // Overloads that turn lists into arrays and default to the newest file. UploadedEvents
            // passes a specific file to rewrite records into it.
            this.StoreEvent(bytes.ToArray(), fileInfo);
        }

        private void StoreEvent(byte[] bytes)
        {
            // GetNewestFile runs before the store-size check, so it may create the folder and a
            // file first.
            this.StoreEvent(bytes, this.GetNewestFile(this.DATA_DIRECTORY));
        }

        private void StoreEvent(List<byte> bytes)
        {
            // The route taken by every Evt method through StoreEvent(List<byte>).
            this.StoreEvent(bytes.ToArray(), this.GetNewestFile(this.DATA_DIRECTORY));
        }
        
        /// <summary>
        /// Reads length-prefixed records until Read returns 0 at the end of the file. Each entry is
        /// one record without its prefix, starting with the row id.
        /// </summary>
        private List<byte[]> LoadEvents(FileInfo fileInfo) 
        {
            var bytesList = new List<byte[]>();

            FileStream file = File.OpenRead (fileInfo.FullName);
            var bytes = new byte[4];
            // The 4-byte buffer is reused for every length prefix.
            while (file.Read(bytes, 0, bytes.Length) > 0) 
            {
                // The length is read with the same byte order StoreEvent used to write it.
                var dataLength = BitConverter.ToInt32 (bytes, 0);
                
                var record = new byte[dataLength];
                // The record array has exactly the length from the prefix, so each record is taken
                // in full as written.
                file.Read(record, 0, record.Length);
                
                bytesList.Add(record);
            }
            file.Close ();

            return bytesList;
        }

        /// <summary>
        /// Loads only the oldest file, so each upload sends at most one file's records.
        /// </summary>
        private List<byte[]> LoadEvents()
        {
            // The result is a FileInfo despite the variable's name; null means there is nothing to
            // load.
            var dirInfo = this.GetOldestFile(this.DATA_DIRECTORY);
            if (dirInfo == null) 
            {
                return new List<byte[]>();
            }

            return this.LoadEvents(dirInfo);
        }

        #endregion

        #region "Networking code, posting to GA"

        /// <summary>
        /// Fills 8 bytes from the cryptographic random generator and turns a negative result
        /// positive by negating it.
        /// </summary>
        private static long NextInt64()
        {
            var data = new byte[8];
            var rng = new System.Security.Cryptography.RNGCryptoServiceProvider();
            rng.GetBytes(data);
            var result = BitConverter.ToInt64(data, 0);
            // Negative values are flipped so callers get a non-negative number in nearly every
            // case.
            if (result < 0)
            {
                result *=-1;
            }
            return result;
        }

        /// <summary>
        /// Expects a reply with Response/Status; when the status is "OK", Response/UserId gives the
        /// new id. Any exception, such as malformed XML or a missing node, is caught and only
        /// logged in debug mode, leaving userId unchanged.
        /// </summary>
        private void ConfirmUserId(WWW www)
        {
            var doc = new XmlDocument();
            // With no resolver, external resources named in the reply are not fetched while
            // parsing.
            doc.XmlResolver = null;
            try 
            {
                var string_reader = new StringReader(www.text);
                // Skips one leading character, matching EngageResponse.
                string_reader.Read();
                doc.LoadXml(string_reader.ReadToEnd());
                // FirstChild.InnerText reads the node's text; an element with no child node makes
                // FirstChild null and lands in the catch below.
                var status = doc.SelectSingleNode("Response/Status").FirstChild.InnerText;
                if (status == "OK") 
                {
                    // A confirmed id replaces the current one through the property, so it is also
                    // saved in settings.
                    var id = doc.SelectSingleNode("Response/UserId").FirstChild.InnerText;
                    if (this.GA_DEBUG)
                    {
                        Debug.Log (String.Format ("[RenbeZo] Successful negotiation of {0} user id", id));
                    }
                    // Setting userId ends UploadData's negotiation loop at its next check.
                    this.userId = id;
                    // Persist to settings file
                    this.WriteSettingsFile(this.settings);
                } 
                else 
                {
                    if (this.GA_DEBUG)
                    {
                        // The message node is read only in debug mode, so a reply without one
                        // doesn't matter outside debugging.
                        var message = doc.SelectSingleNode("Response/Message").FirstChild.InnerText;
                        Debug.Log (String.Format ("[RenbeZo] Failed negotiation of user id, {0}", message));
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are silent outside debug mode; UploadData keeps retrying until it
                // reaches GA_MAX_USER_REQUESTS.
                if (this.GA_DEBUG)
                {
                    Debug.Log (String.Format ("[RenbeZo] Failed negotiation because {0}", ex.Message));
                }
            }
        }

        /// <summary>
        /// Sends a GET to "{apiUrl}/{apiKey}/uuid/" and returns at once; UploadData polls it for
        /// completion.
        /// </summary>
        private WWW UserIdRequest()
        {
            // No user data is sent with this request; the server issues an id based only on the
            // API key path.
            var listInput = String.Format("{0}/{1}/uuid/", this.apiUrl, this.apiKey);
            var www = new WWW(listInput);
            return www;
        }

        /// <summary>
        /// Builds the upload body: a 4-byte payload length, a 16-byte MD5 of the payload, then the
        /// payload. The payload is the key's char count, the key in UTF-16, the record count, and
        /// the records joined end to end without their length prefixes. With key "k1" and records
        /// of 30 and 40 bytes, the payload is 4+4+4+70 = 82 bytes and the body is 102.
        /// </summary>
        private WWWForm PrepareUploadData()
        {
            // MD5 always produces 16 bytes, so the server can find the payload at a fixed offset
            // of 20.
            var writer = new MD5CryptoServiceProvider();
            var form = new WWWForm();
            // The user id goes in a form field, separate from the binary blob.
            form.AddField("userID", this.userId);
            
            var byteList = new List<byte>();
            // A char count, so the server reads twice that many bytes of key text.
            byteList.AddRange(this.BytesForStringLength(this.apiKey));
            byteList.AddRange(this.BytesForString(this.apiKey));
            // Only the oldest file is read, and UploadedEvents later looks up that same file by
            // age to remove acknowledged records.
            var records = this.LoadEvents();
            // The count lets the server split the joined records, which carry no length prefixes
            // here and have to be parsed field by field.
            byteList.AddRange(this.BytesForInt32 (records.Count));
            foreach (var bytes in records)
            {
                byteList.AddRange(bytes);
            }
            // The hash covers exactly the payload bytes and is placed before them.
            var hash = writer.ComputeHash(byteList.ToArray());

            // The payload length does not include the hash or this length field.
            var dataLength = this.BytesForInt32(byteList.ToArray().Length);
            var dataList = new List<byte>();
            dataList.AddRange(dataLength);
            dataList.AddRange(hash);
            dataList.AddRange(byteList.ToArray());
            // Sent as a file field named "eventData" with a binary content type.
            form.AddBinaryData("eventData", dataList.ToArray(), "eventData", "application/octet-stream");
            return form;
        }

        /// <summary>
        /// Meant to run as a Unity coroutine. Because it is an iterator, none of its code runs
        /// until it is iterated, for example by StartCoroutine. Each call either returns at once,
        /// counts an offline attempt, or works through the data files until they run out, an error
        /// state is reached, or burst mode finishes one file.
        /// </summary>
        public IEnumerator UploadData()
        {
            if (this.GA_DEBUG)
            {
                Debug.Log (String.Format ("[RenbeZo] BEGIN Upload Data, attempt {0}", this.connectionAttemptsThisSession));
            }
            // already running, this feels strange to leak this condition but it 
            // means we can ensure the upload process is kicked off only once properly
            if (this.currentlyProcessing) 
            {
                if (this.GA_DEBUG)
                {
                    Debug.Log ("[RenbeZo] Upload already running, quitting");
                }
                // A second call while one is running ends here without changing any counters.
                yield break;
            }

            // ensure we've got a connection AND the connectiion is not in error
            if (Application.internetReachability != NetworkReachability.NotReachable && !this.connectionError)
            {
                // Set only after the reachability check passes, so offline calls never mark an
                // upload as running.
                this.currentlyProcessing = true;

                if (this.GA_DEBUG)
                {
                    Debug.Log ("[RenbeZo] Internet reachability confirmed");
                }

                // Retries are counted per run, so each new UploadData call gets the full
                // GA_MAX_USER_REQUESTS again.
                var retries = 0;
                // if we don't have a user id
                while (String.IsNullOrEmpty(this.userId) && retries < this.GA_MAX_USER_REQUESTS)
                {
                    if (this.GA_DEBUG)
                    {
                        Debug.Log (String.Format ("[RenbeZo] Currently negotiating attempt {0}", retries));
                    }
                    // A new request on every pass, disposed at the end of the pass.
                    var www = this.UserIdRequest();
                    
                    var timeout = (float) 0.0;
                    // Waits in steps of the polling frequency until the request finishes or the
                    // summed waits reach GA_REQUEST_TIMEOUT.
                    while(!www.isDone && timeout < this.GA_REQUEST_TIMEOUT)
                    {
                        yield return new WaitForSeconds(this.GA_REQUEST_POLLING_FREQUENCY);
                        timeout += this.GA_REQUEST_POLLING_FREQUENCY;   
                    }

                    // A finished request is parsed even if it ended in an error; ConfirmUserId's
                    // catch covers unreadable replies.
                    if (www.isDone)
                    {
                        this.ConfirmUserId (www);
                        // Even a successful negotiation waits GA_REQUEST_DELAY, 30 seconds by
                        // default, before the loop checks userId again and moves on to uploading.
                        yield return new WaitForSeconds(this.GA_REQUEST_DELAY);

                    }
                    else if (www.error != String.Empty || timeout >= this.GA_REQUEST_TIMEOUT)
                    {
                        // A timed-out request costs the longer error delay, 60 seconds by default.
                        yield return new WaitForSeconds(this.GA_REQUEST_ERROR_DELAY);
                    }
                    else
                    {
                        // Any other unfinished request waits the normal delay.
                        yield return new WaitForSeconds(this.GA_REQUEST_DELAY);
                    }
                    // The request is disposed after the wait, which also cancels one that is still
                    // pending.
                    www.Dispose();
                    // After GA_MAX_USER_REQUESTS passes without an id, the loop ends and the
                    // branch below records a failed attempt.
                    retries++;
                }
                
                if (this.GA_DEBUG)
                {
                    Debug.Log (String.Format ("[RenbeZo] Proceeding to upload step with userId of '{0}'", this.userId));
                }

                // if the rounds of negotitation resulted in a user id being set
                if (!String.IsNullOrEmpty(this.userId))
                {
                    // From here the run uploads one file per pass until the files run out or
                    // connectionError is set.
                    if (this.GA_DEBUG)
                    {
                        Debug.Log (String.Format ("[RenbeZo] UserID confirmed {0}, attempt {1}", this.userId, this.connectionAttemptsThisSession));
                    }
                    
                    // Cant've connected if we're here
                    // infinite loop until
                    // we're OUT of files
                    // OR we're in an error state
                    while (!this.connectionError)
                    {
                        // this is solely responsible for terminating when no more files are left
                        if (this.GetOldestFile(this.DATA_DIRECTORY) == null)
                        {
                            // Cleared before the yield break so that a later UploadData call can
                            // start again.
                            this.currentlyProcessing = false;
                            if (this.GA_DEBUG)
                            {
                                Debug.Log(String.Format ("[RenbeZo] No more files to process, stopping, processing status {0}",this.currentlyProcessing));
                            }
                            yield break;
                        }

                        // Builds the body from the oldest file; if nothing is acknowledged, the
                        // same file is sent again on the next pass.
                        var form = this.PrepareUploadData();
                        // Upload path: "{apiUrl}/{apiKey}/ios1/".
                        var url = String.Format("{0}/{1}/ios1/", this.apiUrl, this.apiKey);
                        // Creating a WWW with a form starts the POST at once.
                        var www = new WWW(url, form);

                        var timeout = (float) 0.0;
                        // Same polling as the user id request, but limited by GA_UPLOAD_TIMEOUT,
                        // 60 seconds by default.
                        while(!www.isDone && timeout < this.GA_UPLOAD_TIMEOUT)
                        {
                            if (this.GA_DEBUG)
                            {
                                Debug.Log (String.Format ("[RenbeZo] Pinging IsDone {0}", timeout));
                            }
                            yield return new WaitForSeconds(this.GA_REQUEST_POLLING_FREQUENCY);
                            timeout += this.GA_REQUEST_POLLING_FREQUENCY;
                        }
                        
                        // Stays false for an unfinished request, so a timeout is never counted as
                        // a success.
                        var success = false;
                        // only validate if its done, no point if we've now abandoned this http request because of the timeout
                        if (www.isDone)
                        {
                            // ValidateUpload also removes the acknowledged records from disk
                            // before it returns true.
                            success = ValidateUpload(www);
                        }

                        // handle processing response
                        // this includes network failure
                        // and app layer failure
                        // which will emit different delays
                        if (www.error != null || timeout >= this.GA_UPLOAD_TIMEOUT)
                        {
                            if (this.GA_DEBUG)
                            {
                                Debug.Log (String.Format ("[RenbeZo] END Attempt {0} - ERROR OR TIMEOUT {1}", connectionAttemptsThisSession, www.error));
                                Debug.Log (String.Format ("[RenbeZo] END Attempt  - processing status {0}", this.currentlyProcessing));  
                            }
                            // Network errors and timeouts add to the running attempt count and
                            // wait the error delay before the limit check below.
                            this.connectionAttemptsThisSession += 1;
                            yield return new WaitForSeconds(this.GA_REQUEST_ERROR_DELAY);
                        }
                        else if (!success)
                        {
                            if (this.GA_DEBUG)
                            {
                                Debug.Log (String.Format ("[RenbeZo] END Attempt {0} - FAILURE", connectionAttemptsThisSession));  
                                Debug.Log (String.Format ("[RenbeZo] END Attempt  - processing status {0}", this.currentlyProcessing));  
                            }
                            // A reply that is not a "Processed:" acknowledgement counts as a
                            // failed attempt just like a network error.
                            this.connectionAttemptsThisSession += 1;
                            yield return new WaitForSeconds(this.GA_REQUEST_ERROR_DELAY);
                        }
                        else
                        {
                            if (this.GA_DEBUG)
                            {
                                Debug.Log (String.Format ("[RenbeZo] END Attempt {0} - SUCCESS", connectionAttemptsThisSession));
                                Debug.Log (String.Format ("[RenbeZo] END Attempt  - processing status {0}", this.currentlyProcessing));  
                            }

                            // implement the 'mode' the processor is running in
                            // original implementation will bursts on all files until exhausted
                            // and wait on the amount of time defined by GA_REQUEST_DELAY
                            if (this.GA_MODE == GA_UPLOAD_MODE.LAZY)
                            {
                                // LAZY mode waits between files and then continues the loop with
                                // the next oldest file.
                                yield return new WaitForSeconds(this.GA_REQUEST_DELAY);
                            }
                            else if (this.GA_MODE == GA_UPLOAD_MODE.BURST)
                            {
                                // explicitly terminate here
                                // this is less odd then managing another callback or root exit
                                // we need to ensure we fire this off again when needed
                                this.currentlyProcessing = false;
                                // BURST mode ends the run after one successful file and clears
                                // currentlyProcessing, so the next UploadData call can carry on.
                                if (this.GA_DEBUG)
                                {
                                    Debug.Log (String.Format ("[RenbeZo] BURST MODE COMPLETE {0}", this.currentlyProcessing));
                                }
                                // Any files left wait until UploadData is called again.
                                yield break;
                            }
                        }
                        
                        // this terminator must be thought around error cases, otherwise it could just bail out a connection in error
                        if (connectionAttemptsThisSession >= this.GA_MAX_EVENT_REQUESTS)
                        {
                            // The limit compares the running total, so with the default of 5 the
                            // fifth failure in the process trips it, even if successes came in
                            // between. The failure event is only stored locally, since uploads
                            // stop from here on.
                            this.EvtCollectFailure(this.lastSessionId);
                            // Setting this ends the while loop after this pass and makes every
                            // later UploadData call return at its first branch.
                            this.connectionError = true;
                        }

                        // ensure we cancel any outstanding requests by including a dispose
                        www.Dispose();
                        // Yields one frame between passes after disposing the request.
                        yield return null;
                    }
                } 
                else 
                {
                    if (this.GA_DEBUG)
                    {
                        Debug.Log ("[RenbeZo] Cannot Upload, UserId not set");
                    }
                    // A run that could not get a user id counts toward the attempt limit but does
                    // not set connectionError by itself.
                    this.connectionAttemptsThisSession++;
                    // Cleared so a later call can try the negotiation again.
                    this.currentlyProcessing = false;
                }
            }
            else
            {
                // The offline branch also adds to the running attempt count, so repeated calls
                // with no network eventually set connectionError.
                this.connectionAttemptsThisSession++;
                // With the default limit of 5, the fifth attempt that fails or finds no network
                // sets the error state.
                if (connectionAttemptsThisSession >= this.GA_MAX_EVENT_REQUESTS)
                {
                    // The failure event below is stored locally, where a later run could upload it
                    // if connectionError were cleared.
                    this.connectionError = true;
                    this.EvtCollectFailure(this.lastSessionId);
                    this.currentlyProcessing = false;
                }

                // also have to rethink how connection error is exit in this case, because it means this coroutine could be return in an UploadData call after the exit condition for lack of connection
                if (this.connectionError)
                {
                    // Ends the coroutine at once in the error state; otherwise it ends naturally
                    // after this branch.
                    yield break;
                }    
            }
        }


        // Validate the response data from the sever
        private bool ValidateUpload (WWW www)
        {
            // "Processed:" is a foot note added to every processed upload,
            // that includes an arbitary amount of comma seperated ids in the response
            if (www.text.StartsWith ("Processed:"))
            {
                // get substring
                var s = www.text.Substring ("Processed:".Length, www.text.IndexOf ("::") - "Processed:".Length);
                // The text between "Processed:" and the first "::" is read as comma-separated ids,
                // so the reply must contain "::" after the prefix. For example,
                // "Processed:3,4,x,-1::" gives the ids 3 and 4.
                var ids = new List<int>();
                foreach (var id in s.Split(','))
                {
                    // Reset to -1 before each parse so an entry that fails to parse is never
                    // added.
                    var id_int = -1;
                    var parse_success = Int32.TryParse(id, out id_int);
                    // Only positive ids are kept; record ids start at 1, so zero, negatives and
                    // non-numbers are ignored.
                    if (parse_success && id_int > 0)
                    {
                        ids.Add(id_int);
                    }
                }
                // remove all records with ids
                this.UploadedEvents(ids);

                // True even when no ids were parsed, in which case UploadedEvents rewrites the
                // file unchanged.
                return true;
            }
            // this response implies an application level failure on the server
            else if (www.text.StartsWith ("Error:")) 
            {
                // A server "Error:" reply and any other unrecognised text both return false, so
                // UploadData treats them the same way.
                return false;
            }
            
            // if we're here, then we know there is some issue with the response
            // lets blame the network (wifi connectivity, ISP, CDN)
            return false;
        }
        
        // Opens first file from the iterator and 'removes' ids, 
        // where ids equals RecordId in the file
        private void UploadedEvents(List<int> ids)
        {
            // Uses the oldest file, the same one PrepareUploadData just read, since records are
            // only appended to the newest file.
            var file_info = this.GetOldestFile(this.DATA_DIRECTORY);

            // Loads every record in the file, each starting with its 4-byte row id.
            var byte_arrays = this.LoadEvents(file_info);
            var byte_arrays_to_write = new List<byte[]>();
            // Keeps the records whose row ids the server did not acknowledge, in their original
            // order.
            for (var i = 0; i < byte_arrays.Count; i++) 
            {
                var bytes = byte_arrays[i];
                var id = this.ReadRecordId(bytes);

                // A record is kept unless its id was acknowledged; duplicate ids in the reply have
                // no extra effect.
                if (!ids.Contains(id))
                {
                    byte_arrays_to_write.Add(bytes);
                }
            }

            if (GA_DEBUG)
            {
                Debug.Log(String.Format ("[RenbeZo] {0} records uploaded - {1} records not processed", byte_arrays.Count, byte_arrays_to_write.Count));
            }

            // When every record was acknowledged, the file is deleted and the next pass moves on
            // to the next oldest file.
            if (byte_arrays_to_write.Count == 0)
            {
                // there is nothing else to write, remove the file
                File.Delete(file_info.FullName);
            }
            else
            {
                // truncate, then write back out the set of unprocessed ids
                // during this OPEN and CLOSE in theory a record could
                // be written, but that VERY unlikely - if it happened we would lose
                // a record of that use id being upload successfully
                // this timing is not actually probable as the amount of records we're talking about to write out
                // are in the and of dozens, not the thousands and tends to be millisecond fast
                var cur_file = File.Open (file_info.FullName, FileMode.Truncate);
                // The handle is closed before StoreEvent reopens the file to append.
                cur_file.Close ();
                // After Refresh the FileInfo reports a length of 0, and it is not refreshed again
                // below, so StoreEvent's size check keeps every rewritten record in this file.
                file_info.Refresh ();

                // Each record gets a new length prefix as it is written back.
                foreach (var bytes in byte_arrays_to_write) 
                {
                    // Each call also rewrites the settings file, and the store-size check in
                    // StoreEvent applies to these writes too.
                    this.StoreEvent(bytes, file_info);
                }
            }
        }

        #endregion
    }
}
