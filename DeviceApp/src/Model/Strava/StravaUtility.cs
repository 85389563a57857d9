/*
 * Calls the Strava web API with the stored Strava account to refresh its OAuth tokens and to probe
 * whether it has a paid subscription. Both methods first require the app's download check to pass
 * and a saved, non-empty access token. TokenRefresh posts the stored refresh token, writes the
 * returned token pair back through the service provider accessor and reports success as a bool.
 * CheckPayment requests a fixed endpoint with the bearer token; on a 401 it refreshes once and
 * calls itself with doNotRefreshToken set, so the retry cannot repeat. Each call builds its own
 * HttpClient and passes on the given cancellation token.
 */
using DeviceApp.Common;
using DeviceApp.Model.ServiceProvider;
using DeviceApp.View;
using DeviceApp.View.OAuthAccountSignIn;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace DeviceApp.Model.Strava
{
    internal class StravaUtility
    {
        /// <summary>
        /// Only the status code of this request is used; the response body is never read.
        /// </summary>
        private static string URL_STRAVA_PAYMENT_CHECK => Constants.StravaApiUrl + "live/segments/99999";

        public enum StravaPaymentType
        {
            /// <summary>
            /// Returned when the network check fails, no access token is saved, or a token refresh
            /// after a 401 fails.
            /// </summary>
            Error,
            StravaPaymentTypeFree,
            StravaPaymentTypeSummit
        }

        public static async Task<bool> TokenRefresh(CancellationTokenSource cts)
        {
            if(!App.GetDeviceAppConfigAccessor().CanDownload())
            {
                Logger.D("invalid network");
                return false;
            }

            Logger.D("start TokenRefresh:");

            var httpClient = new HttpClient();

            var stravaAccount = App.GetServiceProviderAccessor().GetAccount(CacheDataProvider.SERVICE_KIND.STRAVA);
            // GetAccount never returns null, so in practice the empty access token is what stops
            // the refresh; the refresh token is sent as stored.
            if (stravaAccount == null || string.IsNullOrEmpty(stravaAccount.AccessToken))
            {
                Logger.E("not saved access token");
                return false;
            }
            var refreshToken = stravaAccount.RefreshToken;

            // HTTPヘッダーを設定
            httpClient.DefaultRequestHeaders.Clear();
            var content = new FormUrlEncodedContent(new Dictionary<string, string>
                {
                    { "client_id", Constants.StravaClientid },
                    { "client_secret", Constants.StravaClientSecret },
                    { "grant_type", "refresh_token" },
                    { "refresh_token", refreshToken },
                });
            var response = await httpClient.PostAsync(Constants.StravaAccessTokenUrl, content, cts.Token);
            // Any status other than 200 ends here and leaves the stored tokens untouched.
            if (response.StatusCode != HttpStatusCode.OK)
            {
                Logger.W("refresh token failure:" + response.StatusCode);
                return false;
            }
            var value = await response.Content.ReadAsStringAsync();
            try
            {
                var obj = JObject.Parse(value);
                // A missing key throws into the catch below, which returns false.
                if (!obj.ContainsKey("access_token") || !obj.ContainsKey("refresh_token"))
                {
                    throw new Exception("not found access_token/refresh_token");
                }
                var access_token = obj["access_token"] as JValue;
                var refresh_token = obj["refresh_token"] as JValue;
                // A non-string refresh_token returns false before anything is saved.
                if (refresh_token.Type != JTokenType.String)
                {
                    Logger.W("illegal json data #1");
                    return false;
                }

                var newAccessToken = (string) access_token.Value;
                var newRefreshToken = (string) refresh_token.Value;

                stravaAccount.AccessToken = newAccessToken;
                stravaAccount.RefreshToken = newRefreshToken;
                // Saves both tokens so later reads, including the retried CheckPayment, pick up
                // the new access token from storage.
                App.GetServiceProviderAccessor().SaveAccount(stravaAccount);
            }
            catch
            {
                // Any parse or cast exception in the block above ends here, so the stored account
                // stays as it was.
                Logger.W("json parse failure");
                return false;
            }
            Logger.I("refresh token success");
            return true;
        }

        public static async Task<StravaPaymentType> CheckPayment(CancellationTokenSource cts, bool doNotRefreshToken = false)
        {
            if (!App.GetDeviceAppConfigAccessor().CanDownload())
            {
                Logger.D("invalid network");
                return StravaPaymentType.Error;
            }

            // アカウント情報を取得
            var stravaAccount = App.GetServiceProviderAccessor().GetAccount(CacheDataProvider.SERVICE_KIND.STRAVA);
            if (stravaAccount == null || string.IsNullOrEmpty(stravaAccount.AccessToken))
            {
                return StravaPaymentType.Error;
            }
            var accessToken = stravaAccount.AccessToken;

            var httpClient = new HttpClient();
            var headers = httpClient.DefaultRequestHeaders;
            headers.Clear();
            headers.Add("authorization", "Bearer " + accessToken);
            var response = await httpClient.GetAsync(URL_STRAVA_PAYMENT_CHECK, cts.Token);
            // A 402 is read as a free account; this test runs before the 401 handling.
            if(response.StatusCode == HttpStatusCode.PaymentRequired)
            {
                // フリーアカウント
                Logger.I("not payment account");
                return StravaPaymentType.StravaPaymentTypeFree;
            }
            // Example: the first call gets a 401, TokenRefresh succeeds, and the call is repeated
            // with true; a second 401 skips this branch. Statuses other than 402 and a first 401
            // fall through to the paid result.
            if (doNotRefreshToken == false && response.StatusCode == HttpStatusCode.Unauthorized)
            {
                if (await TokenRefresh(cts))
                {
                    // retry recursive
                    return await CheckPayment(cts, true);
                }
                return StravaPaymentType.Error;
            }
            // サミット登録アカウント
            return StravaPaymentType.StravaPaymentTypeSummit;
        }
    }
}
