namespace DeviceApp.View
{
    /// <summary>
    /// C032のKeyをクリックした後動作するためのインターフェイス
    /// </summary>
    public interface IC032ClickListener
    {
        /// <summary>
        /// 上下ボタン押下時に呼び出される処理
        /// </summary>
        void OnClick();
    }
}
