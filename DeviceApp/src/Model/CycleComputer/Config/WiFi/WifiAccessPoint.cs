/*
 * Represents one Wi-Fi access point entry of a cycle computer, keyed by SSID through ConfigBase.
 * Adding and updating both send the SSID and the password last set by ConnectAsync to the device.
 * Deleting asks the device to remove that SSID.
 */
using System;
using System.Threading.Tasks;
using DeviceApp.Model.BLE.CycleComputer;
using System.Runtime.CompilerServices;

namespace DeviceApp.Model.CycleComputer.Config.WiFi
{
    public class WifiAccessPoint : ConfigBase<CacheDataProvider.Table.WifiAccessPointTable>
    {
        public string Password { get; set; }

        public WifiAccessPoint(int cycomId, string bleId, string ssid) 
            : base(cycomId, bleId, ssid)
        {

        }

        public WifiAccessPoint(int cycomId, string bleId, string ssid, CacheDataProvider.Table.WifiAccessPointTable table)
            : base(cycomId, bleId, ssid, table)
        {

        }

        public Task<ERROR_CODE> ConnectAsync(string password)
        {
            // The password is kept on the object so that AddAsync, and UpdateAsync through it, can
            // send it. Calling AddAsync without ConnectAsync sends whatever Password holds, which
            // starts as null.
            Password = password;
            return AddAsync();
        }

        public override Task<ERROR_CODE> AddAsync()
        {
            return this.BleAccessor.ConnectWifiAsync(BleID, this.Value.SSID, Password);
        }

        /// <summary>
        /// The device keeps one entry per SSID, so sending the SSID and password again updates it.
        /// </summary>
        public override Task<ERROR_CODE> UpdateAsync()
        {
            return AddAsync();
        }

        public override async Task<ERROR_CODE> DeleteAsync()
        {
            var result = await this.BleAccessor.RemoveWifiAsync(BleID, this.Value.SSID);
            // The bool from the BLE removal maps to NO_ERROR when true and FAILED_COMMUNICATION
            // when false.
            return result ? ERROR_CODE.NO_ERROR : ERROR_CODE.FAILED_COMMUNICATION;
        }
    }
}
