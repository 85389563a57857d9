using System;
using CacheDataProvider;
using SQLite;

namespace CacheDataProvider.Table {
    /// <summary>
    /// Local Cache (Clound Design) Sync table
    /// 
    /// Flag
    /// 0     : YET NOT SYNCHRONIZED
    /// 2^0=1 : NG
    /// 2^1=2 : OK
    /// 2^2=4 : Download only
    /// 
    /// </summary>
    public class CycleComputerSyncTable : CycleComputerConfig {
        /// <summary>
        /// Bit flags as listed above, so test them with masks rather than by equality.
        /// </summary>
        public long Flag { get; set; } // old _Variation

        public DateTime SyncDate { get; set; } // old _SyncDate

        public DateTime PageSetSyncDate { get; set; } // old _PageSetSyncDate

        public CycleComputerSyncTable() : base() { }

        /// <summary>
        /// SyncDate and PageSetSyncDate are not copied by this constructor or by Copy.
        /// </summary>
        public CycleComputerSyncTable(CycleComputerSyncTable table) : base(table) {
            this.Flag = table.Flag;
        }

        public override void Copy(ICycleComputerConfig table) {
            base.Copy(table);
            var sync = table as CycleComputerSyncTable;
            if (sync != null) {
                this.Flag = sync.Flag;
            }
        }
    }
}
