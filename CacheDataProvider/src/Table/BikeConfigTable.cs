/*
 * Stores the bike selection settings of a cycle computer: whether the bike is switched
 * automatically and which bike ID is current, starting as false and 1. Copy construction and both
 * copy methods take the base part first and then these two values.
 */
namespace CacheDataProvider.Table
{
    /// <summary>
    /// バイク設定テーブル
    /// </summary>
    public class BikeConfigTable : CycleComputerConfig
    {
        #region プロパティ
        /// <summary>
        /// バイクの自動切り替え設定
        /// </summary>
        public bool AutoSelect { get; set; }

        /// <summary>
        /// 現在選択中のバイクID
        /// </summary>
        public int CurrentBikeID { get; set; } = 1;
        #endregion

        #region コンストラクタ
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public BikeConfigTable()
        {
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="table">バイク設定テーブル</param>
        public BikeConfigTable(BikeConfigTable table) : base(table)
        {
            // Overwrites the initializer value of 1, so a copy keeps 1 only when the source holds
            // 1.
            this.AutoSelect = table.AutoSelect;
            this.CurrentBikeID = table.CurrentBikeID;
        }
        #endregion

        #region コピーメソッド
        /// <summary>
        /// コピーメソッド
        /// </summary>
        /// <param name="table">バイク設定テーブル</param>
        public override void Copy(ICycleComputerConfig table)
        {
            base.Copy(table);
            BikeConfigTable copyTable = table as BikeConfigTable;
            // A source of another config type gives null here, so AutoSelect and CurrentBikeID are
            // left unchanged after the base copy.
            if (copyTable != null)
            {
                this.AutoSelect = copyTable.AutoSelect;
                this.CurrentBikeID = copyTable.CurrentBikeID;
            }
        }

        /// <summary>
        /// 構成コピー
        /// </summary>
        /// <param name="table">バイク設定テーブル</param>
        public override void CopyConfig(ICycleComputerConfig table)
        {
            base.CopyConfig(table);
            BikeConfigTable copyTable = table as BikeConfigTable;
            // Same two values and the same type rule as in Copy.
            if (copyTable != null)
            {
                this.AutoSelect = copyTable.AutoSelect;
                this.CurrentBikeID = copyTable.CurrentBikeID;
            }
        }
        #endregion
    }
}
