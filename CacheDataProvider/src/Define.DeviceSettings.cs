namespace CacheDataProvider {
#if SECOND_SENSOR_TYPE // a second SENSOR_TYPE; TableAlwaysSearchDevice.cs holds the stored codes that the tables and the device use
    /// <summary>
    /// Some members are pinned to values, so the numbering has gaps: CYCLE_COMPUTER is 13 and
    /// INVALID is 16.
    /// </summary>
    public enum SENSOR_TYPE {
        TSS = 0,
        TSC,
        PMS,
        HRM,
        SC = 4,
        SSC,
        CANDENCE,
        POWER,
        PARTNER = 8,
        BC,
        SDM,
        SM,
        ANTCS = 12,
        CYCLE_COMPUTER,
        /// <summary>
        /// Values 14 and 15 are unused.
        /// </summary>
        INVALID = 16,
    };
#endif

    public enum TIME_CORRECTION {
        NONE,
        SYMMETRIC_PATTERN,
        ASYMMETRIC_PATTERN,
    };

    public enum TRAINING_TYPE {
        FREE,
        POWER,
        NAVIGATION_FORCUS,
        DISTANCE,
        TIME,
        COURSE_CREATOR
    };

    public enum SMARTPHONE_LINK_CONTENTS {
        LOG,
        MMP,
        SEGMENT
    };

    public enum SPEED_PRIORITY_TYPE {
        BIKE,
        RUN
    };

    /// <summary>
    /// OFF is zero, so ON_OFF and THREE_STATE order on and off differently.
    /// </summary>
    public enum ON_OFF {
        OFF,
        ON,
        NONE
    };

    public enum SYSTEM_LOG_TYPE {
        NONE,
        STANDARD,
        ALL,
    };

    public enum BATTERY_CHARGE_MODE {
        NORMAL = 0,
        RAPIDIDY = 1
    }
}
