/*
 * Tracks which page set and page a cycle computer shows and when its page setup last changed. A
 * new instance starts at page set 0, page 1 and default(DateTime) for the update time. The copy
 * constructor and both copy methods take the base part first and then these three values. Copy and
 * CopyConfig take them only from another PageSetConfigTable.
 */
using System;

namespace CacheDataProvider.Table
{
    /// <summary>
    /// ページセット設定テーブル
    /// </summary>
    public class PageSetConfigTable : CycleComputerConfig
    {
        #region プロパティ
        /// <summary>
        /// カレントページセット番号
        /// </summary>
        public int CurrentPageSetNumber { get; set; }

        /// <summary>
        /// カレントページ番号
        /// </summary>
        public int CurrentPageNumber { get; set; } = 1;

        /// <summary>
        /// ページ設定更新日時
        /// </summary>
        public DateTime PageUpdateDateTime { get; set; }
        #endregion

        #region コンストラクタ
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PageSetConfigTable()
        {
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="cycomId">サイコンID</param>
        public PageSetConfigTable(int cycomId) : base(cycomId)
        {
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="table">ページ設定テーブル</param>
        public PageSetConfigTable(PageSetConfigTable table) : base(table)
        {
            // Runs after base(table); the default of 1 for CurrentPageNumber is overwritten even
            // when the source holds 0.
            this.CurrentPageSetNumber = table.CurrentPageSetNumber;
            this.CurrentPageNumber = table.CurrentPageNumber;
            this.PageUpdateDateTime = table.PageUpdateDateTime;
        }
        #endregion

        #region コピーメソッド
        /// <summary>
        /// コピーメソッド
        /// </summary>
        /// <param name="table">ページ設定テーブル</param>
        public override void Copy(ICycleComputerConfig table)
        {
            base.Copy(table);
            PageSetConfigTable copyTable = table as PageSetConfigTable;
            // Other types give null here, so page set, page and update time keep their values.
            if (copyTable != null)
            {
                this.CurrentPageSetNumber = copyTable.CurrentPageSetNumber;
                this.CurrentPageNumber = copyTable.CurrentPageNumber;
                // DateTime is a value type, so the copy holds its own timestamp, including the
                // Kind of the source value.
                this.PageUpdateDateTime = copyTable.PageUpdateDateTime;
            }
        }

        /// <summary>
        /// 構成コピー
        /// </summary>
        /// <param name="table">ページ設定テーブル</param>
        public override void CopyConfig(ICycleComputerConfig table)
        {
            base.CopyConfig(table);
            PageSetConfigTable copyTable = table as PageSetConfigTable;
            if (copyTable != null)
            {
                this.CurrentPageSetNumber = copyTable.CurrentPageSetNumber;
                this.CurrentPageNumber = copyTable.CurrentPageNumber;
                this.PageUpdateDateTime = copyTable.PageUpdateDateTime;
            }
        }
        #endregion
    }
}
