using DeviceApp.Common;
using Plugin.BLE.Abstractions.Contracts;
using System.Text;
using System.Threading.Tasks;

namespace DeviceApp.Model.BLE.CycleComputer.Characteristic.WifiSearch
{
    /// <summary>
    /// Remove Wi-Fi
    /// </summary>
    /// <remarks>
    /// return value(Hex):
    ///     
    ///     none
    ///
    ///     Command as parameters:
    ///         
    ///         1byte- :value[0] -> access point name (string) for remove wifi
    ///
    /// </remarks>
    internal class RemoveWifi : CharacteristicBase
    {
        public RemoveWifi(ICharacteristic characteristic)
            : base(characteristic)
        { }

        /// <summary>
        /// The name is sent as raw UTF-8 with no terminator or length prefix; a null name throws
        /// before anything is written.
        /// </summary>
        public async Task<bool> RemoveWifiAsync(string accessPointName)
        {
            Logger.D($"[{Device.Name}:{Device.Id}] Write {GetType().Name}.");

            return await WriteCharacteristicAsync(
                Encoding.UTF8.GetBytes(accessPointName),
                TaskPriority.Middle);
        }
    }
}
