/*
 * A sqlite-net row type built on CycleComputerConfig that adds a Validation flag. The copy
 * constructor, Copy and CopyConfig each run the base step first. Copy and CopyConfig take
 * Validation only when the source is itself an AGPSTable.
 */
using SQLite;
namespace CacheDataProvider.Table
{
	public class AGPSTable : CycleComputerConfig
	{
		public bool Validation { get; set; }

		public AGPSTable()
		{
		}

		public AGPSTable(int cycleComputerId) : base(cycleComputerId) {}

		public AGPSTable(AGPSTable table) : base(table)
		{
			this.Validation = table.Validation;
		}

		public override void Copy(ICycleComputerConfig table)
		{
			base.Copy(table);

			// If the source is some other config type, only the base copy applies and Validation
			// keeps its value.
			AGPSTable baseTable = (table as AGPSTable);
			if(baseTable != null)
			{
				this.Validation = baseTable.Validation;
			}
		}

		public override void CopyConfig(ICycleComputerConfig table)
		{
			base.CopyConfig(table);

			AGPSTable baseTable = (table as AGPSTable);
			if(baseTable != null)
			{
				this.Validation = baseTable.Validation;
			}
		}
	}
}
