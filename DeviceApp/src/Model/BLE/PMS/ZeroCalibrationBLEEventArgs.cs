namespace DeviceApp.Model.BLE.PMS
{
    // ゼロ点調整のbleイベントハンドラで使用するEventArgs
    public class ZeroCalibrationBLEEventArgs : BLEEventArgs
    {
        // コンストラクタ
        public ZeroCalibrationBLEEventArgs(string id, string deviceId, PMS_OPERATION ope, ERROR error, PMSError pmsError)
            : base(id, deviceId, ope, error, pmsError)
        { }
    }
}
