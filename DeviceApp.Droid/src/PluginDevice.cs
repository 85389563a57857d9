using System;
using System.Linq;
using Android.Bluetooth;
using DeviceApp.Model.BLE;

[assembly: Xamarin.Forms.Dependency(typeof(DeviceApp.Droid.PluginDevice))]

namespace DeviceApp.Droid
{
    public class PluginDevice : IPluginDevice
    {
        /// <summary>
        /// Whether the phone is paired with the device. Plugin.BLE's id of an Android device ends
        /// in its address: "00000000-0000-0000-0000-A1B2C3D4E5F6" is A1:B2:C3:D4:E5:F6.
        /// </summary>
        public bool IsDeviceExists(string uuid)
        {
            var bonded = BluetoothAdapter.DefaultAdapter?.BondedDevices;
            return bonded != null && bonded.Any(d => uuid.Replace("-", "").EndsWith(d.Address.Replace(":", ""), StringComparison.OrdinalIgnoreCase));
        }
    }
}
