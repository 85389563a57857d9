using System.Threading.Tasks;

namespace DeviceApp
{
    /// <summary>
    /// Platform check of Bluetooth permission; Validate is synchronous, Refresh may prompt and
    /// await the result.
    /// </summary>
    public interface IBluetoothValidator
    {
        /// <summary>
        /// Bluetoothパーミッションの確認を行う
        /// </summary>
        bool Validate();

        /// <summary>
        /// Bluetoothパーミッションの再確認を行う
        /// </summary>
        /// <returns></returns>
        Task<bool> Refresh();
    }
}
