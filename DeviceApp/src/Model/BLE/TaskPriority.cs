namespace DeviceApp.Model.BLE
{
    /// <summary>
    /// BLE処理に対する優先度
    /// </summary>
    public enum TaskPriority
    {
        /// <summary>
        /// 最高
        /// </summary>
        Higher = 0,
        /// <summary>
        /// 高い
        /// </summary>
        MidHigh,
        /// <summary>
        /// 普通
        /// </summary>
        Middle,
        /// <summary>
        /// 低い
        /// </summary>
        MidLow,
        /// <summary>
        /// 最低
        /// </summary>
        Lower,
    }
}
