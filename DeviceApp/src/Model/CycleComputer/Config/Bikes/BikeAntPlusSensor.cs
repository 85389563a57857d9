/*
 * Binds the bike ANT+ sensor table to SensorTableBase for one cycle computer, bike and sensor,
 * building settings data from the given sensor.
 */
using CacheDataProvider;
using CacheDataProvider.Table;
using DeviceApp.Model.BLE.CycleComputer.Data;

namespace DeviceApp.Model.CycleComputer.Config.Bikes
{
    public class BikeAntPlusSensor : SensorTableBase<BikeANTPlusTable>
    {
        public BikeAntPlusSensor(int cycomId, int bikeId, string bleId, Sensor sensor)
            : base(cycomId, bikeId, bleId, sensor)
        {
        }

        protected override BikeSensorSettingsData CreateSensorSettingsData() => new BikeSensorSettingsData(this.Sensor);
    }
}
