/*
 * Holds three sync switches for a cycle computer (upload, training menu and parameters), each
 * enabled by default. The copy constructor and both copy overrides run the base step first and
 * then copy all three switches.
 */
namespace CacheDataProvider.Table
{
    public class SyvoTorSyncConfigTable : CycleComputerConfig
    {
        public bool AutoUpload { get; set; } = true;
        public bool TrainingMenuSync { get; set; } = true;
        public bool ParameterSync { get; set; } = true;

        public SyvoTorSyncConfigTable() : base() { }

        public SyvoTorSyncConfigTable(SyvoTorSyncConfigTable table) : base(table)
        {
            this.AutoUpload = table.AutoUpload;
            this.TrainingMenuSync = table.TrainingMenuSync;
            this.ParameterSync = table.ParameterSync;
        }

        public override void Copy(ICycleComputerConfig table)
        {
            base.Copy(table);
            // A source of any other type yields null, so the switches keep their values and only
            // the base copy applies.
            SyvoTorSyncConfigTable c = table as SyvoTorSyncConfigTable;
            if (c != null)
            {
                this.AutoUpload = c.AutoUpload;
                this.TrainingMenuSync = c.TrainingMenuSync;
                this.ParameterSync = c.ParameterSync;
            }
        }

        public override void CopyConfig(ICycleComputerConfig table)
        {
            base.CopyConfig(table);
            // Copies the same three switches as Copy; differences come from the base overrides.
            SyvoTorSyncConfigTable c = table as SyvoTorSyncConfigTable;
            if (c != null)
            {
                this.AutoUpload = c.AutoUpload;
                this.TrainingMenuSync = c.TrainingMenuSync;
                this.ParameterSync = c.ParameterSync;
            }
        }
    }
}
