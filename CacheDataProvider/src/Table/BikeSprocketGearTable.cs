/*
 * Stores a bike's sprocket teeth counts as a comma-joined string, with GearModel holding how many
 * there are. SprocketGearList parses the string on each read. SetSprocketGear keeps the string and
 * the count in step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SQLite;

namespace CacheDataProvider.Table
{
	public class BikeSprocketGearTable : BikeMultipleConfig
	{
		/// <summary>
		/// Returns null when SprocketGear is null. A non-numeric or empty piece makes int.Parse
		/// throw.
		/// </summary>
		[Ignore]
		public IReadOnlyList<int> SprocketGearList { get { return SprocketGear?.Split(',').Select(gear => int.Parse(gear)).ToList(); } }

		/// <summary>
		/// The default of 11 equals the number of entries in the default SprocketGear string.
		/// </summary>
		public int GearModel { get; set; } = 11;

		public string SprocketGear { get; set; } = "11,12,13,14,15,16,17,19,21,23,25";





		public BikeSprocketGearTable() : base() {}

		public BikeSprocketGearTable(BikeSprocketGearTable table) : base(table)
		{
			this.GearModel = table.GearModel;
			this.SprocketGear = table.SprocketGear;
		}

		public override void Copy(ICycleComputerConfig table)
		{
			base.Copy(table);

			BikeSprocketGearTable baseTable = (table as BikeSprocketGearTable);
			if(baseTable != null)
			{
				this.GearModel = baseTable.GearModel;
				this.SprocketGear = baseTable.SprocketGear;
			}
		}

		public override void CopyConfig(ICycleComputerConfig table)
		{
			base.CopyConfig(table);

			BikeSprocketGearTable baseTable = (table as BikeSprocketGearTable);
			if(baseTable != null)
			{
				this.GearModel = baseTable.GearModel;
				this.SprocketGear = baseTable.SprocketGear;
			}
		}

		/// <summary>
		/// For a list of 12 teeth counts, GearModel becomes 12. Assigning SprocketGear directly
		/// leaves GearModel unchanged.
		/// </summary>
		public void SetSprocketGear(ICollection<int> sprocketGearList)
		{
			GearModel = sprocketGearList.Count;
			SprocketGear = string.Join(",", sprocketGearList);
		}
	}
}
