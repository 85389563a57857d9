/*
 * Holds date and time settings of a cycle computer. These are automatic time zone switching as a
 * three-state value starting at ON, a time zone identifier starting as "America/Los_Angeles", and
 * the date and clock display formats. The copy constructor and both copy methods take the base
 * part first and then all four values. Copy and CopyConfig take them only from another
 * System3Table.
 */
using System;

namespace CacheDataProvider.Table
{
    /// <summary>
    /// システム3テーブル
    /// </summary>
    public class System3Table : CycleComputerConfig
    {
        #region プロパティ
        /// <summary>
        /// 自動タイムゾーン切り替え
        /// </summary>
        public THREE_STATE AutoTimeZone { get; set; } = THREE_STATE.ON;

        /// <summary>
        /// タイムゾーン
        /// </summary>
        public string TimeZone { get; set; } = "America/Los_Angeles";

        /// <summary>
        /// 日付表示形式
        /// </summary>
        public DATE_TYPE DateType { get; set; }

        /// <summary>
        /// 時刻表示形式
        /// </summary>
        public TWENTYFOUR_HOUR_CLOCK TwentyFourHourClock { get; set; }
        #endregion

        #region コンストラクタ
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public System3Table()
        {
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="cycomId">サイコンID</param>
        public System3Table(int cycomId) : base(cycomId)
        {
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="table">システム3テーブル</param>
        public System3Table(System3Table table) : base(table)
        {
            // Assigned after base(table), these values overwrite the ON and "America/Los_Angeles"
            // defaults with the source's.
            this.DateType = table.DateType;
            this.TwentyFourHourClock = table.TwentyFourHourClock;
            this.AutoTimeZone = table.AutoTimeZone;
            // The time zone is kept as a plain string and copied without any check that it names a
            // known zone.
            this.TimeZone = table.TimeZone;
        }
        #endregion

        #region コピーメソッド
        /// <summary>
        /// コピーメソッド
        /// </summary>
        /// <param name="table">システム3テーブル</param>
        public override void Copy(ICycleComputerConfig table)
        {
            base.Copy(table);
            System3Table copyTable = table as System3Table;
            // Other types give null here, so the four settings stay as they were.
            if (copyTable != null)
            {
                this.DateType = copyTable.DateType;
                this.TwentyFourHourClock = copyTable.TwentyFourHourClock;
                this.AutoTimeZone = copyTable.AutoTimeZone;
                this.TimeZone = copyTable.TimeZone;
            }
        }

        /// <summary>
        /// 構成コピー
        /// </summary>
        /// <param name="table">システム3テーブル</param>
        public override void CopyConfig(ICycleComputerConfig table)
        {
            base.CopyConfig(table);
            System3Table copyTable = table as System3Table;
            // CopyConfig carries the same four values as Copy, so a configuration copy also moves
            // the time zone.
            if (copyTable != null)
            {
                this.DateType = copyTable.DateType;
                this.TwentyFourHourClock = copyTable.TwentyFourHourClock;
                this.AutoTimeZone = copyTable.AutoTimeZone;
                this.TimeZone = copyTable.TimeZone;
            }
        }
        #endregion
    }
}
