/*
 * A sqlite-net row type built on BikeMultipleConfig that stores a Distance and a Time as 32-bit
 * integers. The copy constructor, Copy and CopyConfig apply the base step first. Copy and
 * CopyConfig then copy both values only when the source is another BikeInformation2Table.
 */
using System;
using SQLite;

namespace CacheDataProvider.Table
{
	public class BikeInformation2Table : BikeMultipleConfig
	{
		public Int32 Distance { get; set; }

		public Int32 Time { get; set; }

		public BikeInformation2Table() : base() {}

		public BikeInformation2Table(BikeInformation2Table table) : base(table)
		{
			this.Distance = table.Distance;
			this.Time = table.Time;
		}

		public override void Copy(ICycleComputerConfig table)
		{
			base.Copy(table);

			BikeInformation2Table baseTable = (table as BikeInformation2Table);
			if(baseTable != null)
			{
				this.Distance = baseTable.Distance;
				this.Time = baseTable.Time;
			}
		}

		public override void CopyConfig(ICycleComputerConfig table)
		{
			base.CopyConfig(table);

			BikeInformation2Table baseTable = (table as BikeInformation2Table);
			if(baseTable != null)
			{
				this.Distance = baseTable.Distance;
				this.Time = baseTable.Time;
			}
		}
	}
}
