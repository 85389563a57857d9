/*
 * Holds the GPS state of a cycle computer: whether GPS is enabled, its status, the last longitude,
 * latitude and altitude, and a presence flag for each of the three. All values start at zero or
 * false. The copy constructor and both copy methods take the base part first and then all eight
 * properties. Copy and CopyConfig take them only from another GPSInformationTable.
 */
namespace CacheDataProvider.Table
{
    /// <summary>
    /// GPS関連の情報テーブル
    /// </summary>
    public class GPSInformationTable : CycleComputerConfig
    {
        #region プロパティ
        /// <summary>
        /// GPS機能　Enable/Disable
        /// </summary>
        public bool EnableGPS { get; set; }

        /// <summary>
        /// GPSステータス
        /// </summary>
        public GPS_STATUS GPSStatus { get; set; }

        /// <summary>
        /// 経度
        /// </summary>
        public double Longitude { get; set; }

        /// <summary>
        /// 緯度
        /// </summary>
        public double Latitude { get; set; }

        /// <summary>
        /// 高度
        /// </summary>
        public int Altitude { get; set; }

        /// <summary>
        /// 経度有効/無効
        /// </summary>
        public bool PresentLongnitude { get; set; }

        /// <summary>
        /// 緯度有効/無効
        /// </summary>
        public bool PresentLatitude { get; set; }

        /// <summary>
        /// 高度有効/無効
        /// </summary>
        public bool PresentAltitude { get; set; }
        #endregion

        #region コンストラクタ
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public GPSInformationTable()
        {
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="table">GPS情報テーブル</param>
        public GPSInformationTable(GPSInformationTable table) : base(table)
        {
            // Presence flags and values are copied together, so a copy marks the same coordinates
            // as valid or invalid as its source does.
            this.EnableGPS = table.EnableGPS;
            this.GPSStatus = table.GPSStatus;
            this.PresentLongnitude = table.PresentLongnitude;
            this.PresentLatitude = table.PresentLatitude;
            this.PresentAltitude = table.PresentAltitude;
            // Longitude and latitude are double and altitude is int, so altitude holds whole
            // numbers only; values are copied as they are, without range checks.
            this.Longitude = table.Longitude;
            this.Latitude = table.Latitude;
            this.Altitude = table.Altitude;
        }
        #endregion

        #region コピーメソッド
        /// <summary>
        /// コピーメソッド
        /// </summary>
        /// <param name="table">GPS情報テーブル</param>
        public override void Copy(ICycleComputerConfig table)
        {
            base.Copy(table);
            GPSInformationTable copyTable = table as GPSInformationTable;
            // Only another GPSInformationTable supplies the eight fields; any other type leaves
            // them untouched after base.Copy.
            if (copyTable != null)
            {
                this.EnableGPS = copyTable.EnableGPS;
                this.GPSStatus = copyTable.GPSStatus;
                this.PresentLongnitude = copyTable.PresentLongnitude;
                this.PresentLatitude = copyTable.PresentLatitude;
                this.PresentAltitude = copyTable.PresentAltitude;
                this.Longitude = copyTable.Longitude;
                this.Latitude = copyTable.Latitude;
                this.Altitude = copyTable.Altitude;
            }
        }

        /// <summary>
        /// 構成コピー
        /// </summary>
        /// <param name="table">GPS情報テーブル</param>
        public override void CopyConfig(ICycleComputerConfig table)
        {
            base.CopyConfig(table);
            GPSInformationTable copyTable = table as GPSInformationTable;
            // CopyConfig carries the same fields as Copy, live position values included, so the
            // two methods differ here only in their base calls.
            if (copyTable != null)
            {
                this.EnableGPS = copyTable.EnableGPS;
                this.GPSStatus = copyTable.GPSStatus;
                this.PresentLongnitude = copyTable.PresentLongnitude;
                this.PresentLatitude = copyTable.PresentLatitude;
                this.PresentAltitude = copyTable.PresentAltitude;
                this.Longitude = copyTable.Longitude;
                this.Latitude = copyTable.Latitude;
                this.Altitude = copyTable.Altitude;
            }
        }
        #endregion
    }
}
