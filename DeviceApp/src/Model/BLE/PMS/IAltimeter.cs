using System.Threading.Tasks;

namespace DeviceApp.Model.BLE.PMS
{
    /// <summary>
    /// 高度計サービスインタ－フェース
    /// </summary>
    public interface IAltimeter
    {
        /// <summary>
        /// 気圧センサから気圧[hPa]を取得します。
        /// </summary>
        Task<double> GetPressureAsync();
    }
}
