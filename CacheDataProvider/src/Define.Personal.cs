/*
 * Declares enums for personal and display settings. Where members are pinned, the stored number is
 * the count or code itself, so BACK_LIGHT_TIMER.SEC_30 holds 30 and ANCS_DISPLAY_TIME.NONE holds
 * 0. Unpinned enums such as AUTO_LAP_TYPE count up from zero in declaration order.
 */
using SQLite;

namespace CacheDataProvider {
    public enum COUNTDOWN_TIME {
        SEC_SHORT = 3,
        SEC_MIDDLE = 5,
        SEC_LONG = 10
    };

    public enum AUTO_LIGHT_TYPE {
        NONE,
        LOGGING_INTERLOCKING,
        CYCLE_COMPUTER_INTERLOCKING
    };

    public enum BACK_LIGHT_TIMER {
        ALWAYS = 0,
        SEC_15 = 15,
        SEC_30 = 30,
        SEC_60 = 60
    };

    public enum AUTO_LAP_TYPE {
        POINT,
        DISTANCE,
        TIME,
    };

    public enum ANCS_DISPLAY_TIME {
        NONE = 0,
        SEC_3 = 3,
        SEC_5 = 5,
        SEC_10 = 10
    };

    /// <summary>
    /// Codes are explicit and 3 has no member, so casting a stored 3 back yields an unnamed value.
    /// </summary>
    public enum ANCS_CATEGORY {
        OTHER = 0,
        INCOMING_CALL = 1,
        MISSED_CALL = 2,
        SOCIAL = 4,
        SCHEDULE = 5,
        EMAIL = 6
    };

    public enum TRAINING_RESULT {
        SUCCESS,
        FAIL,
        UNKNOWN
    };

    public enum SENSOR_COMPERE_CHANNNEL {
        CHANNEL1,
        CHANNEL2,
        CHANNEL3,
        CHANNEL4,
        CHANNEL5,
        CHANNEL6,
        CHANNEL7,
        CHANNEL8,
        CHANNEL9,
    };

    public enum SPEED_RANGE {
        SIMPLE,
        CUSTOM
    };

    public enum WIND_TYPE {
        LEFT,
        AHEAD,
        RIGHT
    };
}
