/*
 * Stores training alert limits for a cycle computer: upper and lower bounds for power, heart rate
 * and cadence, auto-target values for the same three measures, three intensity alert levels, and
 * message and sound flags. Each number has a matching Validation bool stored as its own column,
 * and all twelve of those flags start false. The constructors and both copy overrides call the
 * base step first and then copy all twenty-six properties from a source of the same type.
 */
namespace CacheDataProvider.Table
{
    public class TrainingAlertTable : CycleComputerConfig
    {
        /// <summary>
        /// Clearing a flag never resets its number, so the last stored value survives. The defaults
        /// give power 130 to 150, heart rate 130 to 180 and cadence 70 to 110.
        /// </summary>
        public bool MaxPowerValidation { get; set; } = false;
        /// <summary>
        /// Nothing in this class keeps a minimum below its maximum or within a range; MinPower
        /// could be set to 200 with MaxPower at 150, and both would be stored as given.
        /// </summary>
        public int MaxPower { get; set; } = 150;
        public bool MinPowerValidation { get; set; } = false;
        public int MinPower { get; set; } = 130;
        public bool MaxHeartRateValidation { get; set; } = false;
        public int MaxHeartRate { get; set; } = 180;
        public bool MinHeartRateValidation { get; set; } = false;
        public int MinHeartRate { get; set; } = 130;
        public bool MaxCadenceValidation { get; set; } = false;
        public int MaxCadence { get; set; } = 110;
        public bool MinCadenceValidation { get; set; } = false;
        public int MinCadence { get; set; } = 70;
        /// <summary>
        /// The auto-target values default to 20, 20 and 10 for power, heart rate and cadence; their
        /// unit is not fixed in this class.
        /// </summary>
        public bool AutoTargetPowerValidation { get; set; } = false;
        public int AutoTargetPower { get; set; } = 20;
        public bool AutoTargetHeartRateValidation { get; set; } = false;
        public int AutoTargetHeartRate { get; set; } = 20;
        public bool AutoTargetCadenceValidation { get; set; } = false;
        public int AutoTargetCadence { get; set; } = 10;
        /// <summary>
        /// The three intensity levels default to 90, 80 and 70 in descending order, but no order is
        /// enforced when they are changed.
        /// </summary>
        public bool IntensityAlert1Validation { get; set; } = false;
        public int IntensityAlert1 { get; set; } = 90;
        public bool IntensityAlert2Validation { get; set; } = false;
        public int IntensityAlert2 { get; set; } = 80;
        public bool IntensityAlert3Validation { get; set; } = false;
        public int IntensityAlert3 { get; set; } = 70;
        /// <summary>
        /// Message and Sound are plain switches without a value, and both are on by default.
        /// </summary>
        public bool Message { get; set; } = true;
        public bool Sound { get; set; } = true;


        public TrainingAlertTable() : base()
        {
        }

        /// <summary>
        /// Ties the new table to a cycle computer ID through the base constructor, keeping every
        /// default listed above.
        /// </summary>
        public TrainingAlertTable(int cycomId) : base(cycomId)
        {
        }

        /// <summary>
        /// Copies all twenty-six properties after base(table); a null table fails with an
        /// exception.
        /// </summary>
        public TrainingAlertTable(TrainingAlertTable table) : base(table)
        {
            this.MaxPowerValidation = table.MaxPowerValidation;
            this.MaxPower = table.MaxPower;
            this.MinPowerValidation = table.MinPowerValidation;
            this.MinPower = table.MinPower;
            this.MaxHeartRateValidation = table.MaxHeartRateValidation;
            this.MaxHeartRate = table.MaxHeartRate;
            this.MinHeartRateValidation = table.MinHeartRateValidation;
            this.MinHeartRate = table.MinHeartRate;
            this.MaxCadenceValidation = table.MaxCadenceValidation;
            this.MaxCadence = table.MaxCadence;
            this.MinCadenceValidation = table.MinCadenceValidation;
            this.MinCadence = table.MinCadence;
            this.AutoTargetPowerValidation = table.AutoTargetPowerValidation;
            this.AutoTargetPower = table.AutoTargetPower;
            this.AutoTargetHeartRateValidation = table.AutoTargetHeartRateValidation;
            this.AutoTargetHeartRate = table.AutoTargetHeartRate;
            this.AutoTargetCadenceValidation = table.AutoTargetCadenceValidation;
            this.AutoTargetCadence = table.AutoTargetCadence;
            this.IntensityAlert1Validation = table.IntensityAlert1Validation;
            this.IntensityAlert1 = table.IntensityAlert1;
            this.IntensityAlert2Validation = table.IntensityAlert2Validation;
            this.IntensityAlert2 = table.IntensityAlert2;
            this.IntensityAlert3Validation = table.IntensityAlert3Validation;
            this.IntensityAlert3 = table.IntensityAlert3;
            this.Message = table.Message;
            this.Sound = table.Sound;

        }

        /// <summary>
        /// Overrides the base copy so that a training alert source also brings its limits; the base
        /// step runs first.
        /// </summary>
        public override void Copy(ICycleComputerConfig table)
        {
            base.Copy(table);
            // The as-cast gives null for any other config type or a null argument; in that case
            // the alert settings here are kept.
            TrainingAlertTable t = table as TrainingAlertTable;
            if (t != null)
            {
                // Flags and values are copied together, so each limit takes both its on/off state
                // and its number from the source.
                this.MaxPowerValidation = t.MaxPowerValidation;
                this.MaxPower = t.MaxPower;
                this.MinPowerValidation = t.MinPowerValidation;
                this.MinPower = t.MinPower;
                this.MaxHeartRateValidation = t.MaxHeartRateValidation;
                this.MaxHeartRate = t.MaxHeartRate;
                this.MinHeartRateValidation = t.MinHeartRateValidation;
                this.MinHeartRate = t.MinHeartRate;
                this.MaxCadenceValidation = t.MaxCadenceValidation;
                this.MaxCadence = t.MaxCadence;
                this.MinCadenceValidation = t.MinCadenceValidation;
                this.MinCadence = t.MinCadence;
                this.AutoTargetPowerValidation = t.AutoTargetPowerValidation;
                this.AutoTargetPower = t.AutoTargetPower;
                this.AutoTargetHeartRateValidation = t.AutoTargetHeartRateValidation;
                this.AutoTargetHeartRate = t.AutoTargetHeartRate;
                this.AutoTargetCadenceValidation = t.AutoTargetCadenceValidation;
                this.AutoTargetCadence = t.AutoTargetCadence;
                this.IntensityAlert1Validation = t.IntensityAlert1Validation;
                this.IntensityAlert1 = t.IntensityAlert1;
                this.IntensityAlert2Validation = t.IntensityAlert2Validation;
                this.IntensityAlert2 = t.IntensityAlert2;
                this.IntensityAlert3Validation = t.IntensityAlert3Validation;
                this.IntensityAlert3 = t.IntensityAlert3;
                this.Message = t.Message;
                this.Sound = t.Sound;
            }
        }

        public override void CopyConfig(ICycleComputerConfig table)
        {
            base.CopyConfig(table);
            // Copies the same twenty-six properties as Copy; any difference between the two comes
            // from the base overrides.
            TrainingAlertTable t = table as TrainingAlertTable;
            if (t != null)
            {
                this.MaxPowerValidation = t.MaxPowerValidation;
                this.MaxPower = t.MaxPower;
                this.MinPowerValidation = t.MinPowerValidation;
                this.MinPower = t.MinPower;
                this.MaxHeartRateValidation = t.MaxHeartRateValidation;
                this.MaxHeartRate = t.MaxHeartRate;
                this.MinHeartRateValidation = t.MinHeartRateValidation;
                this.MinHeartRate = t.MinHeartRate;
                this.MaxCadenceValidation = t.MaxCadenceValidation;
                this.MaxCadence = t.MaxCadence;
                this.MinCadenceValidation = t.MinCadenceValidation;
                this.MinCadence = t.MinCadence;
                this.AutoTargetPowerValidation = t.AutoTargetPowerValidation;
                this.AutoTargetPower = t.AutoTargetPower;
                this.AutoTargetHeartRateValidation = t.AutoTargetHeartRateValidation;
                this.AutoTargetHeartRate = t.AutoTargetHeartRate;
                this.AutoTargetCadenceValidation = t.AutoTargetCadenceValidation;
                this.AutoTargetCadence = t.AutoTargetCadence;
                this.IntensityAlert1Validation = t.IntensityAlert1Validation;
                this.IntensityAlert1 = t.IntensityAlert1;
                this.IntensityAlert2Validation = t.IntensityAlert2Validation;
                this.IntensityAlert2 = t.IntensityAlert2;
                this.IntensityAlert3Validation = t.IntensityAlert3Validation;
                this.IntensityAlert3 = t.IntensityAlert3;
                this.Message = t.Message;
                this.Sound = t.Sound;
            }
        }


    }
}
