/*
 * Reads and writes one bike's first information area over BLE, and builds the config objects for
 * that bike's other areas. The bike ID comes from the cached row in Value. Read failures are
 * logged and returned as null, and write failures as FAILED_COMMUNICATION. GenerateBikeSyncalbe
 * picks an object by config area, so a caller can sync any per-bike area without knowing its
 * class.
 */
using CacheDataProvider;
using CacheDataProvider.Table;
using DeviceApp.Common;
using DeviceApp.Model.BLE.CycleComputer;
using System;
using System.Threading.Tasks;

namespace DeviceApp.Model.CycleComputer.Config.Bikes
{
    /// <summary>
    /// Information for one bike, and the factory for that bike's other config objects, all sharing
    /// the same cycle computer, bike and BLE IDs.
    /// </summary>
    public class Bike : SyncableMultipleTableBase<BikeInformation1Table>
    {
        // Cycle Computerのデータ領域
        public override CYCLE_COMPUTER_CONFIGS Configs => CYCLE_COMPUTER_CONFIGS.BIKE_INFORMATION1;

        /// <summary>
        /// Read from the cached row, not kept from the constructor argument, so the BLE read and
        /// every factory below use the bike ID that row holds.
        /// </summary>
        public int BikeID { get => this.Value.BikeID; }

        /// <summary>
        /// AllBikesConfig creates instances either with the current bike ID or with a selected ID
        /// from 1 to BIKE_NUMBER. This constructor does no range check itself.
        /// </summary>
        public Bike(int cycomId, int bikeId, string bleId)
            : base(cycomId, bikeId.ToString(), bleId)
        {
        }

        public override async Task<BikeInformation1Table> ReadCharacteristicAsync()
        {
            try
            {
                // The device is asked for the row of BikeID, so the cached row must already hold
                // the right bike before this runs.
                return await this.BleAccessor.ReadBikeInformation1Async(this.BleID, this.BikeID);
            }
            catch (Exception e)
            {
                Logger.LogException(e);
                // A thrown read ends the same way as an empty one, so callers see both as a failed
                // read.
                return null;
            }
        }

        public override async Task<ERROR_CODE> WriteCharacteristicAsync()
        {
            try
            {
                // A false result and a thrown exception both fall through to FAILED_COMMUNICATION.
                if (await this.BleAccessor.WriteBikeInformation1Async(this.BleID, this.Value))
                {
                    return ERROR_CODE.NO_ERROR;
                }
            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }
            return ERROR_CODE.FAILED_COMMUNICATION;
        }

        /// <summary>
        /// Each factory call builds a new object from this bike's cycle computer ID, BikeID and BLE
        /// ID. Nothing is cached, so separate calls give separate objects.
        /// </summary>
        public BikeSensors CreateBikeSensors()
        {
            return new BikeSensors(this.Value.CycleComputerID, this.BikeID, this.BleID);
        }

        public BikeGPSConfig CreateGPSConfig()
        {
            return new BikeGPSConfig(this.Value.CycleComputerID, this.BikeID, this.BleID);
        }

        public BikeToolConfig CreateToolConfig()
        {
            return new BikeToolConfig(this.Value.CycleComputerID, this.BikeID, this.BleID);
        }

        public BikeGearConfig CreateGearConfig()
        {
            return new BikeGearConfig(this.Value.CycleComputerID, this.BikeID, this.BleID);
        }

        public BikeChainRing CreateChainRingConfig()
        {
            return new BikeChainRing(this.Value.CycleComputerID, this.BikeID, this.BleID);
        }

        public BikeDisplayConfig CreateDisplayConfig()
        {
            return new BikeDisplayConfig(this.Value.CycleComputerID, this.BikeID, this.BleID);
        }

        public BikeSoundConfig CreateSoundConfig()
        {
            return new BikeSoundConfig(this.Value.CycleComputerID, this.BikeID, this.BleID);
        }

        public BikeSpeedPriority CreateSpeedPriorityConfig()
        {
            return new BikeSpeedPriority(this.Value.CycleComputerID, this.BikeID, this.BleID);
        }

        public BikeDrivingInfo CreateBikeDrivingInfo()
        {
            return new BikeDrivingInfo(this.Value.CycleComputerID, this.BikeID, this.BleID);
        }
        
        /// <summary>
        /// The class sits in the Device namespace but is still keyed by bike, so it gets the same
        /// three IDs as the others.
        /// </summary>
        public Device.VirtualPowerSetting CreateVirtualPowerSetting()
        {
            return new Device.VirtualPowerSetting(this.Value.CycleComputerID, this.BikeID, this.BleID);
        }

        /// <summary>
        /// Maps a config area to the object that syncs it for this bike; areas that are not per
        /// bike return null.
        /// </summary>
        public ISyncable GenerateBikeSyncalbe(CYCLE_COMPUTER_CONFIGS configs)
        {
            // Every area except this class's own one gets a new object. For example, BIKE_GPS
            // gives a fresh BikeGPSConfig for this bike's ID.
            switch (configs)
            {
                case CYCLE_COMPUTER_CONFIGS.BIKE_INFORMATION1:
                    // BIKE_INFORMATION1 is this class's own area, so the object itself is returned.
                    return this;
                case CYCLE_COMPUTER_CONFIGS.BIKE_INFORMATION2:
                    return this.CreateBikeDrivingInfo();
                case CYCLE_COMPUTER_CONFIGS.BIKE_GPS:
                    return this.CreateGPSConfig();
                case CYCLE_COMPUTER_CONFIGS.BIKE_TOOL:
                    return this.CreateToolConfig();
                case CYCLE_COMPUTER_CONFIGS.BIKE_GEAR:
                    return this.CreateGearConfig();
                case CYCLE_COMPUTER_CONFIGS.BIKE_DISPLAY:
                    return this.CreateDisplayConfig();
                case CYCLE_COMPUTER_CONFIGS.BIKE_SOUND:
                    return this.CreateSoundConfig();
                case CYCLE_COMPUTER_CONFIGS.BIKE_CHAINRING:
                    return this.CreateChainRingConfig();
                case CYCLE_COMPUTER_CONFIGS.BIKE_SPEED_PRIORITY:
                    return this.CreateSpeedPriorityConfig();
                case CYCLE_COMPUTER_CONFIGS.VIRTUAL_POWER_SETTING:
                    return this.CreateVirtualPowerSetting();
                // Device-wide areas such as ALL_BIKE_CONFIG or PAGESET_CONFIG land here, so
                // callers must check for null before syncing.
                default:
                    return null;
            }
        }
    }
}
