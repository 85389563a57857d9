namespace DeviceApp.Model.BLE.CycleComputer.Data
{
    /// <summary>
    /// サイクロスフィアのログイン状態
    /// </summary>
    public enum CYCLO_SPHERE_LOGIN_STATUS
    {
        /// <summary>不明</summary>
        UNKNOWN,
        /// <summary>アカウント未設定</summary>
        NONE,
        /// <summary>アカウント設定済み</summary>
        CONFIGURED
    }
}
