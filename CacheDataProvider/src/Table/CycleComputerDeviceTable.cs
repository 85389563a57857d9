/*
 * Persists power-management and GPS altitude settings for a cycle computer on top of the shared
 * CycleComputerConfig fields. New instances start with every switch on and the numbers 10, 30 and
 * 6. The copy constructor, Copy and CopyConfig each run the base step first and then copy the same
 * seven properties.
 */
namespace CacheDataProvider.Table
{
    public class CycleComputerDeviceTable : CycleComputerConfig
    {
        /// <summary>
        /// The switches and their numbers are independent: turning a switch off leaves its number
        /// as it was, and no range check applies here.
        /// </summary>
        public bool EnergySaving { get; set; } = true;
        public int EnergySavingThreshold { get; set; } = 10;
        public bool AutoSleep { get; set; } = true;
        public int AutoSleepTime { get; set; } = 30;
        public bool AutoPowerOff { get; set; } = true;
        public int AutoPowerOffTime { get; set; } = 6;
        public bool AutoGPSAltitudeCorrection { get; set; } = true;

        public CycleComputerDeviceTable() : base()
        {
        }

        /// <summary>
        /// Requires a non-null table; the seven own settings are copied after base(table) has run.
        /// </summary>
        public CycleComputerDeviceTable(CycleComputerDeviceTable table) : base(table)
        {
            this.EnergySaving = table.EnergySaving;
            this.EnergySavingThreshold = table.EnergySavingThreshold;
            this.AutoSleep = table.AutoSleep;
            this.AutoSleepTime = table.AutoSleepTime;
            this.AutoPowerOff = table.AutoPowerOff;
            this.AutoPowerOffTime = table.AutoPowerOffTime;
            this.AutoGPSAltitudeCorrection = table.AutoGPSAltitudeCorrection;
        }

        public override void Copy(ICycleComputerConfig table)
        {
            base.Copy(table);
            // A source of another config type gives null here, so only the base copy takes effect
            // and these settings stay as they were.
            CycleComputerDeviceTable t = table as CycleComputerDeviceTable;
            if (t != null)
            {
                this.EnergySaving = t.EnergySaving;
                this.EnergySavingThreshold = t.EnergySavingThreshold;
                this.AutoSleep = t.AutoSleep;
                this.AutoSleepTime = t.AutoSleepTime;
                this.AutoPowerOff = t.AutoPowerOff;
                this.AutoPowerOffTime = t.AutoPowerOffTime;
                this.AutoGPSAltitudeCorrection = t.AutoGPSAltitudeCorrection;
            }
        }

        public override void CopyConfig(ICycleComputerConfig table)
        {
            base.CopyConfig(table);
            // Copies the same field set as Copy; any difference between the two comes from the
            // base overrides.
            CycleComputerDeviceTable t = table as CycleComputerDeviceTable;
            if (t != null)
            {
                this.EnergySaving = t.EnergySaving;
                this.EnergySavingThreshold = t.EnergySavingThreshold;
                this.AutoSleep = t.AutoSleep;
                this.AutoSleepTime = t.AutoSleepTime;
                this.AutoPowerOff = t.AutoPowerOff;
                this.AutoPowerOffTime = t.AutoPowerOffTime;
                this.AutoGPSAltitudeCorrection = t.AutoGPSAltitudeCorrection;
            }
        }
    }
}
