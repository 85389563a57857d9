/*
 * Pedalling monitor sensor for one bike. Reading, writing and caching are left to SensorTableBase;
 * this class only passes the constructor arguments to the base and supplies a settings object
 * built from its own Sensor table.
 */
using CacheDataProvider;
using Table = CacheDataProvider.Table;
using CacheDataProvider.Table;
using DeviceApp.Common;
using DeviceApp.Model.BLE;
using DeviceApp.Model.BLE.CycleComputer;
using DeviceApp.Model.BLE.CycleComputer.Data;
using Sensor = CacheDataProvider.Table.Sensor;

namespace DeviceApp.Model.CycleComputer.Config.Bikes
{
    public class BikePedallingMonitorSensor : SensorTableBase<BikePedallingMonitorSensorTable>
    {
        #region Public methods
        public BikePedallingMonitorSensor(int cycomId, int bikeId, string bleId, Sensor sensor) : base(cycomId, bikeId, bleId, sensor)
        {
        }

        protected override BikeSensorSettingsData CreateSensorSettingsData()
        {
            return new BikeSensorSettingsData(Sensor);
        }
        #endregion
    }
}
