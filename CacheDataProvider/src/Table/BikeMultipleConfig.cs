using System;
using SQLite;

namespace CacheDataProvider.Table {
    /// <summary>
    /// Bike multiple config.
    /// </summary>
    public abstract class BikeMultipleConfig
        : IBikeConfig, ICycleComputerMultipleConfig {

        /// <summary>
        /// Gets or sets the identifier.(PrimaryKey)
        /// </summary>
        /// <value>The identifier.</value>
        [AutoIncrement, PrimaryKey]
        public int ID { get; set; }

        /// <summary>
        /// The cycle computer identifier.
        /// </summary>
        public int CycleComputerID { get; set; }

        public DateTime LastUpdateDateTime { get; set; }

        /// <summary>
        /// Gets or sets the bike identifier.
        /// </summary>
        /// <value>The bike identifier.</value>
        private int bikeId = 1;
        public int BikeID {
            get { return this.bikeId; }
            // Values outside 1..Define.BIKE_NUMBER are dropped without error and the previous bike
            // is kept.
            set {
                if (0 < value && value <= Define.BIKE_NUMBER) {
                    this.bikeId = value;
                }
            }
        }

        [Ignore]
        public string SecondaryID {
            get { return this.BikeID.ToString(); }
            // Parse throws on non-numeric text; a number that parses but is out of range is
            // ignored by BikeID.
            set { this.BikeID = Int32.Parse(value); }
        }

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="BikeMultipleConfig"/> class.
        /// </summary>
        public BikeMultipleConfig() : base() { }

        public BikeMultipleConfig(int cycleComputerID, int bikeId) : base() {
            this.CycleComputerID = cycleComputerID;
            this.BikeID = bikeId;
        }

        /// <summary>
        /// Copying constructor for cache load case.
        /// </summary>
        /// <param name="config">Config.</param>
        public BikeMultipleConfig(BikeMultipleConfig config) {
            this.ID = config.ID;
            this.BikeID = config.BikeID;
            this.CycleComputerID = config.CycleComputerID;
        }

        /// <summary>
        /// Copy from the specified config.
        /// </summary>
        /// <param name="config">Config.</param>
        public virtual void Copy(ICycleComputerConfig config) {
            var bike = config as BikeMultipleConfig;
            if (bike != null) {
                this.ID = bike.ID;
                this.BikeID = bike.BikeID;
            }
        }

        /// <summary>
        /// Copies from config file.
        /// </summary>
        /// <param name="config">Config.</param>
        public virtual void CopyConfig(ICycleComputerConfig config) {
            var bike = config as BikeMultipleConfig;
            if (bike != null) {
                this.BikeID = bike.BikeID;
            }
        }
    }
}
