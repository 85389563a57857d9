/*
 * Keeps a cached A-GPS assistance file up to date and sends it to the current cycle computer.
 * DownloadAGPSInformationAsync first checks two things: the device's A-GPS setting must be on, and
 * the cached file must be at least four hours old. It then fetches the data over HTTP while
 * holding the shared BLE semaphore and writes it to the app's A-GPS path. DownloadAndTransmit runs
 * that download and then the transmit step. RemoveAGPSInformation deletes the cached file when the
 * setting is off.
 */
using System;
using System.IO;
using Xamarin.Forms;
using DeviceApp.Model.CycleComputer.Config;
using DeviceApp.Common;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;
using DeviceApp.Model.CycleComputer;

namespace DeviceApp.Model.AGPS
{
    public class AGPSAccessor
    {
        /// <summary>
        /// Being settable, the endpoint can be changed at runtime; the query built below replaces
        /// any query string this URL already carries.
        /// </summary>
        public static string AGPS_URL { get; set; } = "https://offline-live1.services.u-blox.com/GetOfflineData.ashx";
        private static readonly string TOKEN = "YOUR_AGPS_TOKEN";
        private static readonly string GNSS = "gps";
        private static readonly int PERIOD = 5;
        private static readonly int RESOLUTION = 1;
        /// <summary>
        /// Minimum age of the cached file, in seconds, before a new download is tried: 4 × 60 × 60
        /// = 14400.
        /// </summary>
        private static readonly long IGNORE_SECONDS = 4 * 60 * 60; // 4 hour(s)

        public AGPSAccessor() { }

        /// <summary>
        /// Transmits only after a download actually happened. When the download is skipped (fresh
        /// file or setting off) or fails, this returns false without calling the transmit step.
        /// </summary>
        public async static Task<Boolean> DownloadAndTransmit()
        {
            if (!await DownloadAGPSInformationAsync())
            {
                return false;
            }

            return await SyncCycleComputer.AGpsTransmitToCycleComputer();
        }

        public static void RemoveAGPSInformation()
        {
            string fullPath = DeviceAppPath.AGpsFileFullPath();
            if (File.Exists(fullPath))
            {
                File.Delete(fullPath);
            }
        }

        /// <summary>
        /// Returns true only when a new file was fetched and written; both skips and failures
        /// return false.
        /// </summary>
        public async static Task<Boolean> DownloadAGPSInformationAsync()
        {
            var cycleCoputer = App.GetCycleComputerAccessor().GetCurrentCycleComputer();
            // A null current computer skips this check, so a download can still happen with no
            // device selected. A disabled A-GPS setting also deletes the cached file.
            if (cycleCoputer != null && !cycleCoputer.CreateAGPSConfig().Value.Validation)
            {
                Logger.D("none use setting, A-GPS");
                RemoveAGPSInformation();
                return false;
            }

            var fullPath = DeviceAppPath.AGpsFileFullPath();
            if (File.Exists(fullPath))
            {
                // File times count 100-nanosecond ticks since 1601 UTC, so dividing by 10,000,000
                // gives whole seconds. GetLastWriteTime returns local time and ToFileTimeUtc
                // converts it, so both values share one timebase. Example: a file written 3 hours
                // ago gives an interval of 10800, below 14400, and the download is skipped.
                long ticks2Second = 10 * 1000 * 1000;
                var lastModified = File.GetLastWriteTime(fullPath);
                long lastModifiedSeconds = lastModified.ToFileTimeUtc();
                lastModifiedSeconds /= ticks2Second;
                var now = System.DateTime.Now;
                long nowSeconds = now.ToFileTimeUtc();
                nowSeconds /= ticks2Second;
                Logger.D("DateTime:" + lastModifiedSeconds.ToString() + ":" + nowSeconds.ToString());
                long interval = nowSeconds - lastModifiedSeconds;
                if (interval < IGNORE_SECONDS)
                {
                    Logger.D("A-GPS download skip:" + interval.ToString());
                    return false;
                }
            }

            // Holds the BLE semaphore shared with the sync code for the whole download; the
            // release below is reached on both the success path and the caught-failure path.
            await SyncCycleComputer.SemaphoreForBLE.WaitAsync().ConfigureAwait(false);

            var result = true;
            try
            {
                var SettingHttpClient = new HttpClient();
                SettingHttpClient.MaxResponseContentBufferSize = 512000;

                var serverUri = new UriBuilder(AGPS_URL);
                // Parsing an empty string gives an empty collection whose ToString emits
                // URL-encoded key=value pairs joined with '&'.
                var query = HttpUtility.ParseQueryString(string.Empty);
                query["token"] = TOKEN;
                query["gnss"] = GNSS;
                query["period"] = PERIOD.ToString();
                query["resolution"] = RESOLUTION.ToString();

                serverUri.Query = query.ToString();

                var response = await SettingHttpClient.GetAsync(serverUri.Uri);
                // Non-success statuses are thrown as exceptions so they share the logging and
                // false result of the catch block.
                if (response.IsSuccessStatusCode)
                {
                    var responseBodyAsText = await response.Content.ReadAsStreamAsync();
                    Logger.D("A-GPS length=" + responseBodyAsText.Length.ToString());

                    // The A-GPS directory must exist before the file can be created; if it cannot
                    // be created, that is reported through the same catch path.
                    if (DeviceAppPath.SafeCreateDirectory(DeviceAppPath.GetAGPSDirectory()))
                    {
                        // The old file is removed first because FileMode.CreateNew throws when the
                        // file already exists; File.Delete does nothing when no file is there.
                        File.Delete(fullPath);
                        using (FileStream fs = new FileStream(fullPath, FileMode.CreateNew, FileAccess.Write))
                        {
                            int size = 1024;
                            byte[] buffer = new byte[size];
                            int resultSize;
                            // Copies the response stream in 1024-byte chunks until Read returns 0
                            // at end of stream, writing only the bytes actually read.
                            while ((resultSize = responseBodyAsText.Read(buffer, 0, buffer.Length)) > 0)
                            {
                                fs.Write(buffer, 0, resultSize);
                            }
                        }
                        Logger.D("A-GPS saved to file.");
                    }
                    else
                    {
                        throw new Exception("AGPS Directory Cannot Create.");
                    }
                }
                else
                {
                    throw new Exception(response.ReasonPhrase);
                }
            }
            catch (Exception e)
            {
                // Network, status, directory and file errors all end here: they are logged and
                // turned into a false result instead of propagating.
                Logger.LogException(e);
                result = false;
                if (App.GetDeviceAppConfigAccessor().GetDeviceAppConfig().EnableDebug)
                {
                    // The alert appears only in debug mode. It is marshalled to the main thread
                    // because, after ConfigureAwait(false), this code may be running on a pool
                    // thread.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await Application.Current.MainPage.DisplayAlert(string.Empty, "AGPSファイルをサーバーからダウンロードできませんでした", "OK");
                    });
                }
            }

            SyncCycleComputer.SemaphoreForBLE.Release();
            return result;
        }
    }
}
