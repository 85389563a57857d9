/*
 * Holds protocol information: a characteristic count, a protocol version string and a database
 * version. The database version arrives as a byte and is widened to int, so it always lies between
 * 0 and 255.
 */
using System.Diagnostics;

namespace DeviceApp.Model.BLE.CycleComputer.Data
{
    [DebuggerDisplay("{CharacteristicCountInCycom}, {ProtocolVersion}, {DBVersion}")]
    public class ProtocolVersionData
    {
        public int CharacteristicCountInCycom { get; }
        public string ProtocolVersion { get; }
        public int DBVersion { get; }

        public ProtocolVersionData(int count, string protocolVersion, byte dbVersion)
        {
            CharacteristicCountInCycom = count;
            ProtocolVersion = protocolVersion;
            DBVersion = dbVersion;
        }
    }
}
