/*
 * Shared helpers. One lookup merges registered cycle computers and pedalling monitor sensors into
 * a single IBLEObject list. Two exception types are defined here. Converters format UTC times and
 * distances using the app's configured date and unit types, reading the configuration on every
 * call. Static utilities cover Unix time conversion, console logging and SHA-1 hex digests.
 */
using System.Collections.Generic;
using System.Linq;
using CacheDataProvider;
using Xamarin.Forms;

namespace DeviceApp.Model.Common
{
    public sealed class BLEObjectAccessor
    {
        public List<IBLEObject> GetRegisterdBleObjects()
        {
            // Starting from an empty IBLEObject sequence lets both lists join as IBLEObject. Cycle
            // computers come first, then sensors, and each call builds a new list.
            return Enumerable.Empty<IBLEObject>()
                .Concat(App.GetCycleComputerAccessor().GetRegisteredCycleComputer())
                .Concat(App.GetPedallingMonitorSensorAccessor().GetRegisteredPedallingMonitorSensors())
                .ToList();
        }
    }

    public class CycleComputerWifiException : System.Exception
    {
        public CycleComputerWifiException()
        {
        }

        public CycleComputerWifiException(string msg) : base(msg)
        {
        }
    }

    public class SyvoTorServiceException : System.Exception
    {
        public SyvoTorServiceException()
        {
        }

        public SyvoTorServiceException(string msg) : base(msg)
        {
        }

        public SyvoTorServiceException(int status, string msg) : base(msg)
        {
            // status is a public field and stays 0 when either of the other constructors is used.
            this.status = status;
        }

        public int status;
    }

    public static class MetricsConverter
    {
        private static Model.DeviceApp.DeviceAppConfig GetDeviceAppConfig()
        {
            return App.GetDeviceAppConfigAccessor().GetDeviceAppConfig();
        }

        public static string ConvertDate(System.DateTime datetime)
        {
            // The input is treated as UTC and shifted to the local time zone before formatting. A
            // DateTime whose Kind is Local makes ConvertTimeFromUtc throw an ArgumentException.
            var dt = System.TimeZoneInfo.ConvertTimeFromUtc(datetime, System.TimeZoneInfo.Local);
            return GetDeviceAppConfig().DateType.ToDateString(dt);
        }

        public static string ConvertDateTime(System.DateTime datetime)
        {
            var dt = System.TimeZoneInfo.ConvertTimeFromUtc(datetime, System.TimeZoneInfo.Local);
            return GetDeviceAppConfig().DateType.ToDateTimeString(dt);
        }

        public static string ConvertDistance(int meter)
        {
            // meter is passed through unchanged; the configured unit type decides the conversion
            // and the text.
            return GetDeviceAppConfig().UnitType.ToDistance(meter);
        }
    }


    // ----------------------------------------
    // Utility
    // ----------------------------------------
    public static class Utility
    {
        public static readonly string LOG_PREFIX_INF = "DeviceApp(INF) : ";
        public static readonly string LOG_PREFIX_DBG = "DeviceApp(DBG) : ";

        /*
         * 指定された時刻(unix time, 秒)をDateTimeに変換して返す
         * @param[in]   unixTimeSec unix時刻(秒)
         * @return              変換後の時刻
         */
        public static System.DateTime ConvertUnixTimeToDateTime(long unixTimeSec)
        {
            // Values outside the range of DateTimeOffset throw ArgumentOutOfRangeException. For
            // example, 60 gives one minute after the Unix epoch, with Kind Utc.
            return System.DateTimeOffset.FromUnixTimeSeconds(unixTimeSec).UtcDateTime;
        }

        /*
         * 指定された時刻(unix time, ms)をDateTimeに変換して返す
         * @param[in]   unixTimeMillisecond unix時刻(ms)
         * @return              変換後の時刻
         */
        public static System.DateTime ConvertUnixMilliTimeToDateTime(long unixTimeMillisecond)
        {
            return System.DateTimeOffset.FromUnixTimeMilliseconds(unixTimeMillisecond).UtcDateTime;
        }

        /*
         * 指定された時刻(DateTime)をUnix timestamp形式に変換して返す
         * @param[in]   dateTime    (変換元)時刻
         * @return              変換後の時刻(unixtime[s])
         */
        public static long ConvertDateTimeToUnixTime(System.DateTime dateTime)
        {
            // The DateTimeOffset constructor follows Kind: Utc gets offset zero, while Local and
            // Unspecified get the local zone's offset. An Unspecified value is therefore read as
            // local time.
            var dt = new System.DateTimeOffset(dateTime);
            return dt.ToUnixTimeSeconds();
        }

        /*
         * 指定された時刻(DateTime)をUnix timestamp形式に変換して返す
         * @param[in]   dateTime    (変換元)時刻
         * @return              変換後の時刻(unixtime[ms])
         */
        public static long ConvertDateTimeToUnixMilliTime(System.DateTime dateTime)
        {
            var dt = new System.DateTimeOffset(dateTime);
            // Same Kind handling as above, at millisecond precision. For example, a UTC value 1.5
            // s after the epoch gives 1500.
            return dt.ToUnixTimeMilliseconds();
        }

        public static void LogException(System.Exception exception)
        {
            System.Console.Error.WriteLine(Utility.LOG_PREFIX_INF + exception.Message);
            System.Console.Error.WriteLine(Utility.LOG_PREFIX_INF + exception.StackTrace);
        }

        public static void LogDbError(object obj)
        {
            // Calls obj.ToString(), so a null obj throws.
            System.Console.Error.WriteLine(Utility.LOG_PREFIX_INF + " Register Error : " + obj.ToString());
        }

        public static void LogInfo(string log)
        {
            System.Console.WriteLine(Utility.LOG_PREFIX_INF + log);
        }

        public static void LogDebug(string log)
        {
        }

        // ----------------------------------------
        // ファイル用のSHA-1(16進テキスト)取得
        // ----------------------------------------
        public static string FileSha1(string filePath)
        {
            if (!System.IO.File.Exists(filePath))
            {
                global::DeviceApp.Common.Logger.W($"not found:{filePath}");
                // A missing file gives an empty string after a warning log, not an exception.
                return "";
            }

            // ReadAllText decodes the file and the text is re-encoded as UTF-8 before hashing. The
            // digest is therefore of the decoded text, not the raw bytes; for example, a leading
            // byte order mark is dropped.
            return CalcSha1HashString(System.IO.File.ReadAllText(filePath));
        }

        // ----------------------------------------
        // SHA-1(16進テキスト)取得
        // ----------------------------------------
        public static string CalcSha1HashString(string text)
        {
            // 文字列をbyte型配列に変換
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(text);

            // SHA-1ハッシュ値を求める
            var sha1 = new System.Security.Cryptography.SHA1CryptoServiceProvider();
            byte[] bytesHash = sha1.ComputeHash(bytes);
            sha1.Clear();

            // byte型配列を16進数に変換して結合

            var result = new System.Text.StringBuilder();
            foreach (var b in bytesHash)
            {
                // Each byte becomes two uppercase hex digits, and ToLower then lowercases them.
                // For example, 0xAB gives "ab", and a 20-byte SHA-1 digest gives 40 characters.
                result.Append(b.ToString("X2"));
            }

            return result.ToString().ToLower();
        }

    }

}
