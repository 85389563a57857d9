/*
 * Answers the cycle computer's location reports with wind and weather data. When auto wind is
 * enabled for CycomID, start subscribes to the accessor's location event and asks the device to
 * notify. Each report then builds a WeatherInfoDownloader.Result, either from wind information
 * registered less than ten minutes ago or by downloading for the reported coordinates. The result
 * is written back to the device and WeatherInfoUpdated is raised. isNotifying makes start and stop
 * idempotent, and isSendingWeatherInfo drops reports that arrive while an earlier one is still
 * being answered.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using DeviceApp.Common;
using DeviceApp.Model.BLE.CycleComputer;
using DeviceApp.Model.BLE.CycleComputer.EventArgs;
using DeviceApp.Model.DataProvider;
using DeviceApp.Model.Weather;

namespace DeviceApp.Model.CycleComputer.Config.Device
{
    public class LocationNotification
    {
        public int CycomID { get; set; }
        public String BleID { get; set; }

        private bool isNotifying = false;
        private bool isSendingWeatherInfo = false;

        public event EventHandler WeatherInfoUpdated;

        private ICycleComputerBLEAccessor bleAccessor = CycleComputerAccessor.GetBLEAccessor();

        public LocationNotification(int cycomId, string bleId)
        {
            CycomID = cycomId;
            BleID = bleId;
        }

        public async Task StartLocationNotificationAsync()
        {
            try
            {
                // Both conditions are needed. With auto wind disabled, start does nothing, and a
                // second start while already notifying is skipped.
                if (DataProviderAccessor.GetCacheDataProvider().IsEnableAutoWind(CycomID) 
                    && !isNotifying)
                {
                    DebugModeUtility.WriteILog("Start Location Notification");

                    // The handler is attached before the request. isNotifying is set only after
                    // the request succeeds, and on failure the handler is removed, so a retry
                    // subscribes just once.
                    bleAccessor.LocationNotified += BleAccessor_LocationNotified;
                    await bleAccessor.StartLocationNotificationAsync(BleID);
                    isNotifying = true;
                }
            }
            catch (Exception e)
            {
                Logger.LogException(e);
                bleAccessor.LocationNotified -= BleAccessor_LocationNotified;
            }
        }

        public async Task StopLocationNotificationAsync()
        {
            try
            {
                if (isNotifying)
                {
                    DebugModeUtility.WriteILog("Stop Location Notification");
                    // Cleared before the await, so a repeated stop during the request does
                    // nothing.
                    isNotifying = false;
                    await bleAccessor.StopLocationNotificationAsync(BleID);
                    bleAccessor.LocationNotified -= BleAccessor_LocationNotified;
                }
            }
            catch (Exception e)
            {
                Logger.W(e.Message);
            }
        }

        private async void BleAccessor_LocationNotified(object sender, LocationNotifiedEventArgs e)
        {
            // The handler is async void, so a new location report can arrive while the previous
            // one is still awaiting. Such reports are dropped, not queued.
            if (isSendingWeatherInfo) return;
            isSendingWeatherInfo = true;
            try
            {
            DebugModeUtility.WriteILog("Notify Location.");

            WeatherInfoDownloader.Result result;

            // Wind information comes from the registered cycle computer whose BleID matches this
            // one.
            var wind = (from c in App.GetCycleComputerAccessor().GetRegisteredCycleComputer()
                          where c.BleID == this.BleID
                          select c).FirstOrDefault().CreateWindInformation();

            // A value of -1 in either direction or velocity means no registered wind, so the
            // weather service is queried instead.
            if (wind.Value.WindDirection != -1 && wind.Value.WindVelocity != -1)
            {
                // Registered values are reused only when less than ten minutes old. For example, a
                // value registered 9.5 minutes ago is reused, and one registered 10 minutes ago
                // triggers a download.
                if ((DateTime.Now - wind.Value.LastRegisteredWindInfoDateTime).TotalMinutes < 10)
                {
                    //登録した情報を示す
                    DebugModeUtility.WriteDLog("Return registered weather data.");
                    result = new WeatherInfoDownloader.Result()
                    {
                        isSuccess = true,
                        lat = wind.Value.Latitude,
                        lon = wind.Value.Longitude,
                        windDeg = wind.Value.WindDirection,
                        windSpeed = wind.Value.WindVelocity,
                        seaLevel = wind.Value.SeaLevel,
                    };
                }
                else
                {
                    result = await WeatherInfoDownloader.GetWeatherInfoAsync(e.Latitude, e.Longitude);
                }
            }
            else
            {
                result = await WeatherInfoDownloader.GetWeatherInfoAsync(e.Latitude, e.Longitude);
            }

            if (result != null)
            {
                DebugModeUtility.WriteILog(String.Format(
                    "WeatherInfo [lat:{0} lon:{1} deg:{2} speed:{3} seaLevel:{4}]",
                    result.lat, result.lon, result.windDeg, result.windSpeed, result.seaLevel));
            }
            else
            {
                DebugModeUtility.WriteELog("weather information is null.");
                // A null download is replaced by an empty result with isSuccess false, so the
                // device still gets a reply.
                result = new WeatherInfoDownloader.Result();
                result.isSuccess = false;
            }

            await CycleComputerAccessor.GetBLEAccessor()
                .WriteWeatherInformationAsync(BleID, result);

            // Raised only after the write completes. An exception in the lookup, download or write
            // skips it and is logged.
            WeatherInfoUpdated?.Invoke(this, new EventArgs());
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
            finally
            {
                // Cleared after the reply whether or not it succeeded, so later position updates
                // are handled.
                isSendingWeatherInfo = false;
            }
        }
    }
}
