/*
 * Stores one TrainingMenu switch per cycle computer config, which is false until set because it
 * has no initializer. The copy constructor and both overrides apply the base step first and then
 * copy TrainingMenu when the source is a TrainingPeaksTable.
 */
namespace CacheDataProvider.Table
{
    public class TrainingPeaksTable : CycleComputerConfig
    {
        public bool TrainingMenu { get; set; }

        public TrainingPeaksTable() : base() { }

        public TrainingPeaksTable(TrainingPeaksTable table) : base(table)
        {
            this.TrainingMenu = table.TrainingMenu;
        }

        public override void Copy(ICycleComputerConfig table)
        {
            base.Copy(table);
            TrainingPeaksTable t = table as TrainingPeaksTable;
            if (t != null)
            {
                this.TrainingMenu = t.TrainingMenu;
            }
        }

        public override void CopyConfig(ICycleComputerConfig table)
        {
            base.CopyConfig(table);
            TrainingPeaksTable t = table as TrainingPeaksTable;
            if (t != null)
            {
                this.TrainingMenu = t.TrainingMenu;
            }
        }
    }
}
