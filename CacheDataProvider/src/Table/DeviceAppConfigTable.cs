/*
 * A sqlite-net row holding app-wide display and transfer preferences. Both constructors fall back
 * to the defaults: SI units, year-first dates, Wi-Fi-only file sending and debugging off.
 */
using SQLite;

namespace CacheDataProvider.Table
{
	public class DeviceAppConfigTable
	{
		[PrimaryKey, AutoIncrement]
		public int ID { get; set; }

		public UNIT_TYPE UnitType { get; set; }

		public DATE_TYPE DateType { get; set; }

		public bool IsFileSendWifiOnly { get; set; }

		public bool EnableDebug { get; set; }


		public DeviceAppConfigTable()
		{
			UnitType = UNIT_TYPE.SI;
			DateType = DATE_TYPE.YYYYMMDD;
			IsFileSendWifiOnly = true;
			EnableDebug = false;
		}

		/// <summary>
		/// A null source yields the defaults with ID left at 0. Otherwise every property, including
		/// ID, is copied.
		/// </summary>
		public DeviceAppConfigTable(DeviceAppConfigTable table)
		{
			if (table == null)
			{
				UnitType = UNIT_TYPE.SI;
				DateType = DATE_TYPE.YYYYMMDD;
				IsFileSendWifiOnly = true;
				EnableDebug = false;
				return;
			}

			this.ID = table.ID;
			this.UnitType = table.UnitType;
			this.DateType = table.DateType;
			this.IsFileSendWifiOnly = table.IsFileSendWifiOnly;
			this.EnableDebug = table.EnableDebug;
		}
	}
}
