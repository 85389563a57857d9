namespace DeviceApp.ViewModel.Types
{
    /**
     * @brief      C042BalanceクラスでのPickerポップアップの結果情報クラスです
     */
    public class C042BalancePickerResult
    {
        /**
         * @brief    データ更新判断
         */
        public bool Update { get; set; }

        /**
         * @brief    100位のPicker.SelectedIndex番号（選択したの項目番号）
         */
        public int HundredSelectedIndex { get; set; }

        /**
         * @brief    10位のPicker.SelectedIndex番号（選択したの項目番号）
         */
        public int TensSelectedIndex { get; set; }

        /**
         * @brief    1位のPicker.SelectedIndex番号（選択したの項目番号）
         */
        public int OneSelectedIndex { get; set; }
    }
}
