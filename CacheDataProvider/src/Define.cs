namespace CacheDataProvider
{
	/// <summary>
	/// Fixed counts shared across the data layer; readonly statics rather than const, so callers
	/// read them at run time.
	/// </summary>
	public static class Define
	{
		/// <summary>
		/// Number Of Bike
		/// </summary>
		public static readonly int BIKE_NUMBER = 6;

		/// <summary>
		/// Number Of Partner
		/// </summary>
		public static readonly int PARTNER_NUMBER = 3;

		/// <summary>
		/// Max Number Of Ant Channles
		/// </summary>
		public static readonly int MAX_ANT_CHANNELS = 8;

		/// <summary>
		/// Max Number Of Lights
		/// </summary>
		public static readonly int MAX_LIGHTS = 4;
	}
}
