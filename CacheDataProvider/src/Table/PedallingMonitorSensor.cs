/*
 * Holds the state of a pedalling monitor sensor as a kind of Sensor. Its own fields are the BLE
 * ID, calibration flags, model, firmware, hardware and serial numbers, torque adjustment, usage
 * time, paired device, maker name and two mode values. PMSMode is derived from PMSDetailMode:
 * setting the detailed mode also sets the coarse mode through GetMode, so copies carry the
 * detailed mode. A text form of the torque adjustment exists for display and is not stored. Copy
 * and the copy constructor take all own fields, while CopyConfig takes all but BleID.
 */
using System;

using SQLite;

namespace CacheDataProvider.Table
{
    /// <summary>
    /// PedallingMonitorセンサ テーブル
    /// </summary>
    public class PedallingMonitorSensor : Sensor
    {
        #region プロパティ
        /// <summary>
        /// BLEデバイスID
        /// </summary>
        public string BleID { get; set; }

        /// <summary>
        /// 校正結果有効フラグ
        /// </summary>
        public bool Validation { get; set; }

        /// <summary>
        /// 自動キャリブレーションフラグ
        /// </summary>
        public bool AutoCalibration { get; set; }

        /// <summary>
        /// モデル番号
        /// </summary>
        public string ModelNumber { get; set; }

        /// <summary>
        /// ファームウェアバージョン
        /// </summary>
        public string FirmwareVersion { get; set; }

        /// <summary>
        /// トルク補正値(-2.0 ～　+2.0)
        /// 0.1 ～ -0.1は補正無
        /// </summary>
        public float TorqueAdjust { get; set; }

        /// <summary>
        /// トルク補正値(-2.0 ～　+2.0)
        /// 0.1 ～ -0.1は補正無
        /// </summary>
        [Ignore]
        public string TorqueAdjustText
        {
            get
            {
                // "F1" rounds to one decimal place in the current culture: 1.5f gives "1.5", 2f
                // gives "2.0", and -0.3f gives "-0.3".
                return string.Format("{0:F1}", this.TorqueAdjust);
            }
        }

        /// <summary>
        /// PMSモード
        /// </summary>
        public PMS_MODE PMSMode { get; set; }

        /// <summary>
        ///シリアルナンバー
        /// </summary>
        public string SerialNumber { get; set; }

        /// <summary>
        ///ハードウェアバージョン
        /// </summary>
        public string HardwareVersion { get; set; }

        /// <summary>
        /// マグネットキャリブレーションフラグ
        /// </summary>
        public bool MagnetCalibration { get; set; }

        /// <summary>
        /// 使用時間
        /// </summary>
        public Int64 TotalTime { get; set; }

        /// <summary>
        /// ペア登録機器のデバイスID
        /// </summary>
        public string PairDeviceId { get; set; }

        /// <summary>
        /// メーカ名
        /// </summary>
        public string ManufacturerName { get; set; }

        /// <summary>
        /// PMSモード
        /// </summary>
        public PMS_DETAIL_MODE PMSDetailMode
        {
            get
            {
                return this.pmsDetailMode;
            }
            set
            {
                // The field is stored before GetMode runs, so PMSMode follows the value just set;
                // a later direct assignment to PMSMode holds until the next PMSDetailMode
                // assignment.
                this.pmsDetailMode = value;
                this.PMSMode = pmsDetailMode.GetMode();
            }
        }
        /// <summary>
        /// Backing field for PMSDetailMode; writing it directly would skip the PMSMode update.
        /// </summary>
        private PMS_DETAIL_MODE pmsDetailMode;
        #endregion

        #region コンストラクタ
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PedallingMonitorSensor()
        {
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="table">センサーテーブル</param>
        public PedallingMonitorSensor(Sensor table) : base(table)
        {
        }

        /// <summary>
        /// キーを指定して作成
        /// </summary>
        /// <param name="cycomdId">サイコンID</param>
        /// <param name="bikeId">バイクID</param>
        public PedallingMonitorSensor(int cycomdId, int bikeId) : base(cycomdId, bikeId)
        {
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="table">PMSセンサ</param>
        public PedallingMonitorSensor(PedallingMonitorSensor table) : base(table)
        {
            // This overload is chosen only when the argument's static type is
            // PedallingMonitorSensor; an argument typed as Sensor selects the Sensor overload,
            // which copies only the inherited fields.
            this.BleID = table.BleID;
            this.Validation = table.Validation;
            this.AutoCalibration = table.AutoCalibration;
            this.ModelNumber = table.ModelNumber;
            this.FirmwareVersion = table.FirmwareVersion;
            this.TorqueAdjust = table.TorqueAdjust;
            // PMSMode is not copied by itself; it is recomputed here from the source's detailed
            // mode.
            this.PMSDetailMode = table.PMSDetailMode;
            this.SerialNumber = table.SerialNumber;
            this.HardwareVersion = table.HardwareVersion;
            this.MagnetCalibration = table.MagnetCalibration;
            this.ManufacturerName = table.ManufacturerName;
            // TotalTime is Int64, so large usage counts copy without narrowing.
            this.TotalTime = table.TotalTime;
            this.PairDeviceId = table.PairDeviceId;
        }
        #endregion

        #region コピーメソッド
        /// <summary>
        /// コピーメソッド
        /// </summary>
        /// <param name="config">PMSセンサ</param>
        public override void Copy(ICycleComputerConfig config)
        {
            base.Copy(config);
            PedallingMonitorSensor copyTable = config as PedallingMonitorSensor;
            // Only another PedallingMonitorSensor supplies these fields; a plain Sensor or any
            // other type leaves them as they were after base.Copy.
            if (copyTable != null)
            {
                this.BleID = copyTable.BleID;
                this.Validation = copyTable.Validation;
                this.AutoCalibration = copyTable.AutoCalibration;
                this.ModelNumber = copyTable.ModelNumber;
                this.FirmwareVersion = copyTable.FirmwareVersion;
                this.TorqueAdjust = copyTable.TorqueAdjust;
                this.PMSDetailMode = copyTable.PMSDetailMode;
                this.SerialNumber = copyTable.SerialNumber;
                this.HardwareVersion = copyTable.HardwareVersion;
                this.MagnetCalibration = copyTable.MagnetCalibration;
                this.ManufacturerName = copyTable.ManufacturerName;
                this.TotalTime = copyTable.TotalTime;
                this.PairDeviceId = copyTable.PairDeviceId;
            }
        }

        /// <summary>
        /// 構成コピー
        /// </summary>
        /// <param name="config">PMSセンサ</param>
        public override void CopyConfig(ICycleComputerConfig config)
        {
            base.CopyConfig(config);
            PedallingMonitorSensor copyTable = config as PedallingMonitorSensor;
            if (copyTable != null)
            {
                // Unlike Copy and the copy constructor, this method does not take over BleID, so
                // the target keeps its own BLE device ID while the other fields are replaced.
                this.Validation = copyTable.Validation;
                this.AutoCalibration = copyTable.AutoCalibration;
                this.ModelNumber = copyTable.ModelNumber;
                this.FirmwareVersion = copyTable.FirmwareVersion;
                this.TorqueAdjust = copyTable.TorqueAdjust;
                // As in Copy, assigning PMSDetailMode also resets PMSMode from the source's
                // detailed mode.
                this.PMSDetailMode = copyTable.PMSDetailMode;
                this.SerialNumber = copyTable.SerialNumber;
                this.HardwareVersion = copyTable.HardwareVersion;
                this.MagnetCalibration = copyTable.MagnetCalibration;
                this.ManufacturerName = copyTable.ManufacturerName;
                this.TotalTime = copyTable.TotalTime;
                this.PairDeviceId = copyTable.PairDeviceId;
            }
        }
        #endregion
    }
}
