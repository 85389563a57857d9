namespace DeviceApp.ViewModel.Types
{
    /**
     * @brief      Editorポップアップの結果情報クラスです
     */
    public class EditorPopupResult
    {
        /**
         * @brief    データ更新判断
         */
        public bool Update { get; set; }

        /**
         * @brief　　　Editor.Textで入力した値
         */
        public string EditText { get; set; }
    }
}
