/*
 * Version helpers that decide how a cycle computer's BLE interface is described and whether a
 * reconnect can keep using it. Firmware strings are split on dots and validated. IsOlder compares
 * their first two parts with the name of a version enum value. GetProtocolVersionOfOldCA600 uses
 * IsOlder to derive a protocol version, characteristic count and certificate length for firmware
 * with no stored protocol version. IsMatchBLEIF accepts a reconnect when the protocol's major part
 * is unchanged and otherwise compares characteristic counts.
 */
using DeviceApp.Common;
using DeviceApp.Model.BLE.CycleComputer.Data;
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using static DeviceApp.View.FirmwareVersionChecker;

namespace DeviceApp.Model.CycleComputer
{
    public static class CA600VersionExtends
    {
        /// <summary>
        /// Maps each listed version to a fixed characteristic count; the last listed version and
        /// any unlisted value return 0.
        /// </summary>
        public static int ToCharacteristicCount(this CA600Version version)
        {
            switch (version)
            {
                case CA600Version.V_20190131_03:
                    return 82;
                case CA600Version.V_20190320_03:
                case CA600Version.V_20190326_03:
                    return 84;
                case CA600Version.V_20190509_03:
                    return 86;
                case CA600Version.V_20190527_03:
                    return 84;
                case CA600Version.V_20190528_03:
                case CA600Version.V_20190611_03:
                    return 86;
                case CA600Version.V_20190625_03:
                default:
                    return 0;
            }
        }
    }

    static public class CycleComputerUtility
    {
        static public class FirmwareVersionChecker
        {
            [Obsolete]
            public static bool IsOlder(string currentVersion, CA600Version targetVersion)
            {
                // Null, empty or malformed strings are all reported as not older.
                if (currentVersion == null || currentVersion == "")
                {
                    Logger.W("FirmwareVersion is null");
                    return false;
                }

                // yyyyMMdd.XY.c.dd 形式

                //日付チェック入れる
                if (!IsValidFirmware(currentVersion))
                    return false;

                // 入力の値はdate.XY.c.dd これを数値化
                // XYのみ
                var versionParts = currentVersion.Split('.');
                // Keeps the date and the second part, so "yyyyMMdd.XY.c.dd" becomes "yyyyMMdd.XY".
                var currentDateXY = versionParts[0] + "." + versionParts[1];
                // 数値化する
                var targetDateXY = targetVersion.ToString().Replace("V_", "").Replace("_", ".");
                // The target's enum name loses "V_" and its remaining underscore becomes a dot,
                // giving the same date.XY shape. CompareTo is culture-aware string ordering; with
                // an eight-digit date and a two-digit second part on both sides, this orders by
                // date and then by that part.
                if (currentDateXY.CompareTo(targetDateXY) < 0)
                {
                    // 古い
                    Logger.I($"{currentVersion} is older than {targetVersion}");
                    return true;
                }

                return false;
            }

            //yyyyMMdd.C.c.dd or yyyyMMdd.CC.c.dd
            public static bool IsValidFirmware(string firmwareVersion)
            {
                // At least three dot-separated parts are required; a null argument throws inside
                // Split.
                var firmArray = firmwareVersion.Split('.');

                if (firmArray.Length < 3)
                {
                    Logger.W("illegal FirmwareVersion format:" + firmwareVersion);
                    return false;
                }

                var yyyymmdd = firmArray[0];

                // The first part must parse exactly as yyyyMMdd; the null provider means the
                // current culture is used.
                if (!DateTime.TryParseExact(yyyymmdd, "yyyyMMdd", null, DateTimeStyles.None, out _))
                {
                    Logger.W("illegal FirmwareVersion format:" + firmwareVersion);
                    return false;
                }

                var cComma = firmArray[1];

                // The pattern is unanchored: the second part passes if it contains two consecutive
                // digits anywhere, so a single digit fails.
                bool match = Regex.IsMatch(cComma, "\\d{2}");
                if (!match)
                {
                    Logger.W("illegal FirmwareVersion format:" + firmwareVersion);
                    return false;
                }

                return true;
            }
        }

        static public class BLEInterfaceChecker
        {
            public static bool IsMatchBLEIF(CycleComputer cycleComputer, ProtocolVersionData protocolVersionData, bool isReconnect)
            {
                // GATTに変更がなければ true
                if (isReconnect)
                {
                    // ProtocolVersionがDB移行前みたいに空はだめ
                    string prevProtocolVersion = cycleComputer.Value.ProtocolVersion;
                    // On reconnect, a missing stored protocol version is derived from the stored
                    // firmware, falling back to P_003.000 when that gives nothing.
                    if (string.IsNullOrEmpty(prevProtocolVersion))
                        prevProtocolVersion = CycleComputerUtility.ProtocolVersionChecker.GetProtocolVersionOfOldCA600(cycleComputer.Value.FirmwareVersion)?.ProtocolVersion 
                            ?? "P_003.000";
                    if (!CycleComputerUtility.ProtocolVersionChecker.IsValidProtocolVersion(prevProtocolVersion))
                    {
                        return false;// 切断
                    }

                    // 取得したBLE IFの情報と、保存されている情報とでメジャーバージョンに変化が無ければ、Characteristic等に変更は発生しないので再接続を継続
                    Logger.D($"prev:[{prevProtocolVersion}] now:[{protocolVersionData.ProtocolVersion}]");
                    // Characters 2–4 are the three-digit major part. For example, a stored
                    // "P_003.000" and a reported "P_003.001" both give "003", so the GATT is
                    // treated as unchanged. Substring throws if the reported string is shorter
                    // than five characters.
                    string tmp = protocolVersionData.ProtocolVersion.Substring(2, 3);// [P_xxx].xxx
                    string prev = prevProtocolVersion.Substring(2, 3); // P_003.[xxx]
                    Logger.D($"prevMajer:[{prev}] nowMajer:[{tmp}]");
                    if (tmp == prev)
                    {
                        Logger.D("Gatt not changed.");
                        return true;
                    }
                }

                // Reached on first connection or when the major part changed: the count the device
                // reports must equal the count this unit expects.
                var count = cycleComputer.GetCharacteristicCount();

                return protocolVersionData.CharacteristicCountInCycom == count;
            }
        }

        static public class ProtocolVersionChecker
        {
            public static ProtocolVersionData GetProtocolVersionOfOldCA600(string firmwareVersion)
            {
                // Returns null for firmware that can't be parsed; otherwise the certificate length
                // is 5 unless the last branch changes it.
                if (string.IsNullOrEmpty(firmwareVersion)
                    || !FirmwareVersionChecker.IsValidFirmware(firmwareVersion))
                    return null;

                int characteristicCount = 0;
                double version = 0;
                byte certificateLength = 5;

                // Bounds are tested oldest first, so the first bound the firmware is older than
                // decides the count and the version. Firmware older than neither bound and not
                // matching the third branch's date gets version 3.
                if (FirmwareVersionChecker.IsOlder(firmwareVersion, CA600Version.V_20190320_03))
                {
                    characteristicCount = CA600Version.V_20190131_03.ToCharacteristicCount();
                    version = 1;
                }
                else if (FirmwareVersionChecker.IsOlder(firmwareVersion, CA600Version.V_20190509_03))
                {
                    characteristicCount = CA600Version.V_20190326_03.ToCharacteristicCount();//84;
                    version = 2;
                }
                else if (firmwareVersion.Contains("20190527"))
                {
                    characteristicCount = CA600Version.V_20190527_03.ToCharacteristicCount();//84;
                    version = 2;
                }
                else
                {
                    characteristicCount = CA600Version.V_20190509_03.ToCharacteristicCount();// 86;
                    version = 3;
                    if (firmwareVersion.Contains("20190624"))
                    {
                        certificateLength = 6;
                    }
                }

                // Three digits on each side of the point, so 3 becomes "P_003.000", the form
                // IsValidProtocolVersion expects.
                string protocolVersion = $"P_{version:000.000}";
                return new ProtocolVersionData(characteristicCount, protocolVersion, certificateLength);
            }

            public static bool IsValidProtocolVersion(string protocolVersion)
            {
                try
                {
                    // Unanchored, and the dot matches any character, so any string containing
                    // "P_", three digits, one character and three digits passes. A null argument
                    // throws inside IsMatch, which is logged and returned as false.
                    return Regex.IsMatch(protocolVersion, "P_[0-9]{3}.[0-9]{3}");
                }
                catch (Exception e)
                {
                    Logger.LogException(e);
                    return false;
                }
            }
        }
    }
}
