namespace DeviceApp.View
{
    /// <summary>
    /// アプリのライフサイクルのインターフェース
    /// </summary>
    public interface IApplicationLifeCycle
    {
        /// <summary>
        /// 復帰時イベント
        /// </summary>
        void OnResume();

        /// <summary>
        /// スリープ時イベント
        /// </summary>
        void OnSleep();
    }
}
