using System;
using System.Threading.Tasks;
using System.Linq;
using Plugin.BLE.Abstractions.Enums;
using CacheDataProvider;
using CacheDataProvider.Table;
using DeviceApp.Common;
using DeviceApp.Model.BLE.CycleComputer;
using DeviceApp.Model.SyvoTor;
using DeviceApp.Model.DataProvider;

namespace DeviceApp.Model.CycleComputer.Config.FirmwareUpdate
{
    public class FirmwareUpdateConfig
    {
        public string BleID { get; }

        public string FirmwareVersion { get; }

        public FirmwareUpdateConfig(string bleId, string firmwareVersion)
        {
            BleID = bleId;
            FirmwareVersion = firmwareVersion;
        }

        /// <summary>
        /// ファームウェア更新
        /// </summary>
        /// <param name="version">更新対象のバージョン</param>
        /// <returns>更新の戻り値</returns>
        public async Task<ERROR_CODE> UpdateFirmwareAsync(string version)
        {
            try
            {
                return await CycleComputerAccessor.GetBLEAccessor().StartFirmwareUpdateAsync(BleID, version);
            }
            catch (Exception e)
            {
                Logger.LogException(e);
                return ERROR_CODE.FAILED_COMMUNICATION;
            }
        }

        /// <summary>
        /// ファームウェアの更新可能なバージョン情報を取得
        /// </summary>
        /// <returns>アップデート可能なファームウェアバージョン</returns>
        public string GetUpdateFirmwareVersion()
        {
            // No newer firmware, or one that can't be compared, gives an empty string.
            return GetUpdateFirmwareInfo()?.firmware_version ?? string.Empty;
        }

        /// <summary>
        /// ファームウェアのバージョン情報（現時点の最新バージョン）を取得
        /// </summary>
        /// <returns>最新バージョン</returns>
        public string GetLatestFirmwareVersion()
        {
            // Takes the first cached entry as the latest, so it relies on the provider's order;
            // null if nothing is cached.
            return DataProviderAccessor.GetCacheDataProvider().GetFirmwares(SyvoTorAccessor.CYCLO_SPHERE_FIRMWARE_CA600).FirstOrDefault()?.firmware_version;
        }

        /// <summary>
        /// ファームウェアで更新可能な情報を取得
        /// </summary>
        /// <returns>ファームウェア情報</returns>
        public FirmwareInfo GetUpdateFirmwareInfo()
        {
            try
            {
                var firmwares = DataProviderAccessor.GetCacheDataProvider().GetFirmwares(SyvoTorAccessor.CYCLO_SPHERE_FIRMWARE_CA600);

                //指定されているバージョンよりも新しいバージョンが見つかったら情報だけ渡して終了
                foreach (FirmwareTable firmware in firmwares)
                {
                    // Versions are compared as digits with dots removed, e.g. "1.2.3" gives 123
                    // against "1.2.10" giving 1210; the digit counts must match for this to order
                    // correctly. A "D" in the target is removed too.
                    var target = ulong.Parse(firmware.firmware_version.Replace(".", "").Replace("D", ""));
                    var current = ulong.Parse(FirmwareVersion.Replace(".", ""));

                    // Returns the first newer entry in list order, not necessarily the newest.
                    if (target > current)
                    {
                        return new FirmwareInfo(firmware);
                    }
                }
                return null;
            }
            catch (Exception)
            {
                Logger.W("Firmwares can not be compared.");
                return null;
            }
        }
    }
}
