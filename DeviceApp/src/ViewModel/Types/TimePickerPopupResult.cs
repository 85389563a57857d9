namespace DeviceApp.ViewModel.Types
{
    /**
     * @brief      TimePickerポップアップの結果情報クラスです
     */
    public class TimePickerPopupResult
    {
        /**
         * @brief    データ更新判断
         */
        public bool Update { get; set; }

        /**
         * @brief    時のPicker.SelectedIndex番号（選択したの項目番号）
         */
        public int HourSelectedIndex { get; set; }

        /**
         * @brief    分のPicker.SelectedIndex番号（選択したの項目番号）
         */
        public int MinSelectedIndex { get; set; }

        /**
         * @brief    秒のPicker.SelectedIndex番号（選択したの項目番号）
         */
        public int SecSelectedIndex { get; set; }
    }
}
