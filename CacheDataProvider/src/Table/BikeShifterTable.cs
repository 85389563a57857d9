namespace CacheDataProvider.Table
{
    /// <summary>
    /// バイクシフタテーブル
    /// </summary>
    public class BikeShifterTable : Sensor
    {
        #region プロパティ
        /// <summary>
        /// コマンド送信無効値
        /// </summary>
        public static readonly int InvalidAdjustValue = int.MinValue;

        /// <summary>
        /// フロント ディレーラーケーブル リトラクト量補正
        /// </summary>
        public int FrontAdjust { get; set; }

        /// <summary>
        /// リア ディレーラーケーブル リトラクト量補正
        /// </summary>
        public int RearAdjust { get; set; }
        #endregion

        #region コンストラクタ
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public BikeShifterTable()
        {
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="cycomId">サイコンID</param>
        /// <param name="bikeId">バイクID</param>
        public BikeShifterTable(int cycomId, int bikeId) : base(cycomId, bikeId)
        {
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="table">センサテーブル</param>
        public BikeShifterTable(Sensor table) : base(table)
        {
        }
        #endregion

        #region コピーメソッド
        /// <summary>
        /// コピーメソッド
        /// </summary>
        /// <param name="config">シフタテーブル</param>
        public override void Copy(ICycleComputerConfig config)
        {
            // Base Sensor fields are copied first; only a BikeShifterTable source also gives the
            // two adjust values.
            base.Copy(config);
            BikeShifterTable copyTable = config as BikeShifterTable;
            if (copyTable != null)
            {
                // InvalidAdjustValue, int.MinValue, marks an adjust value for which no command is
                // sent, and it is copied like any other number.
                this.FrontAdjust = copyTable.FrontAdjust;
                this.RearAdjust = copyTable.RearAdjust;
            }
        }

        /// <summary>
        /// 構成コピー
        /// </summary>
        /// <param name="config">シフタテーブル</param>
        public override void CopyConfig(ICycleComputerConfig config)
        {
            base.CopyConfig(config);
            BikeShifterTable copyTable = config as BikeShifterTable;
            if (copyTable != null)
            {
                this.FrontAdjust = copyTable.FrontAdjust;
                this.RearAdjust = copyTable.RearAdjust;
            }
        }
        #endregion
    }
}
