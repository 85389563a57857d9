/*
 * Decodes the device status characteristic into a StatusData. Byte 0 is a bit field: bit 0 is
 * logging, bit 1 is Wi-Fi connected and bit 2 is initialized. Bits 3–4 hold the downloading status
 * and bits 5–6 hold the login status. After that come a 4-byte free-space value, two 8-byte update
 * dates and a UTF-8 system version that runs to the end. An empty read gives null.
 */
using System;
using System.Collections;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using CacheDataProvider;
using DeviceApp.Common;
using DeviceApp.Model.BLE.CycleComputer.Data;

namespace DeviceApp.Model.BLE.CycleComputer.Characteristic.Device
{
    // ステータスクラス
    class Status : CharacteristicBase
    {
        #region 定数、列挙型、構造体

        // ステータスデータ取得用インデックス
        // IsLoggingIdx = ロギング中ステータス - 0。
        static readonly int IsLoggingIdx = 0;

        // IsConnectedWifiIdx = Wi-Fi接続ステータス - 0。
        static readonly int IsConnectedWifiIdx = 1;

        // IsInitializedIdx = 初期化ステータス - 0。
        static readonly int IsInitializedIdx = 2;

        // FreeSpaceIdx = Cyclo Sphereフリースペース値データ : 1 ~ 4。
        static readonly int FreeSpaceIdx = 1;

        // SystemLastUpdateDateIdx = Cyclo Systemアップデート日時値データ : 5 ~ 12。
        static readonly int SystemLastUpdateDateIdx = 5;

        // PageSetLastUpdateDateIdx = Cyclo Page set更新日時値データ : 13 ~ 20。
        static readonly int PageSetLastUpdateDateIdx = 13;

        // SystemVersionIdx = Cyclo Systemバージョン値データ : 21 ~ systemバージョン値データ長 - 1。
        static readonly int SystemVersionIdx = 21;

        // 取得用シフト値
        // DonwloadingStatusBitShift = DOWNLOADING_STATUS（MAIN_LOOP_STATUS）を取得するためのビットシフト値。
        static readonly int DonwloadingStatusBitShift = 3;

        // SyvoTorLoginStatusBitShift = SyvoTorLoginStatusを取得するためのビットシフト値。
        static readonly int SyvoTorLoginStatusBitShift = 5;

        // 取得用ビットマスク
        // DownloadingStatusMask = DOWNLOADING_STATUS（MAIN_LOOP_STATUS）を取得するためのビットマスク値。
        // bit3～4をマスクし、0～2をマスクしない。
        // bit3の値 = DONWLOAD_SETTING（DownloadedStatus）
        // bit4の値 = WAITING_LOG_UPLOAD（DownloadedStatus）
        static readonly byte DownloadingStatusMask = Convert.ToByte("00011000", 2);

        // SyvoTorLoginStatusMask = SyvoTorLoginStatusを取得するためのビットマスク値。
        // bit5～6をマスク
        // 0～4、7はマスクしない
        static readonly byte SyvoTorLoginStatusMask = Convert.ToByte("01100000", 2);

        #endregion

        #region publicメソッド

        // コンストラクタ
        public Status(Plugin.BLE.Abstractions.Contracts.ICharacteristic characteristic) : base(characteristic)
        {
        }

        // ステータスデータ取得
        public async Task<StatusData> ReadStatusDataAsync()
        {
            Logger.D(string.Format("[{0}:{1}] Read {2}.", Device.Name, Device.Id, GetType().Name));
            var readValue = await ReadCharacteristicAsync(TaskPriority.Middle);
            if (IsEmptyArray(readValue))
            {
                return null;
            }

            // Only byte 0 becomes bits. BitArray's index 0 is the lowest bit, so byte 0 = 0x2D
            // (00101101) gives logging true, Wi-Fi false and initialized true.
            var statusBits = new BitArray(readValue.Take(WidthOf1Byte).ToArray());
            var isLogging = statusBits[IsLoggingIdx];
            var isWifiConnected = statusBits[IsConnectedWifiIdx];
            var isInitialized = statusBits[IsInitializedIdx];
            // The mask keeps bits 3–4 and the shift brings them down to 0–3. With 0x2D: 0x2D &
            // 0x18 = 0x08, shifted right by 3 gives 1, which is then looked up in
            // DOWNLOADING_STATUS.
            var downloadingStatus =
                EnumUtility.FindFirstOrDefault<DOWNLOADING_STATUS>((readValue[0] & DownloadingStatusMask) >>
                                                                   DonwloadingStatusBitShift);
            // The same pattern applies to bits 5–6. With 0x2D: 0x2D & 0x60 = 0x20, shifted right
            // by 5 gives 1 for the login status lookup.
            var syvoTorLoginStatus = EnumUtility.FindFirstOrDefault<CYCLO_SPHERE_LOGIN_STATUS>((readValue[0] & SyvoTorLoginStatusMask) >> SyvoTorLoginStatusBitShift);
            // Free space overlaps nothing in byte 0 and occupies bytes 1–4. The two Int64 dates
            // follow at 5–12 and 13–20, read in the platform's byte order.
            var freespace = BitConverter.ToInt32(readValue, FreeSpaceIdx);
            var cycloSystemLastUpdateDate = BitConverter.ToInt64(readValue, SystemLastUpdateDateIdx);
            var pageSetLastUpdateDate = BitConverter.ToInt64(readValue, PageSetLastUpdateDateIdx);
            // The version has no length field and covers every byte from index 21 to the end of
            // the value.
            var cycloSystemVersion = Encoding.UTF8.GetString(readValue, SystemVersionIdx, readValue.Length - SystemVersionIdx);

            return new StatusData(isLogging, isWifiConnected, isInitialized, downloadingStatus, syvoTorLoginStatus, freespace, cycloSystemLastUpdateDate, pageSetLastUpdateDate, cycloSystemVersion);
        }

        #endregion
    }
}
