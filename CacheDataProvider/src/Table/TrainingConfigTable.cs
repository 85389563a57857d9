/*
 * Holds training settings of a cycle computer: whether pages switch automatically, which starts
 * true, and the countdown length. The countdown lives in the enum CountDownTimeType, which starts
 * at SEC_MIDDLE and which [Ignore] keeps out of the sqlite-net mapping. It is stored through the
 * int property CountDownTime, which casts both ways. Copies take the base part first and then both
 * settings.
 */
using SQLite;

namespace CacheDataProvider.Table
{
    /// <summary>
    /// トレーニング設定テーブル
    /// </summary>
    public class TrainingConfigTable : CycleComputerConfig
    {
        #region プロパティ
        /// <summary>
        /// ページの自動切り替え設定
        /// </summary>
        public bool AutoPage { get; set; } = true;

        /// <summary>
        /// カウントダウンの時間設定
        /// </summary>
        [Ignore]
        public COUNTDOWN_TIME CountDownTimeType { get; set; } = COUNTDOWN_TIME.SEC_MIDDLE;

        /// <summary>
        /// カウントダウンの時間設定(秒)
        /// </summary>
        public int CountDownTime
        {
            get
            {
                // Returns the enum's underlying int, so the column holds that number.
                return (int)this.CountDownTimeType;
            }
            set
            {
                // The cast accepts any int, including numbers that match no named member.
                this.CountDownTimeType = (COUNTDOWN_TIME)value;
            }
        }
        #endregion

        #region コンストラクタ
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public TrainingConfigTable()
        {
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="cycomId">サイコンID</param>
        public TrainingConfigTable(int cycomId) : base(cycomId)
        {
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="table">テーブル</param>
        public TrainingConfigTable(TrainingConfigTable table) : base(table)
        {
            this.AutoPage = table.AutoPage;
            // Copies the enum directly rather than through CountDownTime; both paths give the same
            // value.
            this.CountDownTimeType = table.CountDownTimeType;
        }
        #endregion

        #region コピーメソッド
        /// <summary>
        /// コピーメソッド
        /// </summary>
        /// <param name="table">トレーニング設定テーブル</param>
        public override void Copy(ICycleComputerConfig table)
        {
            base.Copy(table);
            TrainingConfigTable copyTable = table as TrainingConfigTable;
            // A source of another type leaves AutoPage and the countdown unchanged.
            if (copyTable != null)
            {
                this.AutoPage = copyTable.AutoPage;
                this.CountDownTimeType = copyTable.CountDownTimeType;
            }
        }

        /// <summary>
        /// 構成コピー
        /// </summary>
        /// <param name="table">トレーニング設定テーブル</param>
        public override void CopyConfig(ICycleComputerConfig table)
        {
            base.CopyConfig(table);
            TrainingConfigTable copyTable = table as TrainingConfigTable;
            if (copyTable != null)
            {
                this.AutoPage = copyTable.AutoPage;
                this.CountDownTimeType = copyTable.CountDownTimeType;
            }
        }
        #endregion
    }
}
