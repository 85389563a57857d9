/*
 * Wraps a cached smart trainer sensor row and builds its settings data directly from that row.
 */
using CacheDataProvider;
using Table = CacheDataProvider.Table;
using DeviceApp.Model.BLE.CycleComputer.Data;

namespace DeviceApp.Model.CycleComputer.Config.Bikes
{
	public class BikeSmartTrainerSensor : SensorTableBase<Table.BikeSmartTrainerTable>
	{
		public BikeSmartTrainerSensor(int cycomId, int bikeId, string bleId, Table.Sensor sensor)
			: base(cycomId, bikeId, bleId, sensor)
		{
		}

		protected override BikeSensorSettingsData CreateSensorSettingsData()
		{
			return new BikeSensorSettingsData(Sensor);
		}
	}
}
