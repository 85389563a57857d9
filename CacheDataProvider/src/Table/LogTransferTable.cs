/*
 * Records one log file transfer from a cycle computer: the file path, the date taken from the
 * device file, and an upload status that starts as NOT_LOADING. The file path also serves as the
 * secondary key, because SecondaryID reads and writes FilePath. The class declares no
 * constructors, so only the implicit parameterless one exists, and copying goes through Copy or
 * CopyConfig.
 */
using System;

namespace CacheDataProvider.Table
{
    /// <summary>
    /// ログ転送テーブル
    /// </summary>
    public class LogTransferTable : CycleComputerMultipleConfig
    {
        #region プロパティ
        /// <summary>
        /// ファイルパス
        /// </summary>
        public string FilePath { get; set; }

        /// <summary>
        /// サイコンファイル日付フィールド
        /// </summary>
        public DateTime LogDate { get; set; }

        /// <summary>
        /// 追加キー
        /// </summary>
        public override string SecondaryID
        {
            get
            {
                // SecondaryID has no field of its own, so setting either property changes both.
                return this.FilePath;
            }
            set
            {
                this.FilePath = value;
            }
        }

        /// <summary>
        /// アップロードステータス
        /// </summary>
        public UPLOAD_STATUS UploadStatus { get; set; } = UPLOAD_STATUS.NOT_LOADING;
        #endregion

        #region コピーメソッド
        /// <summary>
        /// コピーメソッド
        /// </summary>
        /// <param name="table">ログ転送テーブル</param>
        public override void Copy(ICycleComputerConfig table)
        {
            base.Copy(table);
            LogTransferTable copyTable = table as LogTransferTable;
            // Other types give null, which leaves path, status and date unchanged.
            if (copyTable != null)
            {
                this.FilePath = copyTable.FilePath;
                this.UploadStatus = copyTable.UploadStatus;
                // LogDate has no initializer, so a new row holds default(DateTime) until the date
                // is set or copied.
                this.LogDate = copyTable.LogDate;
            }
        }

        /// <summary>
        /// 構成コピー
        /// </summary>
        /// <param name="table">ログ転送テーブル</param>
        public override void CopyConfig(ICycleComputerConfig table)
        {
            base.CopyConfig(table);
            LogTransferTable copyTable = table as LogTransferTable;
            if (copyTable != null)
            {
                this.FilePath = copyTable.FilePath;
                this.UploadStatus = copyTable.UploadStatus;
                this.LogDate = copyTable.LogDate;
            }
        }
        #endregion
    }
}
