/*
 * Fetches current wind data, and sea-level pressure when present, for a latitude and longitude
 * from the OpenWeatherMap current-weather endpoint, and turns it into a
 * WeatherInfoDownloader.Result. A static flag refuses a second call while one is running, and the
 * finally block clears it on every path after it was set. Null means a refused duplicate call, a
 * non-OK status, an exception or a body that is not a JSON object. A Result with isSuccess false
 * means the body parsed but the wind object, or its speed or deg, was missing.
 */
using DeviceApp.Common;
using Newtonsoft.Json.Linq;
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace DeviceApp.Model.Weather
{
    public class OpenWeatherMap
    {
        private static readonly string ApiKey = "YOUR_OPENWEATHERMAP_API_KEY";
        /// <summary>
        /// {0} and {1} take lat and lon and {2} the key; the property is public and settable.
        /// </summary>
        public static string URL_OWM_INFO { get; set; } =
            "https://api.openweathermap.org/data/2.5/weather?lat={0}&lon={1}&appid={2}";

        /// <summary>
        /// A ten-second timeout (0 h, 0 min, 10 s); when it expires, GetAsync throws and the outer
        /// catch turns that into null.
        /// </summary>
        private static HttpClient WeatherHttpClient = new HttpClient() { Timeout = new TimeSpan(0, 0, 10) };

        // 取得動作中に再度実行されるとfailする(Windなしで他を返してしまう) ので、実行ガードを行う
        private static bool isDownloading = false;
        /// <summary>
        /// OWM(Open Weather Mapping )に接続して 情報取得を試みる
        /// 情報取得の成否に関わらず、自プロセス内の isDownloading管理フラグは戻る。
        /// </summary>
        /// <param name="lat">緯度</param>
        /// <param name="lon">経度</param>
        /// <returns>成功時はresult.isSuccess == true 失敗時はresult.isSuccess == false が返る。</returns>
        public static async Task<WeatherInfoDownloader.Result> DownloadAsync(double lat, double lon)
        {

            // A call made while another is still in progress gets null, the same value as a failed
            // download, so callers cannot tell the two apart.
            if (isDownloading)
            {
                // 動作中 動作中に再度実行されるとfailする(Windなしで他を返してしまう) ので、重複実行を許可しない
                // 逐次動作前提で開発しているため、ここを通過するケースは無いはずだが・・・。
                return null;
            }
            isDownloading = true;

            // ヘッダ情報初期化
            WeatherHttpClient.DefaultRequestHeaders.Clear();

            // The position goes in with a decimal point whatever the phone's language.
            string url = string.Format(System.Globalization.CultureInfo.InvariantCulture, URL_OWM_INFO, lat, lon, ApiKey);
            // The same URL with the key replaced by ***, used in every log line instead of the
            // real request URL.
            string logUrl = string.Format(System.Globalization.CultureInfo.InvariantCulture, URL_OWM_INFO, lat, lon, "***");
            try
            {
                DebugModeUtility.WriteILog("Start Download from OWM:" + logUrl);
                HttpResponseMessage response = await WeatherHttpClient.GetAsync(url);
                // The body is read before the status check so that error responses can be logged
                // in full.
                string jsonString = await response.Content.ReadAsStringAsync();
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    // response != 200
                    DebugModeUtility.WriteELog("Response code ng:"
                    + response.StatusCode.ToString() + ":"
                    + logUrl);
                    DebugModeUtility.WriteELog("Response:" + jsonString);
                    return null;
                }

                JObject root = null;
                try
                {
                    root = JObject.Parse(jsonString);
                }
                catch
                {
                    DebugModeUtility.WriteELog("Json parse failure:" + jsonString);
                }

                if (root == null)
                {
                    // rootObjectなし
                    return null;
                }

                if (!root.ContainsKey("wind"))
                {
                    //
                    // 目的項目なし (空の可能性もある)
                    //
                    DebugModeUtility.WriteELog("Not found wind:" + jsonString);

                    // Only isSuccess is set here, so windSpeed and windDeg keep their -1 defaults
                    // and lat, lon and seaLevel are 0. WeatherInfoDownloader still registers these
                    // values because the result is not null.
                    return new WeatherInfoDownloader.Result()
                    {
                        isSuccess = false
                    };
                }

                JObject wind = (JObject)root["wind"];
                if (wind.Type != JTokenType.Object)
                {
                    //
                    // 目的項目異常データ
                    //
                    DebugModeUtility.WriteELog("Illegal json data:" + jsonString);

                    return new WeatherInfoDownloader.Result()
                    {
                        isSuccess = false
                    };
                }

                JValue speed = (JValue)0;
                JValue deg = (JValue)0;
                if (!wind.ContainsKey("speed")
                 || !wind.ContainsKey("deg"))
                {
                    //
                    // Windオブジェクトに必要なメンバーがありません。
                    //
                    DebugModeUtility.WriteELog("Lack of wind information:" + jsonString);

                    return new WeatherInfoDownloader.Result()
                    {
                        isSuccess = false
                    };
                }
                // The (double) and (int) conversions below accept integer or float tokens; for
                // example speed 4.1 and deg 250 give windSpeed 4.1 and windDeg 250.
                speed = (JValue)wind["speed"];
                deg = (JValue)wind["deg"];

                // Stays 0 when main or sea_level is absent, so a seaLevel of 0 means the response
                // carried no value.
                JValue seaLevel = (JValue)0; // 海面気圧情報があればここに格納される

                if (root.ContainsKey("main"))
                {
                    JObject main = (JObject)root["main"];

                    if (main.Type == JTokenType.Object)
                    {
                        if (main.ContainsKey("sea_level"))
                        {
                            seaLevel = (JValue)main["sea_level"];
                        }
                    }
                }
                DebugModeUtility.WriteILog("Download from OWM is complete:");

                // 値実態を取得して返す。
                return new WeatherInfoDownloader.Result()
                {
                    isSuccess = true,
                    lat = lat,
                    lon = lon,
                    windSpeed = (double)speed,
                    windDeg = (int)deg,
                    seaLevel = (double)seaLevel,
                };
            }
            catch (Exception e)
            {
                DebugModeUtility.WriteELog("Failure Download! :" + e.Message);
            }
            finally
            {
                // Also runs after the returns inside the try, so the flag is cleared on every path
                // that set it.
                isDownloading = false;
            }
            return null;
        }
    }
}
