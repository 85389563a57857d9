/*
 * Stores a bike's speed-source priority order as a comma-joined string of SPEED_PRIORITY names. It
 * exposes that order as a parsed list. SetSpeedPriority writes the string and SpeedPriority reads
 * it back, so the two must agree on the comma format.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SQLite;
namespace CacheDataProvider.Table
{
	public class BikeSpeedPriorityTable : BikeMultipleConfig
	{
		/// <summary>
		/// Splits on commas and parses each piece back into the enum. Every read builds a new list.
		/// An empty string or any unknown name makes Enum.Parse throw, and a null Priority throws
		/// before parsing.
		/// </summary>
		[Ignore]
		public IReadOnlyList<SPEED_PRIORITY> SpeedPriority {
			get {
				return this.Priority.Split (',').Select (x => (SPEED_PRIORITY)Enum.Parse (typeof(SPEED_PRIORITY), x)).ToList ();
			}
		}

		/// <summary>
		/// The default joins the enum names in the order speed, power, smart, GPS, giving
		/// "SPEED,POWER,SMART,GPS".
		/// </summary>
		public string Priority { get; set; } = string.Join(",", new[] { SPEED_PRIORITY.SPEED, SPEED_PRIORITY.POWER, SPEED_PRIORITY.SMART, SPEED_PRIORITY.GPS });


		public BikeSpeedPriorityTable() : base() {}

		public BikeSpeedPriorityTable(BikeSpeedPriorityTable table) : base(table)
		{
			this.Priority = table.Priority;
		}

		public override void Copy(ICycleComputerConfig table)
		{
			base.Copy(table);

			BikeSpeedPriorityTable baseTable = (table as BikeSpeedPriorityTable);
			if(baseTable != null)
			{
				this.Priority = baseTable.Priority;
			}
		}

		public override void CopyConfig(ICycleComputerConfig table)
		{
			base.CopyConfig(table);

			BikeSpeedPriorityTable baseTable = (table as BikeSpeedPriorityTable);
			if(baseTable != null)
			{
				this.Priority = baseTable.Priority;
			}
		}

		/// <summary>
		/// The collection's enumeration order becomes the stored priority order.
		/// </summary>
		public void SetSpeedPriority(ICollection<SPEED_PRIORITY> speedPriority)
		{
			this.Priority = string.Join(",", speedPriority);
		}
		
	}
}
