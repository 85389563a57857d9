namespace DeviceApp.ViewModel
{
    /// <summary>
    /// スリープ制御に関わるモデルのインターフェイス
    /// </summary>
    public interface ISleepScreen
    {
        /// <summary>
        /// スリープ許可
        /// </summary>
        void EnableSleep();

        /// <summary>
        /// スリープ禁止
        /// </summary>
        void DisableSleep();
    }
}
