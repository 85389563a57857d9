/*
 * Holds system settings of a cycle computer: how long value notifications stay shown, whether
 * capture is on, and the skin of preset labels. The notification time lives in the enum
 * MessageTimeEnum, which starts at SEC_3 and which [Ignore] keeps out of the sqlite-net mapping.
 * The int property MessageTime is what gets stored, and it casts to and from the enum. Copies take
 * the base part first and then the three settings.
 */
using SQLite;

namespace CacheDataProvider.Table
{
    /// <summary>
    /// システム２の設定テーブル
    /// </summary>
    public class System2Table : CycleComputerConfig
    {
        #region プロパティ
        /// <summary>
        /// 値通知時間
        /// </summary>
        [Ignore]
        public MESSAGE_TIME MessageTimeEnum { get; set; } = MESSAGE_TIME.SEC_3;

        /// <summary>
        /// 値通知時間
        /// </summary>
        public int MessageTime
        {
            get
            {
                // The stored column holds whatever number backs the enum member.
                return (int)this.MessageTimeEnum;
            }
            set
            {
                // The cast accepts any int, so a stored number that matches no named member is
                // kept as it is rather than rejected.
                this.MessageTimeEnum = (MESSAGE_TIME)value;
            }
        }

        /// <summary>
        /// キャプチャ機能 OFF/ON
        /// </summary>
        public bool Capture { get; set; }

        /// <summary>
        /// プリセットラベルのスキン
        /// </summary>
        public LABEL_PATTERN LabelPattern { get; set; }
        #endregion

        #region コンストラクタ
        /// <summary>
        /// デフォルトコンストラクタ
        /// </summary>
        public System2Table()
        {
        }

        /// <summary>
        /// キー指定コンストラクタ
        /// </summary>
        /// <param name="cycomId">サイコンID</param>
        public System2Table(int cycomId) : base(cycomId)
        {
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="table">システム２の設定テーブル</param>
        public System2Table(System2Table table) : base(table)
        {
            // Copies through the int property, which round-trips to the same enum value, so the
            // copy's MessageTimeEnum equals the source's.
            this.MessageTime = table.MessageTime;
            this.Capture = table.Capture;
            this.LabelPattern = table.LabelPattern;
        }
        #endregion

        #region コピーメソッド
        /// <summary>
        /// コピーメソッド
        /// </summary>
        /// <param name="table">システム２の設定テーブル</param>
        public override void Copy(ICycleComputerConfig table)
        {
            base.Copy(table);
            System2Table copyTable = table as System2Table;
            // Other types give null, which leaves all three settings unchanged.
            if (copyTable != null)
            {
                this.MessageTime = copyTable.MessageTime;
                this.Capture = copyTable.Capture;
                this.LabelPattern = copyTable.LabelPattern;
            }
        }

        /// <summary>
        /// 構成コピー
        /// </summary>
        /// <param name="table">システム２の設定テーブル</param>
        public override void CopyConfig(ICycleComputerConfig table)
        {
            base.CopyConfig(table);
            System2Table copyTable = table as System2Table;
            if (copyTable != null)
            {
                this.MessageTime = copyTable.MessageTime;
                this.Capture = copyTable.Capture;
                this.LabelPattern = copyTable.LabelPattern;
            }
        }
        #endregion
    }
}
