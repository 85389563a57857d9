/*
 * Holds live segment options per cycle computer config: three switches and a three-state auto-lap
 * mode, all starting enabled or ON. Cloning and both copy overrides apply the base step first and
 * then copy the four options.
 */
namespace CacheDataProvider.Table
{
    public class LiveSegmentTable : CycleComputerConfig
    {
        public bool Validation { get; set; } = true;
        public bool AutoPage { get; set; } = true;
        public bool Alert { get; set; } = true;
        /// <summary>
        /// This is a THREE_STATE value, not a bool, so code reading it cannot treat it as a simple
        /// switch.
        /// </summary>
        public THREE_STATE AutoLap { get; set; } = THREE_STATE.ON;

        public LiveSegmentTable() : base() { }

        public LiveSegmentTable(LiveSegmentTable table) : base(table)
        {
            this.Validation = table.Validation;
            this.AutoPage = table.AutoPage;
            this.Alert = table.Alert;
            this.AutoLap = table.AutoLap;
        }

        public override void Copy(ICycleComputerConfig table)
        {
            base.Copy(table);
            // A source of another type leaves these options unchanged.
            LiveSegmentTable t = table as LiveSegmentTable;
            if (t != null)
            {
                this.Validation = t.Validation;
                this.AutoPage = t.AutoPage;
                this.Alert = t.Alert;
                this.AutoLap = t.AutoLap;
            }
        }

        public override void CopyConfig(ICycleComputerConfig table)
        {
            base.CopyConfig(table);
            LiveSegmentTable t = table as LiveSegmentTable;
            if (t != null)
            {
                this.Validation = t.Validation;
                this.AutoPage = t.AutoPage;
                this.Alert = t.Alert;
                this.AutoLap = t.AutoLap;
            }
        }
    }
}
