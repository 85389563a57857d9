namespace DeviceApp.View.DataFieldLayouts
{
    /// <summary>
    /// データフィールドセルのタッチイベントのリスナーです。
    /// </summary>
    public interface IDataFieldCellTouchListener
    {
        /// <summary>
        /// タッチされた際の処理を記述します。
        /// </summary>
        /// <param name="viewType">データフィールドレイアウト表示画面の種類</param>
        /// <param name="id">データフィールドレイアウトを識別するID</param>
        /// <param name="allowViewType">データフィールド設定画面で次に遷移させる画面識別用の文字列</param>
        void OnTouch(string viewType, string id, string allowViewType);
    }
}
