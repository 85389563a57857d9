/*
 * Holds the tool settings for one bike: the pedalling monitor pairing choice, resend flags for
 * ANT+ and BLE power meters, right pedal balance, four DI2 remote switch assignments, and the
 * paired ANT and BLE device IDs. A new instance starts with balance 50, right switch LAP, right
 * long press CAPTURE and left long press CALIBRATION. The left short press and the pedal copy type
 * start at their enums' default value, and both device IDs start as empty strings. The copy
 * constructor, Copy and CopyConfig move the same ten properties after the base part, so a property
 * added here must be added to all three.
 */
namespace CacheDataProvider.Table
{
    /// <summary>
    /// バイクツールテーブル
    /// </summary>
    public class BikeToolTable : BikeMultipleConfig
    {
        #region プロパティ
        /// <summary>
        /// PedallingMonitorセンサ　ペアリングデバイス選択
        /// </summary>
        public PEDAL_COPY_TYPE PedalCopyType { get; set; }

        /// <summary>
        /// ANT+パワーメータ 補正値再送信 OFF/ON
        /// </summary>
        public bool ANTPlusPowerReSend { get; set; }

        /// <summary>
        /// BLEパワーメータ 補正値再送信 OFF/ON
        /// </summary>
        public bool BLEPowerReSend { get; set; }

        /// <summary>
        /// 右ペダル パワーバランス(51～90%)
        /// </summary>
        public int RightPedalBalance { get; set; } = 50;

        /// <summary>
        /// DI2リモートスイッチ右 デフォルト設定(LAP)
        /// </summary>
        public DI2_COMMAND_TYPE DiTwoRemoteR { get; set; } = DI2_COMMAND_TYPE.LAP;

        /// <summary>
        /// DI2リモートスイッチ右 長押し設定(CAPTURE)
        /// </summary>
        public DI2_COMMAND_TYPE DiTwoRemoteRLong { get; set; } = DI2_COMMAND_TYPE.CAPTURE;

        /// <summary>
        /// DI2リモートスイッチ左 デフォルト設定(NONE)
        /// </summary>
        public DI2_COMMAND_TYPE DiTwoRemoteL { get; set; }

        /// <summary>
        /// DI2リモートスイッチ左 長押し設定(CALIBRATION)
        /// </summary>
        public DI2_COMMAND_TYPE DiTwoRemoteLLong { get; set; } = DI2_COMMAND_TYPE.CALIBRATION;

        /// <summary>
        /// ANTペアリングデバイスID
        /// </summary>
        public string ANTDeviceNumber { get; set; } = string.Empty;

        /// <summary>
        /// BLEペアリングデバイスID
        /// </summary>
        public string BLEDeviceNumber { get; set; } = string.Empty;
        #endregion

        #region コンストラクタ
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public BikeToolTable()
        {
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="table">バイクツールテーブル</param>
        public BikeToolTable(BikeToolTable table) : base(table)
        {
            // All ten properties are assigned after base(table); none depends on another, so their
            // order does not matter.
            this.PedalCopyType = table.PedalCopyType;
            this.RightPedalBalance = table.RightPedalBalance;
            this.ANTPlusPowerReSend = table.ANTPlusPowerReSend;
            this.BLEPowerReSend = table.BLEPowerReSend;
            this.DiTwoRemoteR = table.DiTwoRemoteR;
            this.DiTwoRemoteRLong = table.DiTwoRemoteRLong;
            // DiTwoRemoteL has no initializer, so a fresh instance holds the enum's default value,
            // which this assignment replaces.
            this.DiTwoRemoteL = table.DiTwoRemoteL;
            this.DiTwoRemoteLLong = table.DiTwoRemoteLLong;
            // The device ID strings are shared by reference, but strings are immutable, so the
            // copy and the source cannot change each other through them.
            this.ANTDeviceNumber = table.ANTDeviceNumber;
            this.BLEDeviceNumber = table.BLEDeviceNumber;
        }
        #endregion

        #region コピーメソッド
        /// <summary>
        /// コピーメソッド
        /// </summary>
        /// <param name="table">バイクツールテーブル</param>
        public override void Copy(ICycleComputerConfig table)
        {
            base.Copy(table);
            BikeToolTable copyTable = table as BikeToolTable;
            // When the source is not a BikeToolTable, the cast gives null and all ten properties
            // keep their values, even though base.Copy has already run.
            if (copyTable != null)
            {
                this.PedalCopyType = copyTable.PedalCopyType;
                this.RightPedalBalance = copyTable.RightPedalBalance;
                this.ANTPlusPowerReSend = copyTable.ANTPlusPowerReSend;
                this.BLEPowerReSend = copyTable.BLEPowerReSend;
                this.DiTwoRemoteR = copyTable.DiTwoRemoteR;
                this.DiTwoRemoteRLong = copyTable.DiTwoRemoteRLong;
                this.DiTwoRemoteL = copyTable.DiTwoRemoteL;
                this.DiTwoRemoteLLong = copyTable.DiTwoRemoteLLong;
                this.ANTDeviceNumber = copyTable.ANTDeviceNumber;
                this.BLEDeviceNumber = copyTable.BLEDeviceNumber;
            }
        }

        /// <summary>
        /// 構成コピー
        /// </summary>
        /// <param name="table">バイクツールテーブル</param>
        public override void CopyConfig(ICycleComputerConfig table)
        {
            base.CopyConfig(table);
            BikeToolTable copyTable = table as BikeToolTable;
            // For this type CopyConfig takes the same properties as Copy, device IDs included.
            if (copyTable != null)
            {
                this.PedalCopyType = copyTable.PedalCopyType;
                this.RightPedalBalance = copyTable.RightPedalBalance;
                this.ANTPlusPowerReSend = copyTable.ANTPlusPowerReSend;
                this.BLEPowerReSend = copyTable.BLEPowerReSend;
                this.DiTwoRemoteR = copyTable.DiTwoRemoteR;
                this.DiTwoRemoteRLong = copyTable.DiTwoRemoteRLong;
                this.DiTwoRemoteL = copyTable.DiTwoRemoteL;
                this.DiTwoRemoteLLong = copyTable.DiTwoRemoteLLong;
                this.ANTDeviceNumber = copyTable.ANTDeviceNumber;
                this.BLEDeviceNumber = copyTable.BLEDeviceNumber;
            }
        }
        #endregion
    }
}
