/*
 * Holds the display settings for one bike: backlight brightness, which starts at 3, and the
 * backlight timer. The timer lives in the enum property BackLightTimerEnum, which [Ignore] keeps
 * out of the sqlite-net mapping. It is stored through the int property BackLightTimer, which casts
 * in both directions. The copy constructor and both copy methods copy the enum directly after the
 * base part.
 */
using SQLite;

namespace CacheDataProvider.Table
{
    /// <summary>
    /// バイクディスプレイテーブル
    /// </summary>
    public class BikeDisplayTable : BikeMultipleConfig
    {
        #region プロパティ
        /// <summary>
        /// バックライトの明るさ(1～8)
        /// </summary>
        public int Brightness { get; set; } = 3;

        /// <summary>
        /// バックライトタイマーON時間(秒)
        /// </summary>
        [Ignore]
        public BACK_LIGHT_TIMER BackLightTimerEnum { get; set; }

        /// <summary>
        /// バックライトタイマーON時間(秒)
        /// </summary>
        public int BackLightTimer
        {
            // Reads and writes only BackLightTimerEnum, so the stored column value and the enum
            // cannot disagree.
            get
            {
                return (int)this.BackLightTimerEnum;
            }
            set
            {
                // The int is cast to the enum without a range check, so a stored number that
                // matches no named member is kept and returned unchanged.
                this.BackLightTimerEnum = (BACK_LIGHT_TIMER)value;
            }
        }
        #endregion

        #region コンストラクタ
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public BikeDisplayTable()
        {
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="table">バイクディスプレイテーブル</param>
        public BikeDisplayTable(BikeDisplayTable table) : base(table)
        {
            this.Brightness = table.Brightness;
            this.BackLightTimerEnum = table.BackLightTimerEnum;
        }
        #endregion

        #region コピーメソッド
        /// <summary>
        /// コピーメソッド
        /// </summary>
        /// <param name="table">バイクディスプレイテーブル</param>
        public override void Copy(ICycleComputerConfig table)
        {
            base.Copy(table);
            BikeDisplayTable copyTable = table as BikeDisplayTable;
            // Only a BikeDisplayTable source supplies brightness and timer; other types leave both
            // as they were.
            if (copyTable != null)
            {
                this.Brightness = copyTable.Brightness;
                this.BackLightTimerEnum = copyTable.BackLightTimerEnum;
            }
        }

        /// <summary>
        /// 構成コピー
        /// </summary>
        /// <param name="table">バイクディスプレイテーブル</param>
        public override void CopyConfig(ICycleComputerConfig table)
        {
            base.CopyConfig(table);
            BikeDisplayTable copyTable = table as BikeDisplayTable;
            if (copyTable != null)
            {
                this.Brightness = copyTable.Brightness;
                this.BackLightTimerEnum = copyTable.BackLightTimerEnum;
            }
        }
        #endregion
    }
}
