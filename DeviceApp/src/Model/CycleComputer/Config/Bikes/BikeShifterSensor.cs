/*
 * Wraps a cached shifter sensor row, formats its front and rear adjustment values for display, and
 * builds the settings data sent for the sensor from that row.
 */
using CacheDataProvider;
using Table = CacheDataProvider.Table;
using DeviceApp.Model.BLE.CycleComputer.Data;
using DeviceApp.Resource;

namespace DeviceApp.Model.CycleComputer.Config.Bikes
{
	public class BikeShifterSensor : SensorTableBase<Table.BikeShifterTable>
	{
		/// <summary>
		/// The invalid-value sentinel shows the dash placeholder. Zero is handled separately
		/// because "+#;-#" would format it as a bare "+". Otherwise 3 gives "+3" and -2 gives "-2".
		/// </summary>
		public string FrontAdjustText
		{
			get
			{
				if (Sensor.FrontAdjust == Table.BikeShifterTable.InvalidAdjustValue)
				{
					return AppResources.DashDash;
				}
				else if (Sensor.FrontAdjust == 0)
				{
					return "0";
				}
				else
				{
					return Sensor.FrontAdjust.ToString("+#;-#");
				}
			}
		}

		/// <summary>
		/// Uses the same sentinel, zero and sign rules as FrontAdjustText, applied to RearAdjust.
		/// </summary>
		public string RearAdjustText
		{
			get
			{
				if (Sensor.RearAdjust == Table.BikeShifterTable.InvalidAdjustValue)
				{
					return AppResources.DashDash;
				}
				else if (Sensor.RearAdjust == 0)
				{
					return "0";
				}
				else
				{
					return Sensor.RearAdjust.ToString("+#;-#");
				}
			}
		}

		public BikeShifterSensor(int cycomId, int bikeId, string bleId, Table.Sensor sensor)
			: base(cycomId, bikeId, bleId, sensor)
		{
		}

		protected override BikeSensorSettingsData CreateSensorSettingsData()
		{
			return new BikeSensorSettingsData(Sensor);
		}
	}
}
