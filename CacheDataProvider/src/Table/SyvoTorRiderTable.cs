/*
 * A sqlite-net row holding a rider's gender, birthday, weight and FTP. Weight and FTP each have an
 * update stamp stored as a long.
 */
using System;
using SQLite;
namespace CacheDataProvider.Table
{
	public class SyvoTorRiderTable
	{
		[PrimaryKey, AutoIncrement]
		public int ID { get; set; }

		public GENDER Gender { get; set; }

		public DateTime Birthday { get; set; }

		public float Weight { get; set; }

		public long WeightUpdateDateTime { get; set; }

		public float FTP { get; set; }

		public long FTPUpdateDateTime { get; set; }

		public SyvoTorRiderTable()
		{
		}
	}
}
