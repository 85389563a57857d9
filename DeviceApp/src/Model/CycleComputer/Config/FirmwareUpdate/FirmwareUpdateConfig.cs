/*
 * Compares the connected cycle computer's firmware version with the cached firmware list and
 * starts an update over BLE. The instance holds the BLE ID and current version given to the
 * constructor. GetUpdateFirmwareInfo walks the cached list for one firmware family and returns the
 * first entry newer than the current version, and GetUpdateFirmwareVersion reduces that entry to a
 * version string. UpdateFirmwareAsync passes a chosen version to the BLE accessor and turns any
 * exception into a communication failure code.
 */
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
                // The BLE accessor's result code is returned unchanged; only a thrown exception is
                // mapped to FAILED_COMMUNICATION below.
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
            // Gives an empty string, not null, when no newer firmware exists or the comparison
            // threw.
            return GetUpdateFirmwareInfo()?.firmware_version ?? string.Empty;
        }

        /// <summary>
        /// ファームウェアのバージョン情報（現時点の最新バージョン）を取得
        /// </summary>
        /// <returns>最新バージョン</returns>
        public string GetLatestFirmwareVersion()
        {
            // Takes the first cached entry without comparing versions, so the result follows the
            // provider's list order and is null for an empty list.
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
                    // Versions are compared number by number between the dots, e.g. "1.2.10" is
                    // newer than "1.2.3". A "D" in the target is removed first.
                    var target = firmware.firmware_version.Replace("D", "");
                    var current = FirmwareVersion;

                    // The first newer entry in list order is returned even if a later one is newer
                    // still; a non-numeric part in either string makes ulong.Parse throw, and the
                    // catch below then gives null.
                    if (CompareVersion(target, current) > 0)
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

        private static int CompareVersion(string a, string b)
        {
            // Missing trailing parts count as zero, so "1.2" equals "1.2.0".
            var x = a.Split('.').Select(s => ulong.Parse(s)).ToArray();
            var y = b.Split('.').Select(s => ulong.Parse(s)).ToArray();
            for (int i = 0; i < Math.Max(x.Length, y.Length); i++)
            {
                var p = i < x.Length ? x[i] : 0UL;
                var q = i < y.Length ? y[i] : 0UL;
                // Stops at the first differing part, e.g. "2.0" against "1.9" compares 2 with 1
                // and returns a positive result without looking further.
                if (p != q) return p.CompareTo(q);
            }
            return 0;
        }
    }
}
