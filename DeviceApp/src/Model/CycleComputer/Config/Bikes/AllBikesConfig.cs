/*
 * Keeps one cycle computer's all-bikes configuration row in step between the local cache and the
 * device over BLE. It also builds bike objects and totals from the cached per-bike tables, keyed
 * by Value.CycleComputerID. SyncCycleComputerAsync reads the device copy through
 * ReadCharacteristicAsync. By comparing timestamps, it either updates the cache from that copy or
 * pushes the local copy through SyncToCycleComputerAsync. The BLE wrappers log exceptions and
 * report them as null, false or FAILED_COMMUNICATION instead of throwing.
 */
using CacheDataProvider;
using CacheDataProvider.Table;
using DeviceApp.Common;
using DeviceApp.Model.BLE.CycleComputer;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace DeviceApp.Model.CycleComputer.Config.Bikes
{
    public class AllBikesConfig : SyncableTableBase<BikeConfigTable>
    {
        // Cycle Computerのデータ領域
        public override CYCLE_COMPUTER_CONFIGS Configs => CYCLE_COMPUTER_CONFIGS.ALL_BIKE_CONFIG;

        public AllBikesConfig(int cycomId, string bleId)
            : base(cycomId, bleId)
        {
        }

        /// <summary>
        /// On an exception this returns null, and otherwise whatever the accessor returns;
        /// SyncCycleComputerAsync treats null as FAILED_COMMUNICATION.
        /// </summary>
        public override async Task<BikeConfigTable> ReadCharacteristicAsync()
        {
            try
            {
                return await this.BleAccessor.ReadBikeConfigAsync(this.BleID);
            }
            catch (Exception e)
            {
                Logger.LogException(e);
                return null;
            }
        }

        public override async Task<ERROR_CODE> WriteCharacteristicAsync()
        {
            try
            {
                // Only a true result gives NO_ERROR; a false result and a caught exception both
                // fall through to FAILED_COMMUNICATION.
                if (await this.BleAccessor.WriteBikeConfigAsync(this.BleID, this.Value))
                {
                    return ERROR_CODE.NO_ERROR;
                }
            }
            catch(Exception e)
            {
                Logger.LogException(e);
            }
            return ERROR_CODE.FAILED_COMMUNICATION;
        }

        public Bike CreateCurrentBike()
        {
            return new Bike(this.Value.CycleComputerID, this.Value.CurrentBikeID, this.BleID);
        }

        public Bike CreateSelectedBike(int bikeId)
        {
            // Accepts 1 through BIKE_NUMBER inclusive, so bike IDs are one-based; 0 or BIKE_NUMBER
            // + 1 throws ArgumentException.
            if (0 < bikeId && bikeId <= CacheDataProvider.Define.BIKE_NUMBER)
            {
                return new Bike(this.Value.CycleComputerID, bikeId, this.BleID);
            }
            throw new ArgumentException(nameof(bikeId));
        }

        public string[] GetAllBikeNames()
        {
            // Sorting by BikeID makes array index i hold the name of the i-th smallest bike ID
            // among the cached rows.
            var names = this.DataProvider.GetBikeMultipleConfig<BikeInformation1Table>(this.Value.CycleComputerID).OrderBy(bike => bike.BikeID).Select(bike => bike.BikeName);
            return names.ToArray();
        }

        public int GetTotalDistance()
        {
            // Enumerable.Sum over int is checked, so a total beyond int.MaxValue throws
            // OverflowException; an empty row set gives 0.
            return this.DataProvider.GetBikeMultipleConfig<BikeInformation2Table>(this.Value.CycleComputerID).Sum(table => table.Distance);
        }

        public int GetTotalTime()
        {
            // Sums the Time column the same way GetTotalDistance sums Distance, with the same
            // overflow and empty-set behaviour.
            return this.DataProvider.GetBikeMultipleConfig<BikeInformation2Table>(this.Value.CycleComputerID).Sum(table => table.Time);
        }

        public async Task<bool> WriteFocusedBikeIdAsync(int focusedId)
        {
            try
            {
                // Any exception becomes false, so a caller cannot tell a refused write from a
                // thrown error.
                return await this.BleAccessor.WriteForcusedBikeIdAsync(this.BleID, focusedId);
            }
            catch(Exception e)
            {
                Logger.LogException(e);
                return false;
            }
        }

        public override async Task<ERROR_CODE> SyncCycleComputerAsync(DateTime cycleComputerUpdateDateTime, DateTime syncDateTime, int bikeId = 0)
        {
            var readConfig = await this.ReadCharacteristicAsync();
            if (readConfig == null)
            {
                return ERROR_CODE.FAILED_COMMUNICATION;
            }
            
            // CurrentBikeID always follows the device, whichever sync direction is chosen below.
            this.Value.CurrentBikeID = readConfig.CurrentBikeID;
            // Example: LastUpdateDateTime is 10:00 and the device time is 11:00. A sync time of
            // 10:30 means the device changed since the last sync, so AutoSelect is pulled too. A
            // sync time of 11:30 keeps the local AutoSelect and stores only the new current bike.
            // An equal or later local time takes the push branch instead.
            if (this.LastUpdateDateTime < cycleComputerUpdateDateTime)
            {
                if (syncDateTime < cycleComputerUpdateDateTime)
                {
                    DebugModeUtility.WriteILog($"Synchronize ControlApp <= CA600 [{this.Configs}] ContApp[{this.LastUpdateDateTime.ToLocalTime()}] CA600[{cycleComputerUpdateDateTime.ToLocalTime()}] Sync[{syncDateTime.ToLocalTime()}]");
                    this.Value.AutoSelect = readConfig.AutoSelect;
                }

                this.DataProvider.RegisterCycleComputerConfig(this.Value, DateTime.MinValue);  // 最新情報が反映されないように仕様的に正しくない日付を書き込む
                return ERROR_CODE.NO_ERROR;
            }
            else
            {
                DebugModeUtility.WriteILog($"Synchronize ControlApp => CA600 [{this.Configs}] ContApp[{this.LastUpdateDateTime.ToLocalTime()}] CA600[{cycleComputerUpdateDateTime.ToLocalTime()}] Sync[{syncDateTime.ToLocalTime()}]");
                return await this.SyncToCycleComputerAsync();
            }
        }
    }
}
