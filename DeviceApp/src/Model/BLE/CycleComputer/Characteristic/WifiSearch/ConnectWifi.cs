/*
 * Sends an access point name and password to the device, then waits for an indication whose first
 * byte is mapped to an ERROR_CODE.
 */
using DeviceApp.Common;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using System;
using System.Threading.Tasks;

namespace DeviceApp.Model.BLE.CycleComputer.Characteristic.WifiSearch
{
    /// <summary>
    /// Wifi connection result
    /// </summary>
    /// <remarks>
    /// return value(Hex):
    ///     
    ///     1byte :result[0] -> ERROR_CODE
    /// </remarks>
    internal class ConnectWifi : SerializedCharacteristicBase
    {
        #region internal property
        static readonly int ErrorCodeIdx = 0;
        #endregion

        public ConnectWifi(ICharacteristic characteristic)
            : base(characteristic)
        { }

        /// <summary>
        /// Connect to wifiData in the current list of wifi.
        /// </summary>
        public Task<ERROR_CODE> ConnectWifiAsync(string accessPointName, string password)
        {
            // Preprocess
            Func<Task> preprocessTask = async () =>
            {
                // Runs inside IndicateAsync's semaphore, before notifications are started.
                await WriteWifiAccessPointNameAsync(accessPointName);
                await WriteWifiPasswordAsync(password);
            };

            // UNKNOWN_ERROR is only the starting value that the handler overwrites; TIME_OUT comes
            // back after three unanswered 30000 ms waits; otherwise byte 0 of the update is looked
            // up with EnumUtility.FindFirstOrDefault.
            return IndicateAsync(ERROR_CODE.UNKNOWN_ERROR,
                                 ERROR_CODE.TIME_OUT,
                                 preprocessTask,
                                 e => EnumUtility.FindFirstOrDefault<ERROR_CODE>(e.Characteristic.Value[ErrorCodeIdx]),
                                 GetType().Name);
        }
    }
}
