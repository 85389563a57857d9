/*
 * Holds maximal mean power values for seven durations from 10 seconds to 20 minutes, with defaults
 * falling from 800 to 240. It also holds a last update date, which [Ignore] keeps out of the
 * sqlite-net mapping. The copy constructor uses base.Copy instead of a base constructor call and
 * then takes the seven values. Copy and CopyConfig take the values only from another MMPTable.
 */
using SQLite;

using System;

namespace CacheDataProvider.Table
{
    /// <summary>
    /// MMPテーブル
    /// </summary>
    public class MMPTable : CycleComputerConfig
    {
        #region プロパティ
        /// <summary>
        /// 10秒間MMP
        /// </summary>
        public int MMPTenSec { get; set; } = 800;

        /// <summary>
        /// 30秒間MMP
        /// </summary>
        public int MMPThirtySec { get; set; } = 560;

        /// <summary>
        /// 1分間MMP
        /// </summary>
        public int MMPOneMin { get; set; } = 430;

        /// <summary>
        /// 3分間MMP
        /// </summary>
        public int MMPThreeMin { get; set; } = 300;

        /// <summary>
        /// 5分間MMP
        /// </summary>
        public int MMPFiveMin { get; set; } = 280;

        /// <summary>
        /// 10分間MMP
        /// </summary>
        public int MMPTenMin { get; set; } = 260;

        /// <summary>
        /// 20分間MMP
        /// </summary>
        public int MMPTwentyMin { get; set; } = 240;

        /// <summary>
        /// 最終更新年月日
        /// </summary>
        [Ignore]
        public Int64 LastUpdateDate { get; set; }
        #endregion

        #region コンストラクタ
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public MMPTable()
        {
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="table">MMPテーブル</param>
        public MMPTable(MMPTable table)
        {
            // The base keys are copied from the source table first.
            base.Copy(table);
            // Because the constructor calls base.Copy through the base keyword, this class's own
            // Copy override does not run, so these lines set the seven values; they replace the
            // 800/560/430/300/280/260/240 defaults with the source's.
            this.MMPTenSec = table.MMPTenSec;
            this.MMPThirtySec = table.MMPThirtySec;
            this.MMPOneMin = table.MMPOneMin;
            this.MMPThreeMin = table.MMPThreeMin;
            this.MMPFiveMin = table.MMPFiveMin;
            this.MMPTenMin = table.MMPTenMin;
            // LastUpdateDate is assigned by none of the copy paths, so a copy keeps its own value,
            // which is 0 for a new instance.
            this.MMPTwentyMin = table.MMPTwentyMin;
        }
        #endregion

        #region コピーメソッド
        /// <summary>
        /// コピーメソッド
        /// </summary>
        /// <param name="table">MMPテーブル</param>
        public override void Copy(ICycleComputerConfig table)
        {
            base.Copy(table);
            MMPTable copyTable = table as MMPTable;
            // A source of another type yields null here, so the seven values stay as they were.
            if (copyTable != null)
            {
                this.MMPTenSec = copyTable.MMPTenSec;
                this.MMPThirtySec = copyTable.MMPThirtySec;
                this.MMPOneMin = copyTable.MMPOneMin;
                this.MMPThreeMin = copyTable.MMPThreeMin;
                this.MMPFiveMin = copyTable.MMPFiveMin;
                this.MMPTenMin = copyTable.MMPTenMin;
                this.MMPTwentyMin = copyTable.MMPTwentyMin;
            }
        }

        /// <summary>
        /// 設定のみをコピー
        /// </summary>
        /// <param name="table">MMPテーブル</param>
        public override void CopyConfig(ICycleComputerConfig table)
        {
            // Takes the same seven fields as Copy; the two methods differ only in their base
            // calls.
            base.CopyConfig(table);
            MMPTable copyTable = table as MMPTable;
            if (copyTable != null)
            {
                this.MMPTenSec = copyTable.MMPTenSec;
                this.MMPThirtySec = copyTable.MMPThirtySec;
                this.MMPOneMin = copyTable.MMPOneMin;
                this.MMPThreeMin = copyTable.MMPThreeMin;
                this.MMPFiveMin = copyTable.MMPFiveMin;
                this.MMPTenMin = copyTable.MMPTenMin;
                this.MMPTwentyMin = copyTable.MMPTwentyMin;
            }
        }
        #endregion
    }
}
