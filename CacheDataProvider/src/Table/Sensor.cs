/*
 * Base record for a sensor paired to a bike: device ID, sensor type, name, maker model number,
 * battery, device type and state, and an enable flag. Two values are derived. The sort type comes
 * from the sensor type through SensorTypeExtends, and the name falls back to "#" plus the device
 * ID when none is set. The subclasses here call the copy constructor and the two copy methods
 * through base, so they copy these eight fields before their own.
 */
namespace CacheDataProvider.Table
{
    /// <summary>
    /// センサーテーブル
    /// </summary>
    public class Sensor : BikeMultipleConfig
    {

        #region プロパティ
        /// <summary>
        /// デバイスID
        /// </summary>
        public string DeviceID { get; set; }

        /// <summary>
        /// センサー種別
        /// </summary>
        public SENSOR_TYPE SensorType { get; set; }

        /// <summary>
        /// ソート用センサー種別
        /// </summary>
        public SENSOR_TYPE_4_SORT SortSensorType
        {
            get
            {
                // The result depends only on SensorType at the time of reading, so sorting by this
                // property follows the current sensor type.
                return SensorTypeExtends.ToSensorType4Sort(this.SensorType);
            }
            set
            {
                sortSensorType = value;
            }
        }
        private SENSOR_TYPE_4_SORT sortSensorType;

        /// <summary>
        /// 名称
        /// </summary>
        public string Name
        {
            get
            {
                // Null and empty both count as unset: DeviceID "12345" with no name gives
                // "#12345", and a null DeviceID gives "#".
                if (string.IsNullOrEmpty(name))
                {
                    return "#" + this.DeviceID;
                }
                return name;
            }
            set
            {
                name = value;
            }
        }
        private string name;

        /// <summary>
        /// メーカー型番
        /// </summary>
        public string MakerNumber { get; set; }

        /// <summary>
        /// バッテリー状態
        /// </summary>
        public BATTERY_STATUS BatteryState { get; set; }

        /// <summary>
        /// デバイス種別
        /// </summary>
        public DEVICE_TYPE DeviceType { get; set; }

        /// <summary>
        /// デバイス状態
        /// </summary>
        public DEVICE_STATUS DeviceState { get; set; }

        /// <summary>
        /// 有効/無効
        /// </summary>
        public bool Enable { get; set; }
        #endregion

        #region コンストラクタ
        /// <summary>
        /// デフォルトコンストラクタ
        /// </summary>
        public Sensor()
        {
        }

        /// <summary>
        /// キーを指定して作成
        /// </summary>
        /// <param name="cycomId">サイコンID</param>
        /// <param name="bikeId">バイクID</param>
        public Sensor(int cycomId, int bikeId) : base(cycomId, bikeId)
        {
        }

        /// <summary>
        /// コピーのコンストラクタ
        /// </summary>
        /// <param name="table">センサーテーブル</param>
        public Sensor(Sensor table) : base(table)
        {
            // Runs after base(table) has handled the inherited part; the order of the eight
            // assignments among themselves does not matter.
            this.DeviceType = table.DeviceType;
            this.DeviceID = table.DeviceID;
            this.SensorType = table.SensorType;
            // Reading table.Name goes through the getter, so an unnamed source hands its fallback
            // over as a real name: the copy stores "#12345" and keeps it even if its DeviceID
            // later changes.
            this.Name = table.Name;
            this.MakerNumber = table.MakerNumber;
            this.BatteryState = table.BatteryState;
            this.DeviceState = table.DeviceState;
            this.Enable = table.Enable;

        }
        #endregion

        #region コピーメソッド
        /// <summary>
        /// コピーメソッド
        /// </summary>
        /// <param name="table">センサーテーブル</param>
        public override void Copy(ICycleComputerConfig table)
        {
            base.Copy(table);
            Sensor copyTable = table as Sensor;
            // Any ICycleComputerConfig that is not a Sensor gives null, so these eight fields keep
            // their values after the base part.
            if (copyTable != null)
            {
                this.DeviceType = copyTable.DeviceType;
                this.DeviceID = copyTable.DeviceID;
                this.SensorType = copyTable.SensorType;
                // The getter works the same way as in the constructor: a derived "#" name becomes
                // the stored name of the target.
                this.Name = copyTable.Name;
                this.MakerNumber = copyTable.MakerNumber;
                this.BatteryState = copyTable.BatteryState;
                this.DeviceState = copyTable.DeviceState;
                this.Enable = copyTable.Enable;
            }
        }

        /// <summary>
        /// 構成コピー
        /// </summary>
        /// <param name="table">センサーテーブル</param>
        public override void CopyConfig(ICycleComputerConfig table)
        {
            base.CopyConfig(table);
            Sensor copyTable = table as Sensor;
            if (copyTable != null)
            {
                this.DeviceType = copyTable.DeviceType;
                this.DeviceID = copyTable.DeviceID;
                this.SensorType = copyTable.SensorType;
                this.Name = copyTable.Name;
                this.MakerNumber = copyTable.MakerNumber;
                this.BatteryState = copyTable.BatteryState;
                this.DeviceState = copyTable.DeviceState;
                this.Enable = copyTable.Enable;
            }
        }
        #endregion
    }
}
