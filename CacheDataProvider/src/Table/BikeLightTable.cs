/*
 * A sqlite-net light-sensor row that adds AutoLightType, which defaults to LOGGING_INTERLOCKING.
 * The copy constructor and the id-taking constructor set SensorType to LIGHT. Copy and CopyConfig
 * take AutoLightType only from another BikeLightTable, after the base step.
 */
using SQLite;

namespace CacheDataProvider.Table
{
	public class BikeLightTable : Sensor
	{
		public AUTO_LIGHT_TYPE AutoLightType { get; set; } = AUTO_LIGHT_TYPE.LOGGING_INTERLOCKING;


		public BikeLightTable() : base()
		{}

		public BikeLightTable(BikeLightTable table) : base(table)
		{
			base.SensorType = SENSOR_TYPE.LIGHT;
			this.AutoLightType = table.AutoLightType;
		}

		public BikeLightTable(int cycomId, int bikeId) : base(cycomId, bikeId)
		{
			base.SensorType = SENSOR_TYPE.LIGHT;
		}

		public override void Copy(ICycleComputerConfig config)
		{
			base.Copy(config);

			BikeLightTable baseTable = (config as BikeLightTable);
			if (baseTable != null)
			{
				this.AutoLightType = baseTable.AutoLightType;
			}
		}

		public override void CopyConfig(ICycleComputerConfig config)
		{
			base.CopyConfig(config);

			BikeLightTable baseTable = (config as BikeLightTable);
			if (baseTable != null)
			{
				this.AutoLightType = baseTable.AutoLightType;
			}
		}
	}
}
