/*
 * Stores per-bike virtual power inputs for a cycle computer, with BikeID limited by the base
 * setter to 1 through Define.BIKE_NUMBER and left at 1 otherwise. New rows start enabled with the
 * shown weights and coefficients, WindVelocity 0 and WindDirection at its zero value. The copy
 * constructor takes ID, BikeID and the cycle computer through the base; CopyConfig takes BikeID
 * and the setting values but keeps ID.
 */
using CacheDataProvider;
using SQLite;

namespace CacheDataProvider.Table {
    public class VirtualPowerSettingTable : BikeMultipleConfig {

        public bool IsEnableVirtualPower { get; set; } = true;

        public double BikeWeight { get; set; } = 6.8;
        
        public double AccessaryWeight { get; set; } = 2.0;

        public double Crr { get; set; } = 0.004;

        public DIRECTION WindDirection { get; set; }

        public double WindVelocity { get; set; }

        public double CdA { get; set; } = 0.35;

        public VirtualPowerSettingTable() { }

        /// <summary>
        /// A bikeId outside 1 to Define.BIKE_NUMBER is dropped by the base setter, so the row stays
        /// on bike 1.
        /// </summary>
        public VirtualPowerSettingTable(int cycomId, int bikeId) : base(cycomId, bikeId) { }

        public VirtualPowerSettingTable(VirtualPowerSettingTable table) : base(table) {
            this.IsEnableVirtualPower = table.IsEnableVirtualPower;
            this.BikeWeight = table.BikeWeight;
            this.AccessaryWeight = table.AccessaryWeight;
            this.Crr = table.Crr;
            this.WindDirection = table.WindDirection;
            this.WindVelocity = table.WindVelocity;
            this.CdA = table.CdA;
        }

        /// <summary>
        /// BikeMultipleConfig.Copy takes ID and BikeID but not CycleComputerID, so this row keeps
        /// its own cycle computer.
        /// </summary>
        public override void Copy(ICycleComputerConfig table) {
            base.Copy(table);
            var virtualPower = table as VirtualPowerSettingTable;
            if (virtualPower != null) {
                this.IsEnableVirtualPower = virtualPower.IsEnableVirtualPower;
                this.BikeWeight = virtualPower.BikeWeight;
                this.AccessaryWeight = virtualPower.AccessaryWeight;
                this.Crr = virtualPower.Crr;
                this.WindDirection = virtualPower.WindDirection;
                this.WindVelocity = virtualPower.WindVelocity;
                this.CdA = virtualPower.CdA;
            }
        }

        public override void CopyConfig(ICycleComputerConfig table) {
            base.CopyConfig(table);

            var virtualPower = table as VirtualPowerSettingTable;
            if (virtualPower != null) {
                this.IsEnableVirtualPower = virtualPower.IsEnableVirtualPower;
                this.BikeWeight = virtualPower.BikeWeight;
                this.AccessaryWeight = virtualPower.AccessaryWeight;
                this.Crr = virtualPower.Crr;
                this.WindDirection = virtualPower.WindDirection;
                this.WindVelocity = virtualPower.WindVelocity;
                this.CdA = virtualPower.CdA;
            }
        }
    }
}
