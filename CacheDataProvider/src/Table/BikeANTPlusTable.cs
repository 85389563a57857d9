namespace CacheDataProvider.Table
{
    /// <summary>
    /// バイクANT+テーブル
    /// </summary>
    public class BikeANTPlusTable : Sensor
    {
        #region コンストラクタ
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public BikeANTPlusTable()
        {
        }
        /// <summary>
        /// コンストラクタ(Sensorよりの継承)
        /// </summary>
        /// <param name="table">センサテーブル</param>
        public BikeANTPlusTable(Sensor table) : base(table)
        {
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="cycomId">サイコンID</param>
        /// <param name="bikeId">バイクID</param>
        public BikeANTPlusTable(int cycomId, int bikeId) : base(cycomId, bikeId)
        {
        }
        #endregion
    }
}
