/*
 * A sqlite-net row holding the on/off switches for BLE features and live partners of one cycle
 * computer. It derives, without storing them, the number of channels in use and whether a free
 * channel remains. The copy constructor, Copy and CopyConfig copy the seven switches after the
 * base step. Copy and CopyConfig do so only for a BLEChannelSettingTable source.
 */
using SQLite;

namespace CacheDataProvider.Table
{
	public class BLEChannelSettingTable : CycleComputerConfig
	{
		/// <summary>
		/// This is a static field, so sqlite-net does not map it to a column. IsExistEmptyChannel
		/// compares against it.
		/// </summary>
		public static readonly int AvailableChannelCount = 4;
		/// <summary>
		/// Starts enabled, so a fresh row already counts two active channels.
		/// </summary>
		public bool IsEnableBLESensor { get; set; } = true;

		public bool IsEnableBLEResender { get; set; }

		public bool IsEnableLivePartner1 { get; set; }

		public bool IsEnableLivePartner2 { get; set; }

		public bool IsEnableLivePartner3 { get; set; }

        public bool IsEnableANCSNotification { get; set; }

        public bool IsEnableControlApp { get; set; } = true;

        /// <summary>
        /// The count starts at 1 and adds one for each of the five BLE-sensor, resender and partner
        /// switches; the ANCS and control-app switches are not counted. With all five off the count
        /// is 1, and with defaults (sensor only) it is 2.
        /// </summary>
        [Ignore]
		public int ActivateChannelCount
		{
			get
			{
				int count = 1;
				if (IsEnableBLESensor) ++count;
				if (IsEnableBLEResender) ++count;
				if (IsEnableLivePartner1) ++count;
				if (IsEnableLivePartner2) ++count;
				if (IsEnableLivePartner3) ++count;
				return count;
			}
		}

		/// <summary>
		/// True while fewer than 4 channels are active. With defaults the count is 2, so this is
		/// true. Once three of the five counted switches are on, the count reaches 4 and this
		/// becomes false.
		/// </summary>
		[Ignore]
		public bool IsExistEmptyChannel
		{
			get
			{
				return (ActivateChannelCount < AvailableChannelCount);
			}
		}

		public BLEChannelSettingTable() {}

		public BLEChannelSettingTable(int cycleComputerId) : base(cycleComputerId) {}		
		
		public BLEChannelSettingTable(BLEChannelSettingTable table) : base(table)
		{
			this.IsEnableBLESensor = table.IsEnableBLESensor;
            this.IsEnableBLEResender = table.IsEnableBLEResender;
            this.IsEnableLivePartner1 = table.IsEnableLivePartner1;
            this.IsEnableLivePartner2 = table.IsEnableLivePartner2;
            this.IsEnableLivePartner3 = table.IsEnableLivePartner3;
            this.IsEnableANCSNotification = table.IsEnableANCSNotification;
            this.IsEnableControlApp = table.IsEnableControlApp;
        }

		public override void Copy(ICycleComputerConfig table)
		{
			base.Copy(table);

			BLEChannelSettingTable baseTable = (table as BLEChannelSettingTable);
			if(baseTable != null)
			{
				this.IsEnableBLESensor = baseTable.IsEnableBLESensor;
                this.IsEnableBLEResender = baseTable.IsEnableBLEResender;
                this.IsEnableLivePartner1 = baseTable.IsEnableLivePartner1;
                this.IsEnableLivePartner2 = baseTable.IsEnableLivePartner2;
                this.IsEnableLivePartner3 = baseTable.IsEnableLivePartner3;
                this.IsEnableANCSNotification = baseTable.IsEnableANCSNotification;
                this.IsEnableControlApp = baseTable.IsEnableControlApp;
            }
		}

		public override void CopyConfig(ICycleComputerConfig table)
		{
			base.CopyConfig(table);

			BLEChannelSettingTable baseTable = (table as BLEChannelSettingTable);
			if(baseTable != null)
			{
				this.IsEnableBLESensor = baseTable.IsEnableBLESensor;
                this.IsEnableBLEResender = baseTable.IsEnableBLEResender;
                this.IsEnableLivePartner1 = baseTable.IsEnableLivePartner1;
                this.IsEnableLivePartner2 = baseTable.IsEnableLivePartner2;
                this.IsEnableLivePartner3 = baseTable.IsEnableLivePartner3;
                this.IsEnableANCSNotification = baseTable.IsEnableANCSNotification;
                this.IsEnableControlApp = baseTable.IsEnableControlApp;
            }
		}
	}
}
