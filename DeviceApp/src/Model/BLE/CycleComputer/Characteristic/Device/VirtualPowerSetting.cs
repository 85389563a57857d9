/*
 * Reads and writes one bike's virtual power settings through the generic information-type exchange
 * of its base class. After the info-type header come a 1-byte enable flag and a 1-byte bike ID.
 * Six 2-byte fields follow: bike weight, accessory weight, rolling resistance, wind direction,
 * wind velocity and air resistance. Each scaled field is divided by its OffsetData Cofficient on
 * read and multiplied by it on write. A read returns null when the bike ID differs from the one
 * requested.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DeviceApp.Common;
using DeviceApp.Model.BLE.CycleComputer.Data;

namespace DeviceApp.Model.BLE.CycleComputer.Characteristic.Device
{
    // 仮想パワー設定取得クラス
    class VirtualPowerSetting : GenericCommunicationBase
    {
        #region 定数、列挙型、構造体

        // 情報取得用サイズ、インデックス
        static readonly OffsetData EnableVirtualPowerOffset = new OffsetData(InfoTypeOffset.NextOffset, 1, 0);
        /// <summary>
        /// Each field starts at the previous field's NextOffset, so reordering or resizing one
        /// field moves every later field. The write below must append values in this same order.
        /// </summary>
        static readonly OffsetData BikeIdOffset = new OffsetData(EnableVirtualPowerOffset.NextOffset, 1, 0);
        static readonly OffsetData BikeWeightOffset = new OffsetData(BikeIdOffset.NextOffset, sizeof(short), 1);
        static readonly OffsetData AccessaryWeightOffset = new OffsetData(BikeWeightOffset.NextOffset, sizeof(short), 1);
        static readonly OffsetData RollingResistanceCoefficientOffset = new OffsetData(AccessaryWeightOffset.NextOffset, sizeof(short), 4);
        /// <summary>
        /// Wind direction's Cofficient is 0 and is never used. Its raw value is looked up as a
        /// DIRECTION enum rather than scaled.
        /// </summary>
        static readonly OffsetData WindDirectionOffset = new OffsetData(RollingResistanceCoefficientOffset.NextOffset, sizeof(short), 0);
        static readonly OffsetData WindVelocityOffset = new OffsetData(WindDirectionOffset.NextOffset, sizeof(short), 2);
        static readonly OffsetData AirResistanceCoefficientOffset = new OffsetData(WindVelocityOffset.NextOffset, sizeof(short), 3);

        #endregion

        #region publicメソッド

        // コンストラクタ
        public VirtualPowerSetting(Plugin.BLE.Abstractions.Contracts.ICharacteristic characteristic) : base(characteristic, INFORMATION_TYPE.WIND_SETTINGS)
        {}

        // 仮想パワー設定取得取得
        public async Task<CacheDataProvider.Table.VirtualPowerSettingTable> ReadVirtualPowerSettingAsync(int bikeId)
        {
            return await ReadGenericCommunication(windSettingsBytes =>
            {
                // Each scaled value is the raw UInt16 divided by its field's Cofficient. The
                // enable flag is true only when its byte is exactly 1, so any other nonzero byte
                // reads as disabled.
                var result = new CacheDataProvider.Table.VirtualPowerSettingTable()
                {
                    IsEnableVirtualPower = windSettingsBytes[EnableVirtualPowerOffset.Offset] == 1,
                    BikeID = windSettingsBytes[BikeIdOffset.Offset],
                    BikeWeight = (double)BitConverter.ToUInt16(windSettingsBytes, BikeWeightOffset.Offset) / BikeWeightOffset.Cofficient,
                    AccessaryWeight =(double)BitConverter.ToUInt16(windSettingsBytes, AccessaryWeightOffset.Offset) / AccessaryWeightOffset.Cofficient,
                    Crr =(double)BitConverter.ToUInt16(windSettingsBytes, RollingResistanceCoefficientOffset.Offset) / RollingResistanceCoefficientOffset.Cofficient,
                    WindDirection = EnumUtility.FindFirstOrDefault<CacheDataProvider.DIRECTION>(BitConverter.ToUInt16(windSettingsBytes, WindDirectionOffset.Offset)),
                    WindVelocity =(double)BitConverter.ToUInt16(windSettingsBytes, WindVelocityOffset.Offset) / WindVelocityOffset.Cofficient,
                    CdA = (double)BitConverter.ToUInt16(windSettingsBytes, AirResistanceCoefficientOffset.Offset) / AirResistanceCoefficientOffset.Cofficient
                };

                // Settings for a different bike than the one requested are discarded as null.
                return result.BikeID == bikeId ? result : null;
            });
        }

        // 仮想パワー設定書き込み
        public async Task<GenericWriteResultData> WriteVirtualPowerSettingAsync(CacheDataProvider.Table.VirtualPowerSettingTable windSettings)
        {
            return await WriteGenericCommunication(() =>
            {
                // The enable flag is sent as 1 or 0 and the bike ID as a single byte, filling the
                // two 1-byte fields ahead of the 2-byte values.
                var sendData = new List<byte>(){windSettings.IsEnableVirtualPower ? (byte)1 : (byte)0 ,
                                        (byte)windSettings.BikeID,
                                        };
                // Each scaled field is multiplied by the same Cofficient used on read and rounded
                // to the nearest integer before the 16-bit cast, so a value read and written back
                // keeps its raw integer.
                sendData.AddRange(BitConverter.GetBytes((short)Math.Round(windSettings.BikeWeight * BikeWeightOffset.Cofficient)));
                sendData.AddRange(BitConverter.GetBytes((short)Math.Round(windSettings.AccessaryWeight * AccessaryWeightOffset.Cofficient)));
                sendData.AddRange(BitConverter.GetBytes((short)Math.Round(windSettings.Crr * RollingResistanceCoefficientOffset.Cofficient)));
                // Wind direction is sent as its enum value cast to short, without scaling,
                // mirroring the enum lookup on read.
                sendData.AddRange(BitConverter.GetBytes((short)windSettings.WindDirection));
                sendData.AddRange(BitConverter.GetBytes((short)Math.Round(windSettings.WindVelocity * WindVelocityOffset.Cofficient)));
                sendData.AddRange(BitConverter.GetBytes((short)Math.Round(windSettings.CdA * AirResistanceCoefficientOffset.Cofficient)));
                return sendData.ToArray();
            });
        }
        #endregion
    }
}
