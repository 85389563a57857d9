using CacheDataProvider;
using System;

namespace DeviceApp.Model.Common
{
    /// <summary>
    /// GPSや心拍などのBLEオブジェクト汎用インターフェース
    /// </summary>
    public interface IBLEObject
    {
        /// BLEオブジェクトの種別
        BLE_OBJECT_TYPE Type { get; }

        /// <summary>
        /// BLEデバイスごとの識別子
        /// </summary>
        string DeviceIdentifier { get; set; }

        /// <summary>
        /// 現在の接続状態を取得します。
        /// </summary>
        DEVICE_STATUS GetConnectionStatus();

        /// <summary>
        /// 現在の接続状態からデバイスが接続されているかを判定
        /// </summary>
        bool IsConnect { get; }

        /// <summary>
        /// 最後に接続状態になった時刻
        /// </summary>
        DateTime LatestConnectionDateTime { get; }
    }
}
