/*
 * Downloads wind data for a position and stores it in the current cycle computer's wind
 * information config, stamped with the position and the local time. Any non-null result is
 * registered, including one with isSuccess false, whose wind fields then hold -1 and whose
 * seaLevel is 0; a null result registers nothing. The Result is returned unchanged either way.
 */
using DeviceApp.Common;
using DeviceApp.Model.CycleComputer.Config.Device;
using System;
using System.Threading.Tasks;

namespace DeviceApp.Model.Weather
{
    public class WeatherInfoDownloader
    {
        /// <summary>
        /// 引数の緯度、経度情報をもとに Weather情報を集める。
        /// 必要に応じてOWMに接続して情報を集める。
        /// </summary>
        /// <param name="lat">緯度</param>
        /// <param name="lon">経度</param>
        /// <returns></returns>
        public static async Task<Result> GetWeatherInfoAsync(double lat, double lon)
        {
            // OWMに接続して情報を取得する
            Result result = await OpenWeatherMap.DownloadAsync(lat, lon);

            if (result != null)
            {
                // ここに到着するケースでは、isSuccessいづれの場合も 情報は更新済みとする。
                WindInformation candidateWindInfo = App.GetCycleComputerAccessor().GetCurrentCycleComputer().CreateWindInformation();
                candidateWindInfo.Value.Latitude = lat;
                candidateWindInfo.Value.Longitude = lon;
                candidateWindInfo.Value.LastRegisteredWindInfoDateTime = DateTime.Now;

                candidateWindInfo.Value.WindDirection = result.windDeg;
                candidateWindInfo.Value.WindVelocity = result.windSpeed;
                candidateWindInfo.Value.SeaLevel = result.seaLevel;

                DebugModeUtility.WriteDLog(string.Format("Register WindInformation : lon[{0}]lat[{1}]Direction[{2}]Velocity[{3}]Level[{4}]",lon,lat,result.windDeg,result.windSpeed,result.seaLevel));
                candidateWindInfo.RegisterConfig();
            }

            // 取得結果を返す
            return result;
        }

        /// <summary>
        /// OWM情報を返す
        /// </summary>
        public class Result
        {
            public bool isSuccess;
            /// <summary>
            /// -1 marks wind values that no download filled in; seaLevel defaults to 0.
            /// </summary>
            public double windSpeed = -1;
            public int windDeg = -1;
            public double lat;
            public double lon;
            public double seaLevel;
        }
    }
}
