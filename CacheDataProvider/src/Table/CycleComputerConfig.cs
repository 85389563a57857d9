using System;
using SQLite;

namespace CacheDataProvider.Table {
    /// <summary>
    /// Local Cache (Clound Design) CycleComputerConfig configuration table
    /// </summary>
    public abstract class CycleComputerConfig : ICycleComputerConfig {
        /// <summary>
        /// The cycle computer identifier.
        /// </summary>
        [PrimaryKey]
        public int CycleComputerID { get; set; }

        public DateTime LastUpdateDateTime { get; set; }

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="CycleComputerConfig"/> class.
        /// </summary>
        public CycleComputerConfig() { }

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="CycleComputerConfig"/> class.
        /// </summary>
        /// <param name="cycomId">Cycle computer identifier.</param>
        public CycleComputerConfig(int cycomId) {
            this.CycleComputerID = cycomId;
        }

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="CycleComputerConfig"/> class copying from the specified configuration.
        /// </summary>
        /// <param name="config">Configuration.</param>
        public CycleComputerConfig(CycleComputerConfig config) {
            this.CycleComputerID = config.CycleComputerID;
            this.LastUpdateDateTime = config.LastUpdateDateTime;
        }

        /// <summary>
        /// Copy from the specified table.
        /// </summary>
        /// <param name="table">Table.</param>
        public virtual void Copy(ICycleComputerConfig table) {
            this.CycleComputerID = table.CycleComputerID;
            this.LastUpdateDateTime = table.LastUpdateDateTime;
        }

        /// <summary>
        /// Copies configurations from file.
        /// </summary>
        /// <param name="table">Table.</param>
        public virtual void CopyConfig(ICycleComputerConfig table) {
            this.LastUpdateDateTime = table.LastUpdateDateTime;
        }
    }
}
