/*
 * Defines the enumerations the cache data provider uses for user settings, GPS and device state,
 * lights, battery, files, DI2 button commands and course sources. Most of these enums leave their
 * values implicit, so each member's number is its position counting from zero, and reordering
 * members changes which number a member maps to. A few enums fix explicit values instead.
 * CYCLE_COMPUTER_CONFIGS is a long bit mask whose flags name configuration groups.
 */
namespace CacheDataProvider {
    public enum DATE_TYPE {
        MMDDYYYY,
        DDMMYYYY,
        YYYYMMDD
    };

    public enum ACCOUNT_TYPE {
        MAIL_ADDRESS,
        GOOGLE,
        FACEBOOK,
        CLIENT_CREDENTIALS,
        CYCLO_SPHERE
    };

    public enum DISTANCE_TYPE {
        KM,
        MILE
    };

    public enum GPS_STATUS {
        NOT_FIX,
        GPS_2D,
        GPS_3D
    };

    public enum AVERAGE_TYPE {
        WITH_ZERO_VALUE,
        WITHOUT_ZERO_VALUE
    };

    /// <summary>
    /// ON is the zero value, so a default THREE_STATE field reads as ON.
    /// </summary>
    public enum THREE_STATE {
        ON,
        OFF,
        NONE
    };

    /// <summary>
    /// SECRET is the zero value, so an unset GENDER reads as SECRET.
    /// </summary>
    public enum GENDER {
        SECRET,
        FEMALE,
        MALE
    };

    /// <summary>
    /// ENGLISH is zero, so it is the default LANGUAGE.
    /// </summary>
    public enum LANGUAGE {
        ENGLISH,
        JAPANESE,
        FRENCH,
        SPANISH,
        CHINESE,
        DUTCH,
        GERMANY,
        ITALIAN
    };

    /// <summary>
    /// Values are fixed and sparse: 1, 6 and 8 to 14 match no member, so casting an arbitrary
    /// number to LIGHT_TYPE can give an unnamed value.
    /// </summary>
    public enum LIGHT_TYPE {
        HEAD_LIGHT = 0,
        TAIL_LIGHT = 2,
        SIGNAL_LIGHT = 3,
        LEFT_SIGNAL_LIGHT = 4,
        RIGHT_SIGNAL_LIGHT = 5,
        OTHER = 7,
        INVALID = 15
    }

    /// <summary>
    /// Starts at 1, so a zero value matches no member.
    /// </summary>
    public enum BATTERY_STATUS {
        NEW = 1,
        GOOD = 2,
        OK = 3,
        LOW = 4,
        CRITICAL = 5,
        CHARGING = 6,
        INVALID = 7,
        UNKNOWN = 8,
        /// <summary>
        /// NOT_COMPATIBLE jumps to 15, which leaves 9 to 14 unnamed.
        /// </summary>
        NOT_COMPATIBLE = 15
    }

    public enum LABEL_PATTERN {
        NONE,
        PATTERN1,
        PATTERN2
    }

    /// <summary>
    /// Values are compass bearings in degrees.
    /// </summary>
    public enum DIRECTION {
        /// <summary>
        /// Members lie 45 degrees apart, so only multiples of 45 from 0 to 315 match a name; a
        /// bearing such as 100 casts to an unnamed value.
        /// </summary>
        NORTH = 0,
        NORTH_EAST = 45,
        EAST = 90,
        SOUTH_EAST = 135,
        SOUTH = 180,
        SOUTH_WEST = 225,
        WEST = 270,
        NORTH_WEST = 315,
    }

    public enum DI2_COMMAND_TYPE {
        LOG_START_STOP,
        LAP,
        SCROLL_TO_RIGHT_PAGE,
        SCROLL_TO_LEFT_PAGE,
        CLICK_MENU_BUTTON,
        LONG_PRESS_MENU_BUTTON,
        CALIBRATION,
        CAPTURE,
        DISABLE
    }

    public enum COURSE_SOURCE {
        STRAVA,
        RIDE_WITH_GPS,
        IMPORT
    }

    public enum DOWNLOADING_STATUS {
        NONE,
        MAP_DOWNLOADING,
        FIRMWARE_DOWNLOADING
    };

    /// <summary>
    /// DISCONNECTED is zero, so a new DEVICE_STATUS starts as disconnected.
    /// </summary>
    public enum DEVICE_STATUS {
        DISCONNECTED,
        CONNECTING,
        CONNECTED,
        INVALID
    };

    public enum DEVICE_TYPE {
        ANT,
        BLE
    };

    /// <summary>
    /// PAGE_SET_FILE is zero, so an unset FILE_TYPE reads as a page set file.
    /// </summary>
    public enum FILE_TYPE {
        PAGE_SET_FILE,
        LOG_FILE,
        LIVE_SEGMENT_FILE,
        TRAINING_FILE,
        COURSE_FILE,
        AGPS_FILE,
        CYCLO_SPHERE_LOGIN_FILE,
        DEBUG_LOG
    };

    /// <summary>
    /// Bit flags for one long, so combine members with OR.
    /// </summary>
    public enum CYCLE_COMPUTER_CONFIGS : long {
        /// <summary>
        /// Because NONE is zero, HasFlag(NONE) is true for any value, so test a flag with (value
        /// &amp; flag) != 0.
        /// </summary>
        NONE = 0,
        /// <summary>
        /// Bits 1 to 3, 15 and 35 to 37 are unassigned.
        /// </summary>
        BLE_CHANNEL = 1L << 0,
        ALL_BIKE_CONFIG = 1L << 4,
        BIKE_INFORMATION1 = 1L << 5,
        BIKE_INFORMATION2 = 1L << 6,
        BIKE_GPS = 1L << 7,
        BIKE_TOOL = 1L << 8,
        BIKE_GEAR = 1L << 9,
        BIKE_DISPLAY = 1L << 10,
        BIKE_SOUND = 1L << 11,
        BIKE_CHAINRING = 1L << 12,
        BIKE_SPEED_PRIORITY = 1L << 13,
        PAGESET_CONFIG = 1L << 14,
        INCOMING = 1L << 16,
        CYCLE_COMPUTER_BASE = 1L << 17,
        LIVE_PARTNER_ALERT = 1L << 18,
        CYCLO_SPHERE_SYNC = 1L << 19,
        DEVICE = 1L << 20,
        LOG = 1L << 21,
        RIDER = 1L << 22,
        AVERAGE = 1L << 23,
        LIVE_SEGMENT = 1L << 24,
        MMP = 1L << 25,
        SYSTEM1 = 1L << 26,
        SYSTEM2 = 1L << 27,
        SYSTEM3 = 1L << 28,
        TRAINING_CONFIG = 1L << 29,
        TRAINING_ALERT = 1L << 30,
        /// <summary>
        /// COURSE_CONFIG sets bit 31, which would be the sign bit of an int; the long base type
        /// keeps it and the higher flags positive.
        /// </summary>
        COURSE_CONFIG = 1L << 31,
        /// <summary>
        /// Each flag shifts 1L, because an int shift takes its count modulo 32, so 1 &lt;&lt; 32
        /// would give 1 instead of bit 32.
        /// </summary>
        VIRTUAL_POWER_SETTING = 1L << 32,
        EXTERNAL_RIDER = 1L << 33,
        CYCLO_SPHERE_ACCOUNT = 1L << 34,
        WIFI_CONFIG = 1L << 38,
        WIFI_ACCESS_POINT = 1L << 39,
        PARTNER = 1L << 40,
        DOWNLOADED_MAPS = 1L << 41,
        /// <summary>
        /// ALL is a fixed number, so a new flag must be added to it as well.
        /// </summary>
        ALL = 4157528309745L
    }
}
