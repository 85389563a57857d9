/*
 * Event data for pedalling monitor sensor notifications: both constructors pass the notify
 * operation to the base class and store the sensor type and model, and the second also stores a
 * device status.
 */
using CacheDataProvider;

namespace DeviceApp.Model.BLE.PMS
{
    // PMSのbleイベントハンドラで使用するEventArgs
    public class PedallingMonitorSensorBLEEventArgs : BLEEventArgs
    {
        // プロパティ
        // センサの種類
        public SENSOR_TYPE SensorType { get; }
        // デバイスの状態
        public DEVICE_STATUS State { get; }
        // PMSのモデル
        public PMS_MODEL PMSModel { get; }

        // コンストラクタ
        // Notify時
        public PedallingMonitorSensorBLEEventArgs(string id, string deviceId, SENSOR_TYPE sensorType, PMS_MODEL pmsModel,
            ERROR error, PMSError pmsError)
            : base(id, deviceId, PMS_OPERATION.PMS_OPE_NOTIFY, error, pmsError)
        {
            // The properties are get-only, so these values are fixed once the constructor has run.
            SensorType = sensorType;
            PMSModel = pmsModel;
        }
        // Stateイベント時Notify
        public PedallingMonitorSensorBLEEventArgs(
            string id, string deviceId, SENSOR_TYPE sensorType, PMS_MODEL pmsModel, DEVICE_STATUS state,
            ERROR error, PMSError pmsError)
            : base(id, deviceId, PMS_OPERATION.PMS_OPE_NOTIFY, error, pmsError)
        {
            SensorType = sensorType;
            PMSModel = pmsModel;
            // Only this constructor sets State; the other constructor leaves it at the enum's
            // default value.
            State = state;
        }
    }
}
