/*
 * A pedalling-monitor sensor row that adds connection state, the last connection time and the
 * sensor model. The copy constructor, Copy and CopyConfig each apply the base step first. Copy and
 * CopyConfig then copy those three values only from another instance of this type.
 */
using System;
using SQLite;

namespace CacheDataProvider.Table
{
	public class DeviceAppPedallingMonitorSensorTable : PedallingMonitorSensor
	{
		public bool IsConnect { get; set; }

		public DateTime LatestConnectionDateTime { get; set; }

		public PMS_MODEL PMSModel { get; set; }

		/// <summary>
		/// Being private and marked Ignore, this and BikeID are reachable only inside this class
		/// and are not mapped to columns.
		/// </summary>
		[Ignore]
		private int CycleComputerID { get; set; }

		[Ignore]
		private int BikeID { get; set; }

		public DeviceAppPedallingMonitorSensorTable()
		{
		}

		/// <summary>
		/// Private, so only code in this class can build an instance from a cycle computer and bike
		/// id.
		/// </summary>
		private DeviceAppPedallingMonitorSensorTable(int cycomdId, int bikeId) : base(cycomdId, bikeId)
		{}

		public DeviceAppPedallingMonitorSensorTable(DeviceAppPedallingMonitorSensorTable table) : base(table)
		{
			this.IsConnect = table.IsConnect;
			this.LatestConnectionDateTime = table.LatestConnectionDateTime;
			this.PMSModel = table.PMSModel;
		}

		public override void Copy(ICycleComputerConfig config)
		{
			base.Copy(config);
			DeviceAppPedallingMonitorSensorTable baseTable = (config as DeviceAppPedallingMonitorSensorTable);
			if(baseTable != null)
			{
				this.IsConnect = baseTable.IsConnect;
				this.LatestConnectionDateTime = baseTable.LatestConnectionDateTime;
				this.PMSModel = baseTable.PMSModel;
			} 
		}

		public override void CopyConfig(ICycleComputerConfig config)
		{
			base.CopyConfig(config);
			DeviceAppPedallingMonitorSensorTable baseTable = (config as DeviceAppPedallingMonitorSensorTable);
			if(baseTable != null)
			{
				this.IsConnect = baseTable.IsConnect;
				this.LatestConnectionDateTime = baseTable.LatestConnectionDateTime;
				this.PMSModel = baseTable.PMSModel;
			} 
		}
	}
}
