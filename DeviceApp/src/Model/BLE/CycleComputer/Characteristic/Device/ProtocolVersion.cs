/*
 * Reads the protocol version record through the generic information-type exchange of its base
 * class. The response is decoded field by field at fixed offsets placed after the info-type
 * header. A 9-byte UTF-8 version string comes first, then a 2-byte characteristic count, then a
 * 1-byte DB version. An empty response gives null.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using DeviceApp.Model.BLE.CycleComputer.Data;

namespace DeviceApp.Model.BLE.CycleComputer.Characteristic.Device
{
    // プロトコルバージョンクラス
    class ProtocolVersion : GenericCommunicationBase
    {
        #region 定数、列挙型、構造体

        // プロトコルバージョンデータ取得用Offset
        static readonly OffsetData ProtocolVersionOffset = new OffsetData(InfoTypeOffset.NextOffset, 9, 0);
        /// <summary>
        /// Each field starts at the previous field's NextOffset, so changing one field's length or
        /// order moves the start of every later field.
        /// </summary>
        static readonly OffsetData CharacteristicCountOffset = new OffsetData(ProtocolVersionOffset.NextOffset, 2, 0);
        static readonly OffsetData DBVersionOffset = new OffsetData(CharacteristicCountOffset.NextOffset, 1, 0);

        #endregion

        #region publicメソッド

        // コンストラクタ
        public ProtocolVersion(Plugin.BLE.Abstractions.Contracts.ICharacteristic characteristic) : base(characteristic, INFORMATION_TYPE.PROTOCOL_VERSION)
        {
        }

        // プロトコルバージョンデータ取得
        public async Task<ProtocolVersionData> ReadProtocolVersionAsync()
        {
            // The lambda parses the bytes that ReadGenericCommunication hands it, and its return
            // value is what this method returns.
            return await ReadGenericCommunication(versionBytes =>
            {
                if (IsEmptyArray(versionBytes))
                {
                    return null;
                }

                // The version is decoded as UTF-8 over exactly the 9 declared bytes, so any
                // padding bytes in that range stay in the string.
                var protocolVersion = Encoding.UTF8.GetString(versionBytes, ProtocolVersionOffset.Offset,
                    ProtocolVersionOffset.Length);
                var characteristicCount = BitConverter.ToUInt16(versionBytes, CharacteristicCountOffset.Offset);
                var dbVersion = versionBytes[DBVersionOffset.Offset];
                return new ProtocolVersionData(characteristicCount, protocolVersion, dbVersion);
            });
        }

        #endregion
    }
}
