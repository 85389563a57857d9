/*
 * Tracks the Wi-Fi access points seen by one cycle computer. StartSearchWifiAccessPointAsync
 * clears the cached list, subscribes to the BLE accessor's WifiDiscovered event and asks the
 * device to scan. Each discovery builds a WifiAccessPoint, stores SSIDs not seen before in the
 * cache and raises DiscoveredWifiEvent. StopSearchWifiAccessPointAsync ends the scan and
 * unsubscribes, and the isStartSearch flag keeps a second start or stop from repeating that work.
 * GetWifiAccessPointConfigs reads the cached list back.
 */
using DeviceApp.Common;
using DeviceApp.Model.BLE.CycleComputer;
using DeviceApp.Model.BLE.CycleComputer.EventArgs;
using DeviceApp.Model.CycleComputer.WiFi;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using DeviceApp.Model.DataProvider;

namespace DeviceApp.Model.CycleComputer.Config.WiFi
{
    public class WifiAccessPoints : ConfigsBase<WifiAccessPoint>
    {
        /// <summary>
        /// True between a successful start and the next stop, so the discovery handler is not
        /// subscribed twice.
        /// </summary>
        bool isStartSearch = false;

        public event EventHandler<WifiEventArgs> DiscoveredWifiEvent = null;

        /// <summary>
        /// Maps each SSID found in the current search to its latest WifiAccessPoint, and is cleared
        /// on every new start.
        /// </summary>
        readonly ConcurrentDictionary<string, WifiAccessPoint> findAccessPoints = new ConcurrentDictionary<string, WifiAccessPoint>();

        public WifiAccessPoints(int cycomId, string bleId) 
            : base(cycomId, bleId) 
        {
            
        }

        public async Task StartSearchWifiAccessPointAsync() 
        {
            try
            {
                if (!isStartSearch)
                {
                    isStartSearch = true;
                    // WiFiの一覧は保存する必要がないのでDB側をクリアしておく
                    DataProviderAccessor.GetCacheDataProvider().DeleteAll<CacheDataProvider.Table.WifiAccessPointTable>(this.CycleComputerID);
                    findAccessPoints.Clear();
                    BleAccessor.WifiDiscovered += BleAccessor_WifiDiscovered;
                    await BleAccessor.StartSearchingWifiAsync(this.BleID);
                }
            }
            catch(Exception e)
            {
                // If the start fails, the flag and the event subscription are rolled back so a
                // later start can try again.
                Logger.LogException(e);
                this.isStartSearch = false;
                BleAccessor.WifiDiscovered -= BleAccessor_WifiDiscovered;
            }
        }

        public async Task StopSearchWifiAccessPointAsync()
        {
            try
            {
                if (isStartSearch)
                {
                    // The flag is cleared before the stop call, so a failing stop still counts as
                    // stopped. The handler is removed in finally whether or not the stop call
                    // succeeds.
                    isStartSearch = false;
                    await BleAccessor.StopSearchingWifiAsync(BleID);
                }
            }
            catch(Exception e)
            {
                Logger.W(e.Message);
            }
            finally
            {
                BleAccessor.WifiDiscovered -= BleAccessor_WifiDiscovered;
            }
        }

        private void BleAccessor_WifiDiscovered(object sender, WifiDiscoveredEventArgs e)
        {
            var table = new CacheDataProvider.Table.WifiAccessPointTable(this.CycleComputerID)
            {
                IsConncted = e.IsConnected,
                IsEncrypted = e.IsEncrypted,
                IsRegistered = e.IsRegistered,
                SignalLevel = e.SignalLevel,
                SSID = e.AccessPointName
            };

            var accessPoint = new WifiAccessPoint(this.CycleComputerID, this.BleID, e.AccessPointName, table);
            // Only the first report of an SSID in a search is registered in the cache. Later
            // reports replace the dictionary entry and still raise the event, but are not
            // registered again.
            if (!findAccessPoints.ContainsKey(e.AccessPointName))
            {
                accessPoint.Register();
            }
            findAccessPoints.AddOrUpdate(e.AccessPointName, accessPoint, (a, b) => accessPoint);

            DiscoveredWifiEvent?.Invoke(this, new WifiEventArgs(accessPoint, ERROR.SUCCESS));
        }

        public IReadOnlyList<WifiAccessPoint> GetWifiAccessPointConfigs()
        {
            var configs = 
                DataProviderAccessor.GetCacheDataProvider().GetCycleComputerMultipleConfig<CacheDataProvider.Table.WifiAccessPointTable>(CycleComputerID).Select( table => {
                        return new WifiAccessPoint(this.CycleComputerID, BleID, table.SSID, table);
                    }
                ).ToList();

            if (CycleComputerAccessor.GetBLEAccessor().GetConnectionState(BleID) != CacheDataProvider.DEVICE_STATUS.CONNECTED)
            {
                // When the computer is not CONNECTED, every returned entry has SignalLevel set to
                // 0. Only the returned objects are changed, and nothing here writes them back.
                configs.ForEach(a => a.Value.SignalLevel = 0);
            }
            return configs;
        }
    }
}
