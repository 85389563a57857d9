/*
 * Stores one ByDeviceApp flag per cycle computer, keyed by CycleComputerID in the base. Copy and
 * CopyConfig both take the flag when the source is a LogUploadTable; they differ only in the base,
 * where Copy also takes CycleComputerID and CopyConfig takes just LastUpdateDateTime.
 */
using CacheDataProvider;
using SQLite;

namespace CacheDataProvider.Table {
    /// <summary>
    /// Local Cache (Clound Design) LogUpload table
    /// </summary>
    public class LogUploadTable : CycleComputerConfig {

        public bool ByDeviceApp { get; set; }

        public LogUploadTable() : base() { }

        public LogUploadTable(int cycleComputerId) : base(cycleComputerId) { }

        public LogUploadTable(LogUploadTable table) : base(table) {
            this.ByDeviceApp = table.ByDeviceApp;
        }

        public override void Copy(ICycleComputerConfig table) {
            base.Copy(table);
            var logupdate = table as LogUploadTable;
            if (logupdate != null) {
                this.ByDeviceApp = logupdate.ByDeviceApp;
            }
        }

        public override void CopyConfig(ICycleComputerConfig table) {
            base.CopyConfig(table);

            var logupdate = table as LogUploadTable;
            if (logupdate != null) {
                this.ByDeviceApp = logupdate.ByDeviceApp;
            }
        }
    }
}
