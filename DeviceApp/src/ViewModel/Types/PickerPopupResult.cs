namespace DeviceApp.ViewModel.Types
{
    /**
     * @brief      Pickerポップアップの結果情報クラスです
     */
    public class PickerPopupResult
    {
        /**
         * @brief    データ更新判断
         */
        public bool Update { get; set; }

        /**
         * @brief    Picker.SelectedIndex番号（選択したの項目番号）
         */
        public int SelectedIndex { get; set; }
    }
}
