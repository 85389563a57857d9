/*
 * Holds two GPS flags for one bike, a positioning condition and a speed condition, both true for a
 * new instance. Copying goes through the base class first and then sets both flags from the
 * source. Copy and CopyConfig do this only when the source is a BikeGPSTable; otherwise both flags
 * keep their current values.
 */
namespace CacheDataProvider.Table
{
    /// <summary>
    /// バイクGPSテーブル
    /// </summary>
    public class BikeGPSTable : BikeMultipleConfig
    {
        #region プロパティ
        /// <summary>
        /// 測位条件
        /// </summary>
        public bool Validation { get; set; } = true;
        /// <summary>
        /// 速度取得条件
        /// </summary>
        public bool Speed { get; set; } = true;
        #endregion

        #region コンストラクタ
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public BikeGPSTable()
        {
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="table">バイクGPSテーブル</param>
        public BikeGPSTable(BikeGPSTable table) : base(table)
        {
            // These assignments follow base(table) and replace the true defaults with the source's
            // flags, including false.
            this.Validation = table.Validation;
            this.Speed = table.Speed;
        }
        #endregion

        #region コピーメソッド
        /// <summary>
        /// コピーメソッド
        /// </summary>
        /// <param name="table">バイクGPSテーブル</param>
        public override void Copy(ICycleComputerConfig table)
        {
            base.Copy(table);
            BikeGPSTable copyTable = table as BikeGPSTable;
            if (copyTable != null)
            {
                this.Validation = copyTable.Validation;
                this.Speed = copyTable.Speed;
            }
        }

        /// <summary>
        /// 構成コピー
        /// </summary>
        /// <param name="table">バイクGPSテーブル</param>
        public override void CopyConfig(ICycleComputerConfig table)
        {
            base.CopyConfig(table);
            BikeGPSTable copyTable = table as BikeGPSTable;
            // Same rule as Copy: a source that is not a BikeGPSTable leaves Validation and Speed
            // untouched.
            if (copyTable != null)
            {
                this.Validation = copyTable.Validation;
                this.Speed = copyTable.Speed;
            }
        }
        #endregion
    }
}
