using DeviceApp.Common;
using DeviceApp.Model.BLE.CycleComputer.EventArgs;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using System;
using System.Collections;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace DeviceApp.Model.BLE.CycleComputer.Characteristic.WifiSearch
{
    /// <summary>
    /// Find Wi-Fi
    /// </summary>
    /// <remarks>
    /// return value(Hex):
    ///     
    ///     1byte :result[0] -> per each bit information (1byte = 8bit)
    ///
    ///         0th bit = connected or not
    ///         1th bit = encrypted or not
    ///         2th bit = network is registered for the device to connect or not(try to connect once!!)
    ///
    ///     2byte :result[1] -> received signal strength indicator
    ///     3byte-end :result[2] -> access point name (string)
    /// </remarks>
    internal class FindWifi : CharacteristicBase, IDisposable
    {
        #region internal property
        /// <summary>
        /// Bit positions inside the first byte; RSSIIdx and AccessPointNameIdx are byte positions,
        /// so the equal numbers do not clash.
        /// </summary>
        static readonly int ConnectedIdx = 0;
        static readonly int EncryptedIdx = 1;
        static readonly int IsRegisteredIdx = 2;
        static readonly int RSSIIdx = 1;
        static readonly int AccessPointNameIdx = 2;
        #endregion

        #region private member
        /// <summary>
        /// Kept per FindWifi instance, so each device has its own flag.
        /// </summary>
        private bool IsStartSearch = false;
        #endregion

        public event EventHandler<WifiDiscoveredEventArgs> WifiDiscovered;

        public FindWifi(ICharacteristic characteristic)
            : base(characteristic)
        { }

        /// <summary>
        /// Start bluetooth notify.
        /// </summary>
        public async Task<bool> StartSearchingWifiAsync()
        {
            try
            {
                // A second start while searching subscribes nothing again and just reports true.
                if (!IsStartSearch)
                {
                    this.Characteristic.ValueUpdated += WifiDiscoveredEvent;
                    Logger.D($"[{Device.Name}:{Device.Id}] Start notify {GetType().Name}.");
                    // Set before StartUpdatesAsync; if that call throws, the catch removes the
                    // handler and clears the flag, so the method returns false.
                    IsStartSearch = true;
                    await StartUpdatesAsync();
                }
            }
            catch (Exception)
            {
                this.Characteristic.ValueUpdated -= WifiDiscoveredEvent;
                IsStartSearch = false;
            }
            return IsStartSearch;
        }

        /// <summary>
        /// Stop bluetooth notify.
        /// </summary>
        public async Task<bool> StopSearchingWifiAsync()
        {
            if (IsStartSearch)
            {
                this.Characteristic.ValueUpdated -= WifiDiscoveredEvent;
                Logger.D($"[{Device.Name}:{Device.Id}] Stop notify {GetType().Name}.");
                // The handler is removed and the flag cleared before stopping updates, so if
                // StopUpdatesAsync throws the search is still treated as stopped.
                IsStartSearch = false;
                await StopUpdatesAsync();
            }
            return !IsStartSearch;
        }

        /// <summary>
        /// Wifi Discovered Event
        /// </summary>
        private void WifiDiscoveredEvent(object sender, CharacteristicUpdatedEventArgs e)
        {
            // A value shorter than 2 bytes throws on the RSSI read; with exactly 2 bytes the name
            // is an empty string.
            byte[] bytes = e.Characteristic.Value;

            // Bits
            BitArray bits = new BitArray(
                bytes.Take(CharacteristicBase.WidthOf1Byte).ToArray());
            bool isConnected = bits[ConnectedIdx];
            bool isEncrypted = bits[EncryptedIdx];
            bool isRegistered = bits[IsRegisteredIdx];

            // RSSI
            byte rssi = Convert.ToByte(bytes[RSSIIdx]);

            // Name
            string name = Encoding.UTF8.GetString(bytes, AccessPointNameIdx, bytes.Length - AccessPointNameIdx);

            // Raised on the thread delivering the BLE update, once per discovered access point.
            Logger.D("Discovered AccessPoint(Name:" + name + ").");
            WifiDiscovered?.Invoke(this,
                                    new WifiDiscoveredEventArgs(isConnected,
                                                                isEncrypted,
                                                                isRegistered,
                                                                rssi,
                                                                name));
        }

        /// <summary>
        /// Only unsubscribes and clears the flag; device updates are not stopped here.
        /// </summary>
        public void Dispose()
        {
            this.Characteristic.ValueUpdated -= WifiDiscoveredEvent;
            IsStartSearch = false;
        }
    }
}
