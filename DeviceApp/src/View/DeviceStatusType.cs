namespace DeviceApp.View
{
    /// <summary>
    /// ヘッダーアイコンのステータス
    /// </summary>
    internal enum DeviceStatusType
    {
        /// <summary>
        /// 利用可能
        /// </summary>
        Connected,
        /// <summary>
        /// 利用不可
        /// </summary>
        Disconnected,
        /// <summary>
        /// 接続中
        /// </summary>
        Connecting
    }
}
