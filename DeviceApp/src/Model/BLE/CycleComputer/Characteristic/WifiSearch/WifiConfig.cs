/*
 * Reads and writes a one-byte Wi-Fi auto-configure flag as a WifiConfigTable; the write is
 * serialized through the base semaphore and then reports the device's error code.
 */
using DeviceApp.Common;
using CacheDataProvider.Table;
using Plugin.BLE.Abstractions.Contracts;
using System;
using System.Threading.Tasks;

namespace DeviceApp.Model.BLE.CycleComputer.Characteristic.WifiSearch
{
    /// <summary>
    /// Wifi Configure
    /// </summary>
    /// <remarks>
    /// return value(Hex):
    ///     
    ///     1byte :result[0] -> 1 is Enable auto-configure, 0 is Disable auto-configure
    /// </remarks>
    internal class WifiConfig : SerializedCharacteristicBase
    {
        #region internal property
        static readonly int ValidationIdx = 0;
        #endregion

        public WifiConfig(ICharacteristic characteristic)
            : base(characteristic)
        { }

        public async Task<WifiConfigTable> ReadWifiConfigAsync()
        {
            Logger.D($"[{Device.Name}:{Device.Id}] Read {GetType().Name}.");

            byte[] bytes = await ReadCharacteristicAsync(TaskPriority.Middle);
            // An empty read returns null.
            if (CharacteristicBase.IsEmptyArray(bytes))
                return null;

            // Convert.ToBoolean treats any nonzero byte as true, so 0x02 reads as enabled just
            // like 0x01; bytes after the first are ignored.
            return new WifiConfigTable()
            {
                Validation =
                    Convert.ToBoolean(bytes[ValidationIdx]),
            };
        }

        public async Task<ERROR_CODE> WriteWifiConfigAsync(WifiConfigTable wifiConfigTable)
        {
            // If the semaphore has been disposed, this yields default(ERROR_CODE) without writing
            // anything.
            return await UsingSemaphore(async () =>
            {
                byte[] writeValue =
                    wifiConfigTable.Validation ?
                    new byte[] { 1 } : new byte[] { 0 };
                Logger.D($"[{Device.Name}:{Device.Id}] Write {GetType().Name}.");

                // A successful write is followed by GetErrorCode for the device's verdict; a
                // failed write maps to FAILED_COMMUNICATION without asking.
                if (await WriteCharacteristicAsync(
                        writeValue,
                        TaskPriority.Middle))
                    return await GetErrorCode();
                else
                    return ERROR_CODE.FAILED_COMMUNICATION;
            });
        }
    }
}
