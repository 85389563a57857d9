using CacheDataProvider;

namespace DeviceApp.Model.BLE.CycleComputer.Data
{
    /// <summary>
    /// 検出されたセンサ情報
    /// </summary>
    public interface ISensorDetailsExtends
    {
        /// <summary>
        /// バイクID(1:Bike1  2:Bike2)
        /// </summary>
        int BikeId { get; }

        /// <summary>
        /// センサ種別
        /// </summary>
        SENSOR_TYPE SensorType { get; }
    }
}
