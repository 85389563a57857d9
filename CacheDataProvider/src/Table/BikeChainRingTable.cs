/*
 * Holds the front chainring tooth counts for one bike, outer and inner, which start at 53 and 39
 * for a new instance. The copy constructor, Copy and CopyConfig each let the base class handle its
 * part first and then take over both counts from the source. Copy and CopyConfig take the counts
 * only when the source is a BikeChainRingTable.
 */
namespace CacheDataProvider.Table
{
    /// <summary>
    /// バイク チェーンリングテーブル(DI2の場合は使用しない)
    /// </summary>
    public class BikeChainRingTable : BikeMultipleConfig
    {
        #region プロパティ
        /// <summary>
        /// チェーンリング大 歯数
        /// </summary>
        public int ChainOuter { get; set; } = 53;

        /// <summary>
        /// チェーンリング小 歯数
        /// </summary>
        public int ChainInner { get; set; } = 39;
        #endregion

        #region コンストラクタ
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public BikeChainRingTable()
        {
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="table">バイク チェーンリングテーブル</param>
        public BikeChainRingTable(BikeChainRingTable table) : base(table)
        {
            // Runs after base(table), so the source's counts replace the 53/39 initializer values.
            this.ChainOuter = table.ChainOuter;
            this.ChainInner = table.ChainInner;
        }
        #endregion

        #region コピーメソッド
        /// <summary>
        /// コピーメソッド
        /// </summary>
        /// <param name="table">バイク チェーンリングテーブル</param>
        public override void Copy(ICycleComputerConfig table)
        {
            base.Copy(table);
            BikeChainRingTable copyTable = table as BikeChainRingTable;
            // For any other ICycleComputerConfig the cast yields null and both counts stay as they
            // were, although the base part has already been copied.
            if (copyTable != null)
            {
                this.ChainOuter = copyTable.ChainOuter;
                this.ChainInner = copyTable.ChainInner;
            }
        }

        /// <summary>
        /// 構成コピー
        /// </summary>
        /// <param name="table">バイク チェーンリングテーブル</param>
        public override void CopyConfig(ICycleComputerConfig table)
        {
            base.CopyConfig(table);
            BikeChainRingTable copyTable = table as BikeChainRingTable;
            if (copyTable != null)
            {
                this.ChainOuter = copyTable.ChainOuter;
                this.ChainInner = copyTable.ChainInner;
            }
        }
        #endregion
    }
}
