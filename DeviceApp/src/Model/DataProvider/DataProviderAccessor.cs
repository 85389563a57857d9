namespace DeviceApp.Model.DataProvider
{
	using CacheDataProvider;
	/// <summary>
	/// CacheDataProvider Accessor
	/// </summary>
	public sealed class DataProviderAccessor
	{
		/// <summary>
		/// CacheDataProvider
		/// </summary>
		private static CacheDataProviderAccessor cacheDataProvider;
		/// <summary>
		/// DataProviderAccessor Constructor
		/// </summary>
		private DataProviderAccessor() { }
		/// <summary>
		/// Get CacheDataProvider
		/// </summary>
		/// <returns>CacheDataProviderAccessor Instance</returns>
		public static CacheDataProviderAccessor GetCacheDataProvider()
		{
			// Lazily created once per process with no locking; every accessor shares this one
			// database connection and its transactions.
			if (DataProviderAccessor.cacheDataProvider == null)
			{
				DataProviderAccessor.cacheDataProvider = new CacheDataProviderAccessor(DeviceAppPath.GetSQLitePath());
			}
			return DataProviderAccessor.cacheDataProvider;
		}
	}
}
