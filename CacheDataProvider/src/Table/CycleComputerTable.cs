/*
 * A sqlite-net row for one paired cycle computer, holding its identity, versions, connection state
 * and timestamps. The auto-increment ID doubles as CycleComputerID, which ties this row to the
 * other config tables. The copy constructor and Copy assign the same set of properties. Copy acts
 * only when the source is a CycleComputerTable, and CopyConfig changes nothing.
 */
using System;
using SQLite;
namespace CacheDataProvider.Table
{
	public class CycleComputerTable : ICycleComputerConfig
	{
		/// <summary>
		/// sqlite-net assigns this value on insert.
		/// </summary>
		[PrimaryKey, AutoIncrement]
		public int ID { get; set; }

		/// <summary>
		/// An alias of ID rather than a column, so setting it changes the primary key.
		/// </summary>
		[Ignore]
		public int CycleComputerID
		{
			get
			{
				return ID; 
			}
			set
			{
				this.ID = value;
			}
		}

		public DateTime LastUpdateDateTime { get; set; }

		public string BleID { get; set; }

		public string DeviceID { get; set; }

		public string FirmwareVersion { get; set; }

		public string ProtocolVersion { get; set; }

		/// <summary>
		/// Set to the current UTC time when an instance is constructed.
		/// </summary>
		public DateTime LatestConnectionDateTime { get; set; } = DateTime.UtcNow;


		public string Model { get; set; }

		public string SerialNumber { get; set; }

		public string HardwareVersion { get; set; }

		public string ManufacturerName { get; set; }

		public bool IsConnect { get; set; }

		public bool IsInitialized { get; set; }

		public bool DeleteFlag { get; set; }

		public int DBVersion { get; set; }

        /// <summary>
        /// Also defaults to the UTC time at construction.
        /// </summary>
        public DateTime LastConfiguredDateTimeOfAllConfigs { get; set; } = DateTime.UtcNow;

        public CycleComputerTable()
		{
		}

		public CycleComputerTable(CycleComputerTable self)
		{
			this.ID = self.ID;
			this.BleID = self.BleID;
			this.DeviceID = self.DeviceID;
			this.FirmwareVersion = self.FirmwareVersion;
			this.Model = self.Model;
			this.SerialNumber = self.SerialNumber;
			this.HardwareVersion = self.HardwareVersion;
			this.IsInitialized = self.IsInitialized;
			this.DeleteFlag = self.DeleteFlag;
			this.LatestConnectionDateTime = self.LatestConnectionDateTime;
			this.ManufacturerName = self.ManufacturerName;
			this.IsConnect = self.IsConnect;
			this.ProtocolVersion = self.ProtocolVersion;
			this.DBVersion = self.DBVersion;
            this.LastConfiguredDateTimeOfAllConfigs = self.LastConfiguredDateTimeOfAllConfigs;
        }

		public void Copy(ICycleComputerConfig table)
		{
			// A source of any other config type leaves this instance untouched.
			CycleComputerTable cycomTable = (table as CycleComputerTable);
			if(cycomTable != null)
			{
				this.ID = cycomTable.ID;
				this.BleID = cycomTable.BleID;
				this.DeviceID = cycomTable.DeviceID;
				this.FirmwareVersion = cycomTable.FirmwareVersion;
				this.Model = cycomTable.Model;
				this.SerialNumber = cycomTable.SerialNumber;
				this.HardwareVersion = cycomTable.HardwareVersion;
				this.IsInitialized = cycomTable.IsInitialized;
				this.DeleteFlag = cycomTable.DeleteFlag;
				this.LatestConnectionDateTime = cycomTable.LatestConnectionDateTime;
				this.ManufacturerName = cycomTable.ManufacturerName; 
				this.IsConnect = cycomTable.IsConnect;
				this.ProtocolVersion = cycomTable.ProtocolVersion;
				this.DBVersion = cycomTable.DBVersion;
                this.LastConfiguredDateTimeOfAllConfigs = cycomTable.LastConfiguredDateTimeOfAllConfigs;
            }
		}

		/// <summary>
		/// An empty body, so calling this on a cycle computer row has no effect.
		/// </summary>
		public void CopyConfig(ICycleComputerConfig table)
		{
		}


	}
}
