using System;

namespace DeviceApp.View
{
    /// <summary>
    /// Plain settable holder for one device status reading; nothing is validated, so the running
    /// times are unsigned and can never be negative, and Message may be null.
    /// </summary>
    public class S007Data
    {
        /// <summary>
        /// 메시지.
        /// </summary>
        public string Message { get; set; }
        /// <summary>
        /// 날짜/시간.
        /// </summary>
        public System.DateTime GetDateTime { get; set; }
        /// <summary>
        /// 배터리 상태
        /// </summary>
        public CacheDataProvider.BATTERY_STATUS Battery { get; set; }
        /// <summary>
        /// 배터리 실행 시간.
        /// </summary>
        public uint BatteryRunningTime { get; set; }
        /// <summary>
        /// 교정 필요 여부.
        /// </summary>
        public bool IsCalibration { get; set; }
        /// <summary>
        /// 전체 실행 시간.
        /// </summary>
        public uint TotalRunningTime { get; set; }
    }
}
