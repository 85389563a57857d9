/*
 * Holds an immutable status snapshot: logging and Wi-Fi flags, initialization, download and login
 * states, free space, system version and two last-update times. The constructor converts both
 * update times from Unix milliseconds.
 */
using CacheDataProvider;
using System;
using System.ComponentModel.Design;
using System.Diagnostics;

namespace DeviceApp.Model.BLE.CycleComputer.Data
{
    /// <summary>
    /// The debugger view shows only the logging and Wi-Fi flags.
    /// </summary>
    [DebuggerDisplay("{IsLogging},{IsConnectedWifi}")]
    public class StatusData
    {
        public bool IsLogging { get; }
        public bool IsConnectedWifi { get; }
        public bool IsInitialized { get; }
        public DOWNLOADING_STATUS DownloadingStatus { get; }
        public CYCLO_SPHERE_LOGIN_STATUS LoginStatus { get; }
        public int FreeSpace { get; }

        public DateTime SystemLastUpdateDate { get; }
        public DateTime PageSetLastUpdateDate { get; }
        public string SystemVersion { get; }

        public StatusData(bool isLogging, bool isConnectedWifi, bool isInitialized, DOWNLOADING_STATUS status, CYCLO_SPHERE_LOGIN_STATUS login, 
            int freeSpace, long systemLastUpdateDate, long pageSetLastUpdateDate, string systemVersion)
        {
            IsLogging = isLogging;
            IsConnectedWifi = isConnectedWifi;
            IsInitialized = isInitialized;
            DownloadingStatus = status;
            LoginStatus = login;
            FreeSpace = freeSpace;
            // FromUnixTimeMilliseconds gives a value with zero offset, so both properties hold UTC
            // clock times with unspecified kind. Inputs outside its supported range throw
            // ArgumentOutOfRangeException.
            SystemLastUpdateDate = DateTimeOffset.FromUnixTimeMilliseconds(systemLastUpdateDate).DateTime;
            PageSetLastUpdateDate = DateTimeOffset.FromUnixTimeMilliseconds(pageSetLastUpdateDate).DateTime;
            SystemVersion = systemVersion;
        }
    }
}
