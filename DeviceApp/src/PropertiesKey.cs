/*
 * Holds string key constants, each value spelled the same as its field name, so code can refer to
 * a shared field instead of retyping the literal. The fields are static readonly rather than
 * const, so each value is read from this class at run time instead of being copied into the
 * compiled code of callers.
 */
namespace DeviceApp
{
    public class PropertiesKey
    {
        /// <summary>
        /// Four target keys, split between configuration and update and between cycle computer and
        /// PMS.
        /// </summary>
        public static readonly string ConfigurationTargetCycleComputer = "ConfigurationTargetCycleComputer";
        public static readonly string ConfigurationTargetPMS = "ConfigurationTargetPMS";
        public static readonly string UpdateTargetCycleComputer = "UpdateTargetCycleComputer";
        public static readonly string UpdateTargetPMS = "UpdateTargetPMS";

        // PageSetViewのページ
        public static readonly string SelectedPagesetIndex = "SelectedPagesetIndex";

        // CustomizePage一覧のPatternタブ選択時のページ
        public static readonly string SelectedSampleLayoutPattern = "SelectedSampleLayoutPattern";

        // セットアップ時に掲示するサンプルページ番号
        public static readonly string SamplePageFilterCondition = "SamplePageFilterCondition";

        // カスタマイズページのセットアップ画面フラグ
        public static readonly string SetupWizardFlag = "SetupWizardFlag";
        public static readonly string DataFieldFirstFlag = "DataFieldFirstFlag";

        // カスタマイズページを選択したとき、どのレイアウトのカスタマイズページかを表すフラグ
        public static readonly string SelectCustomPageIndex = "SelectCustomPageIndex";

        // Page一覧選択時、および編集中に引き渡される Page の 4層情報
        public static readonly string CustomPageSetIndex = "CustomPageSetIndex";
        public static readonly string CustomPageIndex = "CustomPageIndex";
        public static readonly string CustomPageCellIndex = "CustomPageCellIndex";
        public static readonly string CustomPageCellId = "CustomPageCellId";
        public static readonly string CustomLayoutType = "CustomLayoutType";
        public static readonly string AllowViewType = "AllowViewType";
        public static readonly string OriginalPartsAttributeSets = "OriginalPartsAttributeSets";
        public static readonly string OriginalViewType = "OriginalViewType";

        // 画面遷移圧縮対応(サイクロコンピュータF2を明示的に選択)
        public static readonly string IsToG003 = "IsToG003";
        public static readonly string MapDownloadStarted = "MapDownloadStarted";

    }
}
