/*
 * A sqlite-net row type built on CycleComputerConfig that stores AvailableSize as a 64-bit
 * integer. The copy constructor, Copy and CopyConfig run the base step and then copy that size.
 * Copy and CopyConfig copy it only when the source is the same table type.
 */
using System;
using SQLite;

namespace CacheDataProvider.Table
{
	public class AvailableMapSizeTable : CycleComputerConfig
	{
		public Int64 AvailableSize { get; set; }

		public AvailableMapSizeTable() {}

		public AvailableMapSizeTable(AvailableMapSizeTable table) : base(table)
		{
			this.AvailableSize = table.AvailableSize;
		}

		public override void Copy(ICycleComputerConfig table)
		{
			base.Copy(table);

			AvailableMapSizeTable baseTable = (table as AvailableMapSizeTable);
			if (baseTable != null)
			{
				this.AvailableSize = baseTable.AvailableSize;
			}
		}

		public override void CopyConfig(ICycleComputerConfig table)
		{
			base.CopyConfig(table);

			AvailableMapSizeTable baseTable = (table as AvailableMapSizeTable);
			if (baseTable != null)
			{
				this.AvailableSize = baseTable.AvailableSize;
			}
		}
	}
}
