/*
 * A sqlite-net row type built on CycleComputerConfig that records one TransferDateTime per cycle
 * computer. The copy constructor, Copy and CopyConfig each delegate to the base first. Copy and
 * CopyConfig then take the timestamp only from another AGPSTransferDateTimeTable. For any other
 * source, TransferDateTime is left unchanged.
 */
using System;
using SQLite;

namespace CacheDataProvider.Table
{
	public class AGPSTransferDateTimeTable : CycleComputerConfig
	{
		public DateTime TransferDateTime { get; set; }

		public AGPSTransferDateTimeTable() {}

		public AGPSTransferDateTimeTable(int cycleComputerId) : base(cycleComputerId) {}
		
		public AGPSTransferDateTimeTable(AGPSTransferDateTimeTable table) : base(table)
		{
			this.TransferDateTime = table.TransferDateTime;
		}

		public override void Copy(ICycleComputerConfig table)
		{
			base.Copy(table);

			AGPSTransferDateTimeTable baseTable = (table as AGPSTransferDateTimeTable);
			if(baseTable != null)
			{
				this.TransferDateTime = baseTable.TransferDateTime;
			}
		}

		public override void CopyConfig(ICycleComputerConfig table)
		{
			base.CopyConfig(table);

			AGPSTransferDateTimeTable baseTable = (table as AGPSTransferDateTimeTable);
			if (baseTable != null)
			{
				this.TransferDateTime = baseTable.TransferDateTime;
			}
		}
	}
}
