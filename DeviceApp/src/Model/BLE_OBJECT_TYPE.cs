namespace DeviceApp.Model
{
    /// <summary>
    /// デバイスの識別用のコード
    /// </summary>
    public enum BLE_OBJECT_TYPE : int
    {
        /// <summary>
        /// CYCLE_COMPUTER サイコンのasステータスが0x1e■
        /// </summary>
        CYCLE_COMPUTER = 0,

        /// <summary>
        /// PMS:open　PMS.close サイコンのasステータスが数値に当たらない(null回避）and 0x3d■
        /// </summary>
        PMS = 1
    }
}
