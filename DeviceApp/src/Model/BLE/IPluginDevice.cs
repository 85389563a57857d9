namespace DeviceApp.Model.BLE
{
    /// <summary>
    /// Platform registry lookup for already paired cycle computers.
    /// </summary>
    public interface IPluginDevice
    {
        /// <summary>
        /// Uuidに該当するサイコンが既に登録されているかどうか
        /// </summary>
        /// <param name="uuid"></param>
        /// <returns></returns>
        bool IsDeviceExists(string uuid);
    }
}
