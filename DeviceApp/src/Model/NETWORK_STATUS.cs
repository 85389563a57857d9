/*
 * Two int-backed states: AVAILABLE is 0, UNAVAILABLE is 1.
 */
namespace DeviceApp.Model
{
    /// <summary>
    /// ネットワークの状態
    /// </summary>
    public enum NETWORK_STATUS : int
    {
        AVAILABLE = 0,
        UNAVAILABLE,
    }
}
