/*
 * Holds the smart trainer settings of a bike as a kind of Sensor, adding two flags for training
 * link and course selection, both false for a new instance. Copy and CopyConfig take the Sensor
 * part through the base and then take the two flags, but only from another BikeSmartTrainerTable.
 */
namespace CacheDataProvider.Table
{
    /// <summary>
    /// バイクスマートトレーナーテーブル
    /// </summary>
    public class BikeSmartTrainerTable : Sensor
    {
        #region プロパティ
        /// <summary>
        /// トレーニング連携 OFF/ON
        /// ANT+およびBLE対応
        /// </summary>
        public bool TrainingLink { get; set; }

        /// <summary>
        /// Training Peaksコース選択 OFF/ON
        /// </summary>
        public bool CourseLink { get; set; }
        #endregion

        #region コンストラクタ
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public BikeSmartTrainerTable()
        {
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="cycomId">サイコンID</param>
        /// <param name="bikeId">バイクID</param>
        public BikeSmartTrainerTable(int cycomId, int bikeId) : base(cycomId, bikeId)
        {
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="table">センサテーブル</param>
        public BikeSmartTrainerTable(Sensor table) : base(table)
        {
        }
        #endregion

        #region コピーメソッド
        /// <summary>
        /// コピーメソッド
        /// </summary>
        /// <param name="config">スマートトレーナーテーブル</param>
        public override void Copy(ICycleComputerConfig config)
        {
            // The constructor that takes a Sensor calls only base(table), so constructing from
            // another BikeSmartTrainerTable leaves both flags false; Copy is the path that carries
            // them over.
            base.Copy(config);
            BikeSmartTrainerTable copyTable = config as BikeSmartTrainerTable;
            // A plain Sensor or any other type yields null here, which leaves TrainingLink and
            // CourseLink as they were.
            if (copyTable != null)
            {
                this.TrainingLink = copyTable.TrainingLink;
                this.CourseLink = copyTable.CourseLink;
            }
        }

        /// <summary>
        /// 構成コピー
        /// </summary>
        /// <param name="config">スマートトレーナーテーブル</param>
        public override void CopyConfig(ICycleComputerConfig config)
        {
            base.CopyConfig(config);
            BikeSmartTrainerTable copyTable = config as BikeSmartTrainerTable;
            if (copyTable != null)
            {
                this.TrainingLink = copyTable.TrainingLink;
                this.CourseLink = copyTable.CourseLink;
            }
        }
        #endregion
    }
}
