/*
 * Signs a user in to Ride with GPS from a login page. The text-changed handler enables the login
 * button only when both fields hold text, and the click handler posts the credentials as a form to
 * the authorize URL. Post reads the auth_token from a 200 response and saves it as a service
 * account. It then turns Route on in the shared service config and in each registered cycle
 * computer's config, and pops this page. Any other outcome shows an error alert and leaves the
 * page open.
 */
using CacheDataProvider;
using DeviceApp.Common;
using DeviceApp.Model.CycleComputer;
using DeviceApp.Model.CycleComputer.Config.Device;
using DeviceApp.Model.ServiceProvider;
using DeviceApp.Resource;
using DeviceApp.View.Controls;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DeviceApp.View
{
    // MARK: Class ----------------------------------------------------------------------------------------------------------

    /// <summary>
    /// ライド with GPS ログイン画面
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class C009RideWithGPSLogin : ControlAppContentPage
    {
        // MARK: Field ----------------------------------------------------------------------------------------------------------

        /// <summary>
        /// ログイン有効フラグ
        /// </summary>
        private bool LogInEnable;
        /// <summary>
        /// 処理中フラグ
        /// </summary>
        private bool IsLogging;

        // MARK: Construct ----------------------------------------------------------------------------------------------------------

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public C009RideWithGPSLogin()
        {
            InitializeComponent();
        }

        // MARK: Event ----------------------------------------------------------------------------------------------------------

        /// <summary>
        /// テキスト変更通知
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">イベント</param>
        private void CheckLoginCharactor(object sender, TextChangedEventArgs e)
        {
            //変更されたテキストを取得
            var tempuser = user.Text;
            var temppass = pass.Text;

            //変更されたテキストの文字数取得
            int usercount = 0;
            int passcount = 0;
            // Null and empty both count as zero characters, so clearing either field disables the
            // button again.
            if (!string.IsNullOrEmpty(tempuser))
            {
                usercount = tempuser.Count();
            }
            if (!string.IsNullOrEmpty(temppass))
            {
                passcount = temppass.Count();
            }

            //文字数が１以上の場合はログインボタン有効
            if ((usercount >= 1) && (passcount >= 1))
            {
                //ログインボタンを有効にする
                LogInEnable = true;
                btnLogIn.IsEnabled = LogInEnable;
                return;
            }

            //ログインボタンを無効にする
            LogInEnable = false;
            btnLogIn.IsEnabled = LogInEnable;
            return;
        }

        /// <summary>
        /// ログインボタン押下
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">イベント</param>
        private async void btnLogIn_Clicked(object sender, EventArgs e)
        {
            // 二重押下防止
            if (IsLogging)
            {
                return;
            }
            IsLogging = true;

            // パラメータをHTTPコンテンツ形式で準備
            var param = new Dictionary<string, string>()
            {
                ["email"] = user.Text,
                ["password"] = pass.Text,
                ["apikey"] = "YOUR_RIDEWITHGPS_API_KEY",
                ["version"] = "2"
            };
            // The credentials go in the request body, not in the address.
            await Post(OAuthAccountSignIn.Constants.RideWithGPSAuthorizeUrl, new FormUrlEncodedContent(param));

            IsLogging = false;
        }

        private async Task<string> Post(string url, HttpContent content)
        {
            var client = new HttpClient();
            HttpResponseMessage response = null;
            Task<string> httpTask = null;
            try
            {
                // If the request throws, response stays null, and the else branch below reports
                // this as a network error.
                response = await client.PostAsync(url, content);
                httpTask = response.Content.ReadAsStringAsync();
            }
            catch (Exception e)
            {
                Logger.D("http failure:" + e);
            }
            
            // All three must hold: a response arrived, reading its body started, and the status is
            // 200. Any other status takes the failure branch.
            if (response != null && httpTask != null && response.StatusCode == HttpStatusCode.OK)
            {
                var json = JObject.Parse(httpTask.Result);
                // The body is expected to hold a "user" object carrying "auth_token", and that
                // token becomes the stored access token.
                var Token = json["user"].Value<string>("auth_token");

                var account = new CooporationServiceAccount();
                account.AccessToken = Token;
                account.ServiceKind = SERVICE_KIND.RIDE_WITH_GPS;

                App.GetServiceProviderAccessor().SaveAccount(account);

                //連携サービス設定を保存・登録
                var config = App.GetServiceProviderAccessor().GetConfig();
                config.Route = true;
                App.GetServiceProviderAccessor().RegisterConfig(config);

                //各サイクルコンピュータに反映
                var ccs = App.GetCycleComputerAccessor().GetRegisteredCycleComputerIncludeDeleted();
                foreach (var cc in ccs)
                {
                    RideWIthGPSConfig cfg = cc.CreateRideWIthGPSConfig();
                    cfg.Value.Route = true;
                    cfg.RegisterConfig();
                }


                //ログイン完了ターゲットへ遷移
                //※RideWithGPSはリストがないので、単純にログインが完了すればOKとする
                await DisplayAlert("", AppResources.ELabel + AppResources.Success, AppResources.OK);
                await NavigationU.SafePopAsync(Navigation, typeof(C009RideWithGPSLogin), null, true);
            }
            else
            {
                var error = "";
                if(response != null)
                {
                    // For example, a 401 reply gives ELabel + Failure + "(Unauthorized)", because
                    // the status enum name is appended.
                    error = AppResources.ELabel + AppResources.Failure + "(" + response.StatusCode.ToString() + ")";
                }
                else
                {
                    error = AppResources.NetworkError;
                }
                
                //エラーをログインページに表示
                await DisplayAlert("", error, AppResources.OK);
            }

            // Returns the raw response body, or an empty string when the request threw. The click
            // handler ignores this return value.
            if (httpTask != null)
            {
                return await httpTask;
            }

            return "";
        }
    }
}
