/*
 * Compile-time settings for an analytics client: each tunable value has a default with its allowed
 * minimum and, for most, a maximum, plus enums that fix the numeric code of each event, parameter
 * and mode. Because these are const, code that uses them copies the values in at build time, so
 * changing one means rebuilding its users.
 */
using UnityEngine;
using RenbeZo;

namespace RenbeZo
{
    public static class GAConstants
    {
        //version
        public const string VERSION = "1.4.3";
        /// <summary>
        /// The two upload markers below are plain prefixes that mark a processed or a failed upload
        /// outcome.
        /// </summary>
        public const string API_VERSION = "1";

        //upload
        public const string GA_UPLOAD_PROCESSED = "Processed:";
        public const string GA_UPLOAD_FAILED = "Error:";

        //urls
        public const string GA_ENGAGEMENT_URL = "{0}/{1}/{2}";
        public const string GA_IOS_UPLOAD_URL = "{0}/{1}/ios1/";
        public const string GA_USER_CHECK_URL = "{0}/{1}/uuid/";

        //limits

        //event max storage
        public const int GA_MAX_STORAGE_DEFAULT = 5000000;
        public const int GA_MAX_STORAGE_MAX_ALLOWABLE = 20000000;
        public const int GA_MAX_STORAGE_MIN_ALLOWABLE = 4000;

        //event max file size (on server)
        public const int GA_MAX_FILE_SIZE_DEFAULT = 100000;
        public const int GA_MAX_FILE_SIZE_MAX_ALLOWABLE = 1000000;
        public const int GA_MAX_FILE_SIZE_MIN_ALLOWABLE = 1000;

        //default modes
        public const bool GA_DEBUG_DEFAULT = false;
        public const GA_UPLOAD_MODE GA_UPLOAD_MODE_DEFAULT = GA_UPLOAD_MODE.CONTINUOUS;
        public const GA_ENGAGE_MODE GA_ENAGAGE_MODE_DEFAULT = GA_ENGAGE_MODE.GET;
        
        //concurrent requests 
        public const int GA_MAX_USER_REQUESTS_DEFAULT = 5;
        public const int GA_MAX_USER_REQUESTS_MAX_ALLOWABLE = 20;
        public const int GA_MAX_USER_REQUESTS_MIN_ALLOWABLE = 1;

        public const int GA_MAX_EVENT_REQUESTS_DEFAULT = 5;
        public const int GA_MAX_EVENT_REQUESTS_MAX_ALLOWABLE = 20;
        public const int GA_MAX_EVENT_REQUESTS_MIN_ALLOWABLE = 1;

        //ticker delay = length of delay between automatic ticks while the game is running
        public const float GA_REQUEST_DELAY_DEFAULT = 30.0f;
        public const float GA_REQUEST_DELAY_MIN_ALLOWABLE = 1.0f;

        //ticker error delay = length of delay between automatic ticks when there have been 5 requery errors
        public const float GA_REQUEST_ERROR_DELAY_DEFAULT = 60.0f;
        public const float GA_REQUEST_ERROR_DELAY_MIN_ALLOWABLE = 5.0f;

        //request timeouts
        public const float GA_REQUEST_TIMEOUT_DEFAULT = 10.0f;
        public const float GA_REQUEST_TIMEOUT_MIN_ALLOWABLE = 0.2f;

        public const float GA_UPLOAD_TIMEOUT_DEFAULT = 60.0f;
        public const float GA_UPLOAD_TIMEOUT_MIN_ALLOWABLE = 1.0f;

        /// <summary>
        /// The engage timeout default equals its minimum, so it can be raised but not lowered; the
        /// two polling settings below are built the same way.
        /// </summary>
        public const float GA_ENGAGE_TIMEOUT_DEFAULT = 0.2f;
        public const float GA_ENGAGE_TIMEOUT_MIN_ALLOWABLE = 0.2f;

        //polling frequency
        public const float GA_REQUEST_POLLING_FREQUENCY_DEFAULT = 0.1f;
        public const float GA_REQUEST_POLLING_FREQUENCY_MIN_ALLOWABLE = 0.1f;

        public const float GA_ENGAGE_POLLING_FREQUENCY_DEFAULT = 0.1f;
        public const float GA_ENGAGE_POLLING_FREQUENCY_MIN_ALLOWABLE = 0.1f;

        
    }

    /// <summary>
    /// Numbering starts at 1, so the enum's default value 0 matches no named state.
    /// </summary>
    public enum GA_ENGAGEMENT_STATE
    {
        PROMOTED = 1,
        VIEWED = 2,
        ACTIONED = 3
    }

    public enum GA_ENGAGE_MODE
    {
        GET = 0,
        POST = 1
    }

    public enum GA_ENGAGE_RESPONSE_MODE
    {
        XML = 0,
        JSON = 1
    }
    /// <summary>
    /// Values are implicit, 0 for INSTALLED through 17 for REVENUE_WITH_CURRENCY, so inserting a
    /// member shifts the code of every member after it.
    /// </summary>
    public enum GA_EVENT_CODES
    {
        INSTALLED, 
        REMOVED, 
        GAME_START_END,
        GOAL, 
        INVITE, 
        RESPONSE, 
        MESSAGE_SENT,
        MESSAGE_RESPONSE,
        GEOLOCATION, 
        REVENUE, 
        PLAYER_INFORMATION,
        GIFT_ITEM,
        RECEIVE_GIFT,
        BUY_ITEM,
        MISSION,
        CUSTOM,
        ENGAGE,
        REVENUE_WITH_CURRENCY
    }
    #region GA event parameter enums
    public enum GA_INSTALLED_STATE : byte
    {
        INSTALLED = 1,
        NOT_INSTALLED = 0
    }
    
    public enum GA_GAME_STATE :byte
    {
        STARTED = 1,
        ENDED = 0
    }
    
    /// <summary>
    /// Each member is a distinct bit, 1 through 16384, so members combine with bitwise OR; SCORE |
    /// LEVEL is 3.
    /// </summary>
    public enum GA_GOAL_TYPE_FLAG : int
    {
        SCORE = (1 << 0),
        LEVEL = (1 << 1),
        EXPERIENCE_POINTS = (1 << 2),
        PAID_CURRENCY = (1 << 3),
        GRIND_CURRENCY = (1 << 4),
        GOAL_COUNT_1 = (1 << 5),
        GOAL_COUNT_2 = (1 << 6),
        GOAL_COUNT_3 = (1 << 7),
        GOAL_COUNT_4 = (1 << 8),
        GOAL_COUNT_5 = (1 << 9),
        GOAL_COUNT_6 = (1 << 10),
        GOAL_COUNT_7 = (1 << 11),
        GOAL_COUNT_8 = (1 << 12),
        GOAL_COUNT_9 = (1 << 13),
        GOAL_COUNT_10 = (1 << 14)
    }

    /// <summary>
    /// YES is bit 1, value 2, not 1.
    /// </summary>
    public enum GA_HAS_VERSION_FLAG :byte
    {
        YES = (1 << 1),
        NO = 0
    }

    /// <summary>
    /// UNKNOWN is -1, so an unset int field, which starts at 0, reads as MALE rather than UNKNOWN.
    /// </summary>
    public enum GA_GENDER :int
    {
        MALE = 0,
        FEMALE = 1,
        UNKNOWN = -1
    }

    public enum GA_GIFT_STATE :byte
    {
        ACCEPTED = 1,
        REFUSED = 0
    }

    /// <summary>
    /// Starts at 1 like the engagement states, leaving 0 unnamed.
    /// </summary>
    public enum GA_MISSION_STATE : byte
    {
        STARTED = 1,
        COMPLETE_SUCCESS = 2,
        COMPLETE_FAILED = 3,
        ABORTED = 4
    }
    #endregion

    public enum GA_UPLOAD_MODE
    {
        CONTINUOUS = 0,
        BURST = 1,
        LAZY = 2
    }
}
