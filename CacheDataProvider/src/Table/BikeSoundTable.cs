/*
 * Holds the sound settings for one bike: speaker volume, which starts at 3, and whether click
 * sounds are on, which starts off. The copy constructor and both copy methods hand the base part
 * to the base class first and then copy both values. Copy and CopyConfig take the values only from
 * another BikeSoundTable.
 */
namespace CacheDataProvider.Table
{
    /// <summary>
    /// バイクサウンドテーブル
    /// </summary>
    public class BikeSoundTable : BikeMultipleConfig
    {
        #region プロパティ
        /// <summary>
        /// スピーカ音量設定
        /// </summary>
        public int Volume { get; set; } = 3;

        /// <summary>
        /// クリック音設定
        /// </summary>
        public bool ClickSound { get; set; }
        #endregion

        #region コンストラクタ
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public BikeSoundTable()
        {
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="table">バイクサウンドテーブル</param>
        public BikeSoundTable(BikeSoundTable table) : base(table)
        {
            // Replaces the initializer volume of 3 with the source's, after base(table) has
            // handled the inherited part.
            this.Volume = table.Volume;
            this.ClickSound = table.ClickSound;
        }
        #endregion

        #region コピーメソッド
        /// <summary>
        /// コピーメソッド
        /// </summary>
        /// <param name="table">バイクサウンドテーブル</param>
        public override void Copy(ICycleComputerConfig table)
        {
            base.Copy(table);
            BikeSoundTable copyTable = table as BikeSoundTable;
            // Other config types give null, so Volume and ClickSound keep their current values.
            if (copyTable != null)
            {
                this.Volume = copyTable.Volume;
                this.ClickSound = copyTable.ClickSound;
            }
        }

        /// <summary>
        /// 構成コピー
        /// </summary>
        /// <param name="table">バイクサウンドテーブル</param>
        public override void CopyConfig(ICycleComputerConfig table)
        {
            base.CopyConfig(table);
            BikeSoundTable copyTable = table as BikeSoundTable;
            if (copyTable != null)
            {
                this.Volume = copyTable.Volume;
                this.ClickSound = copyTable.ClickSound;
            }
        }
        #endregion
    }
}
