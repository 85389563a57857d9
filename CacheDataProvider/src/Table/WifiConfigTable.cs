/*
 * Stores one Validation flag per cycle computer, keyed by CycleComputerID in the base. Both Copy
 * and CopyConfig take the flag only from another WifiConfigTable; Copy also takes CycleComputerID
 * and LastUpdateDateTime through the base, while CopyConfig takes only LastUpdateDateTime.
 */
using SQLite;

namespace CacheDataProvider.Table {
    /// <summary>
    /// Local Cache (Clound Design) WifiConfig configuration table
    /// </summary>
    public class WifiConfigTable : CycleComputerConfig {
        public bool Validation { get; set; }

        public WifiConfigTable() : base() { }

        public WifiConfigTable(int cycomId): base(cycomId) { }

        public WifiConfigTable(WifiConfigTable table) : base(table) {
            this.Validation = table.Validation;
        }

        public override void Copy(ICycleComputerConfig table) {
            base.Copy(table);

            var config = table as WifiConfigTable;
            if (config != null) {
                this.Validation = config.Validation;
            }
        }

        public override void CopyConfig(ICycleComputerConfig table) {
            base.CopyConfig(table);

            var config = table as WifiConfigTable;
            if (config != null) {
                this.Validation = config.Validation;
            }
        }
    }
}
