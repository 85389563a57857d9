namespace DeviceApp
{
    /// <summary>
    /// Implemented per platform to expose app, build and device identity.
    /// </summary>
    public interface IAppVersionAndBuild
    {
        /// <summary>
        /// AppVersionとBuildNumberを結合したバージョン
        /// </summary>
        string AppVersionAndBuildNumber { get; }

        /// <summary>
        /// アプリバージョン
        /// </summary>
        string AppVersion { get; }

        /// <summary>
        /// ビルド番号
        /// </summary>
        string BuildNumber { get; }

        /// <summary>
        /// OSバージョン
        /// </summary>
        string OSVersion { get; }

        /// <summary>
        /// 製品名
        /// </summary>
        string Model { get; }

        /// <summary>
        /// 名称
        /// </summary>
        string AppName { get; }

        /// <summary>
        /// iOSの場合はidentifierForVendorの値 Androidの場合はデバイスID
        /// </summary>
        string PlatformUniqueID { get; }

        /// <summary>
        /// デバイス名
        /// </summary>
        string DeviceName { get; }
    }
}
