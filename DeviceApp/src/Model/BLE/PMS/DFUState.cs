namespace DeviceApp.Model.BLE.PMS
{
    /// <summary>
    /// DFUでやりとりする際の状態を表します。
    /// </summary>
    public enum DFUState
    {
        /// <summary>
        /// 接続中
        /// </summary>
        Connecting,
        /// <summary>
        /// 開始中
        /// </summary>
        Starting,
        /// <summary>
        /// DFUモード有効
        /// </summary>
        EnablingDfuMode,
        /// <summary>
        /// アップロード中
        /// </summary>
        Uploading,
        /// <summary>
        /// 確認中
        /// </summary>
        Validating,
        /// <summary>
        /// 切断中
        /// </summary>
        Disconnecting,
        /// <summary>
        /// 完了
        /// </summary>
        Completed,
        /// <summary>
        /// 異常終了
        /// </summary>
        Aborted,
        /// <summary>
        /// 初期状態
        /// </summary>
        INIT
    }
}
