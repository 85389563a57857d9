/*
 * Helpers for TrainingPeaks: TokenRefresh uses the stored refresh token to obtain a new access and
 * refresh token and saves both on the account. The remaining methods build and parse workout file
 * names of the form title_day_trainingpeaksID.fit, which identify TrainingPeaks files and let the
 * id and day be read back.
 */
using System.Text.RegularExpressions;
using System.Net.Http;
using System.Threading;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System;
using DeviceApp.Model.ServiceProvider;
using DeviceApp.View;
using OAuthAccountSignIn = DeviceApp.View.OAuthAccountSignIn;

namespace DeviceApp.Model.TrainingPeaks {
    using Common = global::DeviceApp.Common;

    class TPeaksUtility {
        /// <summary>
        /// Returns false when there is no network, no stored access token, a non-OK response or a
        /// malformed body. It returns true only after the new tokens have been saved. A new
        /// HttpClient is created for each call.
        /// </summary>
        public static async System.Threading.Tasks.Task<bool> TokenRefresh(System.Threading.CancellationTokenSource cts) {
            if (!App.GetDeviceAppConfigAccessor().CanDownload()) {
                Common.Logger.D("invalid network");
                return false;
            }

            Common.Logger.D("start TokenRefresh:");
            var client = new HttpClient();
            var tpeaksAccount = App.GetServiceProviderAccessor().GetAccount(CacheDataProvider.SERVICE_KIND.TRAINING_PEAKS);

            if (tpeaksAccount == null || string.IsNullOrEmpty(tpeaksAccount.AccessToken)) {
                Common.Logger.E("not saved access token");
                return false;
            }
            var accessToken = tpeaksAccount.AccessToken;
            var retentionToken = tpeaksAccount.RefreshToken;

            // refresh_tokenを取得
            var headers = client.DefaultRequestHeaders;
            headers.Clear();
            headers.Add("authorization", "Bearer " + accessToken);
            string clientId;
            string clientSecret;
            // Any platform other than iOS uses the Android client credentials.
            if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.iOS) {
                clientId = OAuthAccountSignIn.Constants.TrainingPeaksClientid_iOS;
                clientSecret = OAuthAccountSignIn.Constants.TrainingPeaksClientCecret_iOS;
            }
            else {
                clientId = OAuthAccountSignIn.Constants.TrainingPeaksClientid_Android;
                clientSecret = OAuthAccountSignIn.Constants.TrainingPeaksClientCecret_Android;
            }
            // A standard OAuth 2.0 refresh_token grant, sent as a form-encoded POST.
            var formData = new FormUrlEncodedContent(new Dictionary<string, string> {
                { "client_id", clientId },
                { "client_secret", clientSecret },
                { "grant_type", "refresh_token" },
                { "refresh_token", retentionToken }
            });

            var response = await client.PostAsync(OAuthAccountSignIn.Constants.TrainingPeaksAccessTokenUrl, formData, cts.Token);
            if (response.StatusCode != System.Net.HttpStatusCode.OK) {
                Common.Logger.W("refresh token failure:" + response.StatusCode.ToString());
                return false;
            }
            var responseStr = await response.Content.ReadAsStringAsync();

            try {
                // responseのJSONパース/エラーチェック
                JObject json = JObject.Parse(responseStr);
                // Throwing here lands in the catch below, so a missing key is logged as a parse
                // failure and returns false.
                if (!json.ContainsKey("access_token") || !json.ContainsKey("refresh_token")) {
                    throw new Exception("not found access_token/refresh_token");
                }
                JValue resAccessToken = (JValue)json["access_token"];
                JValue resRefreshToken = (JValue)json["refresh_token"];
                // Only the refresh token's type is checked. A non-string, non-null access token
                // makes the cast below throw, which the catch also turns into false.
                if ((resRefreshToken.Type != JTokenType.String)) {
                    Common.Logger.W("illegal json data #1");
                    return false;
                }
                var accessTokenString = (string)resAccessToken.Value;
                var refreshTokenString = (string)resRefreshToken.Value;

                // データの保存
                tpeaksAccount.AccessToken = accessTokenString;
                tpeaksAccount.RefreshToken = refreshTokenString;
                App.GetServiceProviderAccessor().SaveAccount(tpeaksAccount);
            }
            catch {
                Common.Logger.W("json parse failure");
                return false;
            }
            Common.Logger.I("refresh token success");
            return true;
        }

        /// <summary>
        /// The name ends in "_trainingpeaks" + id + ".fit", the suffix the other methods match.
        /// GetWorkoutDay finds the day only when the cleaned day is exactly 8 digits.
        /// </summary>
        public static string GenerateFileName(string workoutTitle, string workoutDay, string trainingId) {
            var cleanWorkoutTitle = Model.CycleComputer.Config.Map.Course.ToCleanFileName(workoutTitle);
            var cleanWorkoutDay = Model.CycleComputer.Config.Map.Course.ToCleanFileName(workoutDay);
            return cleanWorkoutTitle + "_" + cleanWorkoutDay + "_" + "trainingpeaks" + trainingId + ".fit";
        }

        public static bool IsTPeaksTrainingFile(string fileName) {
            // The pattern matches anywhere in the name and ignores case.
            return Regex.Match(fileName, "_trainingpeaks[0-9]+.fit", RegexOptions.IgnoreCase).Success;
        }

        // _xxxx(TrainingId).fit
        public static string GetTrainingId(string fileName) {
            // Example: "Ride_12345678_trainingpeaks42.fit" matches "_trainingpeaks42.fit", and the
            // digits give "42"; an empty string is returned when nothing matches.
            Match m = Regex.Match(fileName, "_trainingpeaks[0-9]+.fit", RegexOptions.IgnoreCase);
            if (!m.Success) {
                var msg = "illegal file name:" + fileName;
                Common.Logger.W(msg);
                return "";
            }
            Match m2 = Regex.Match(m.Value, "[0-9]+", RegexOptions.IgnoreCase);
            if (!m2.Success) {
                var msg = "illegal file name:" + fileName;
                Common.Logger.W(msg);
                return "";
            }
            return m2.Value;
        }

        // _yyyymmdd_trainingpeaks
        public static string GetWorkoutDay(string fileName) {
            // Example: "Ride_12345678_trainingpeaks42.fit" matches "_12345678_trainingpeaks",
            // which gives "12345678"; a day that is not exactly 8 digits returns "".
            Match m = Regex.Match(fileName, "_[0-9]{8}_trainingpeaks", RegexOptions.IgnoreCase);
            if (!m.Success) {
                var msg = "illegal file name:" + fileName;
                Common.Logger.W(msg);
                return "";
            }

            Match m2 = Regex.Match(m.Value, "[0-9]{8}", RegexOptions.IgnoreCase);
            if (!m2.Success) {
                var msg = "illegal file name:" + fileName;
                Common.Logger.W(msg);
                return "";
            }
            return m2.Value;
        }

    }
}
