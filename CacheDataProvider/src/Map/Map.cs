/*
 * Holds a plain tree of map download data: a Map has continents, and each continent has regions. A
 * region carries its own file size, and a continent totals those sizes on demand.
 */
using System;
using System.Collections.Generic;

namespace CacheDataProvider.Map
{
	public class Map
	{
		public IList<Continent> Continents = new List<Continent> ();

		public Map ()
		{
		}
	}

	public class Continent
	{
		public string Code{ get; set; }

		public string Name{ get; set; }

		public IList<Region> Regions = new List<Region>();

		public Continent ()
		{
		}

		/// <summary>
		/// Recomputed on every read and never stored. An empty Regions gives 0, and regions of 100
		/// and 250 give 350.
		/// </summary>
		public long FileSize
		{
			get {
				long size = 0;
				foreach (Region region in Regions) {
					size += region.FileSize;
				}
				return size;
			}
		}
	}

	public class Region
	{
		public string ContinentCode { get; set; }

		public string Code{ get; set; }

		public string Name{ get; set; }

		public long FileSize{ get; set; }

		public string Version{ get; set; }

		/// <summary>
		/// Outside code can set ReleaseDate but cannot read it back.
		/// </summary>
		public DateTime ReleaseDate{ private get; set; }

		public string Quality{ get; set; }

		public string Description{ get; set; }
	}
}
