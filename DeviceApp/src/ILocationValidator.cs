using System.Threading.Tasks;

namespace DeviceApp
{
    /// <summary>
    /// Separates the OS location switch from the app's permission; both must hold for location use.
    /// </summary>
    public interface ILocationValidator
    {
        /// <summary>
        /// 位置情報サービスが有効となっているか取得する
        /// </summary>
        bool IsEnableLocationSetting { get; }

        /// <summary>
        /// 位置情報サービスの利用が許可されているか取得する
        /// </summary>
        bool IsPermittedLocationAccess { get; }

        /// <summary>
        /// 位置情報サービスの許可を確認する
        /// </summary>
        Task PermitLocationAccess();

        /// <summary>
        /// 位置情報サービスの設定を確認する
        /// </summary>
        Task EnableLocationSetting();
    }
}
