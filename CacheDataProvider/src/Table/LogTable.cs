/*
 * Persists recording settings for a cycle computer: auto-lap rules, sprint, message and sound
 * flags, auto-pause, logging interval and reminder. Two settings are enums kept in memory but
 * stored as ints: the ignored enum property holds the value, and an int property that SQLite-net
 * maps converts to and from it. Cloning and both copy overrides run the base step first and then
 * copy every stored property, going through the int wrappers for the two intervals.
 */
using SQLite;

namespace CacheDataProvider.Table
{
    public class LogTable : CycleComputerConfig
    {
        /// <summary>
        /// Auto-lap starts off with AUTO_LAP_TYPE.TIME preselected. This class stores
        /// IntervalDistance and IntervalTime side by side and never checks that they fit the chosen
        /// type.
        /// </summary>
        public bool AutoLap { get; set; } = false;
        public AUTO_LAP_TYPE AutoLapType { get; set; } = AUTO_LAP_TYPE.TIME;
        public bool AutoLapPoint { get; set; } = true;
        public bool AutoLapStartPoint { get; set; } = false;
        public bool AutoLapUserPoint { get; set; } = false;
        public int TriggerAreaLocation { get; set; } = 50;
        public double IntervalDistance { get; set; } = 1.0;
        public int IntervalTime { get; set; } = 180;
        public bool Sprint { get; set; } = false;
        public bool Message { get; set; } = true;
        public bool Sound { get; set; } = true;
        public bool AutoPause { get; set; } = true;
        /// <summary>
        /// AutoPauseThreshold is a double defaulting to 3.0; this class applies no unit or bound to
        /// it.
        /// </summary>
        public double AutoPauseThreshold { get; set; } = 3.0;
        /// <summary>
        /// Excluded from the table; the stored column is LogInterval below, so this enum is what
        /// code reads and writes in memory.
        /// </summary>
        [Ignore]
        public LOG_INTERVAL LogIntervalEnum { get; set; } = LOG_INTERVAL.SEC_1;
        public int LogInterval
        {
            // Casting an int back to LOG_INTERVAL never validates it, so an unknown stored number
            // becomes an enum value with no named member.
            get { return (int)LogIntervalEnum; }
            set { LogIntervalEnum = (LOG_INTERVAL)value; }
        }
        public bool Reminder { get; set; } = true;
        [Ignore]
        public REMINDER_INTERVAL ReminderIntervalEnum { get; set; } = REMINDER_INTERVAL.SEC_60;
        /// <summary>
        /// Uses the same int-to-enum wrapper pattern as LogInterval, here for the reminder
        /// interval.
        /// </summary>
        public int ReminderInterval
        {
            get { return (int)ReminderIntervalEnum; }
            set { ReminderIntervalEnum = (REMINDER_INTERVAL)value; }
        }

        public LogTable() : base() { }

        public LogTable(LogTable table) : base(table)
        {
            this.AutoLap = table.AutoLap;
            this.AutoLapType = table.AutoLapType;
            this.AutoLapPoint = table.AutoLapPoint;
            this.AutoLapStartPoint = table.AutoLapStartPoint;
            this.AutoLapUserPoint = table.AutoLapUserPoint;
            this.TriggerAreaLocation = table.TriggerAreaLocation;
            this.IntervalDistance = table.IntervalDistance;
            this.IntervalTime = table.IntervalTime;
            this.Sprint = table.Sprint;
            this.Message = table.Message;
            this.Sound = table.Sound;
            this.AutoPause = table.AutoPause;
            this.AutoPauseThreshold = table.AutoPauseThreshold;
            // Assigning through the int wrapper also sets LogIntervalEnum, so the enum is copied
            // along with it.
            this.LogInterval = table.LogInterval;
            this.Reminder = table.Reminder;
            this.ReminderInterval = table.ReminderInterval;
        }

        public override void Copy(ICycleComputerConfig table)
        {
            base.Copy(table);
            // Non-log sources cast to null and leave these settings as they were.
            LogTable t = table as LogTable;
            if (t != null)
            {
                this.AutoLap = t.AutoLap;
                this.AutoLapType = t.AutoLapType;
                this.AutoLapPoint = t.AutoLapPoint;
                this.AutoLapStartPoint = t.AutoLapStartPoint;
                this.AutoLapUserPoint = t.AutoLapUserPoint;
                this.TriggerAreaLocation = t.TriggerAreaLocation;
                this.IntervalDistance = t.IntervalDistance;
                this.IntervalTime = t.IntervalTime;
                this.Sprint = t.Sprint;
                this.Message = t.Message;
                this.Sound = t.Sound;
                this.AutoPause = t.AutoPause;
                this.AutoPauseThreshold = t.AutoPauseThreshold;
                this.LogInterval = t.LogInterval;
                this.Reminder = t.Reminder;
                this.ReminderInterval = t.ReminderInterval;
            }
        }

        public override void CopyConfig(ICycleComputerConfig table)
        {
            base.CopyConfig(table);
            // Copies the same properties as Copy; any difference comes from the base overrides.
            LogTable t = table as LogTable;
            if (t != null)
            {
                this.AutoLap = t.AutoLap;
                this.AutoLapType = t.AutoLapType;
                this.AutoLapPoint = t.AutoLapPoint;
                this.AutoLapStartPoint = t.AutoLapStartPoint;
                this.AutoLapUserPoint = t.AutoLapUserPoint;
                this.TriggerAreaLocation = t.TriggerAreaLocation;
                this.IntervalDistance = t.IntervalDistance;
                this.IntervalTime = t.IntervalTime;
                this.Sprint = t.Sprint;
                this.Message = t.Message;
                this.Sound = t.Sound;
                this.AutoPause = t.AutoPause;
                this.AutoPauseThreshold = t.AutoPauseThreshold;
                this.LogInterval = t.LogInterval;
                this.Reminder = t.Reminder;
                this.ReminderInterval = t.ReminderInterval;
            }
        }
    }
}
