/*
 * Builds the system information tab page: the constructor attaches a tap handler to each menu row,
 * and each handler opens a further page, a popup, an in-app web page or the external browser. The
 * page listens for tab changes through TabBarPage, and both OnAppearing and OnChangePage refresh
 * the untransmitted-log row only when the page is in the foreground and its tab is current.
 * IsCurrentPage starts false, so the refresh on appearing waits until OnChangePage has first
 * marked this tab current. Dispose must be called to remove the listener the constructor
 * registers.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Threading.Tasks;
using System.Linq;
using DeviceApp;
using Rg.Plugins.Popup.Services;
using System;
using Rg.Plugins.Popup.Pages;
using DeviceApp.Model.SyvoTor;
using DeviceApp.Model.Common;
using DeviceApp.Resource;
using DeviceApp.Model.CycleComputer.Config.Log;
using DeviceApp.View.MenuItems;
using DeviceApp.View.Popup;
using System.CodeDom.Compiler;

namespace DeviceApp.View
{
    /// <summary>
    /// システム情報ページ.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class G006 : ControlAppContentPage, TabBarPage.IPageChangeListener, IDisposable
    {
        /// <summary>
        /// Accountの情報.
        /// </summary>
        protected Account account;

        /// <summary>
        /// ポップアップ.
        /// </summary>
        private PopupPage Popup;

        /// <summary>
        /// 現在のページかどうか.
        /// </summary>
        private bool IsCurrentPage { get; set; } = false;

        /// <summary>
        /// コンストラクタ.
        /// </summary>
        public G006()
        {
            InitializeComponent();
            // Registers this page for tab-change callbacks to OnChangePage; the matching
            // UnregisterListener is in Dispose, so a page that is never disposed stays registered.
            TabBarPage.RegisterListener(this);

            // サイコスフィア設定遷移ボタン.
            SyvoTorSettingId.Tapped += async (s, e) =>
            {
                await SyvoTorSetting();
            };

            // 送信済みのログ投稿遷移ボタン.
            LogStackLayout.Tapped += async (s, e) =>
            {
                await LogList();
            };

            // 他のサービスの連携遷移ボタン.
            ServiceStackLayout.Tapped += async (s, e) =>
            {
                await OtherService();
            };

            // 保存したファイルの出力遷移ボタン.
            SavedFileStackLayout.Tapped += async (s, e) =>
            {
                await SavedFile();
            };

            // ライダー登録遷移ボタン.
            RiderStackLayout.Tapped += async (s, e) =>
            {
                await Rider();
            };

            // サイココンピューター設定遷移ボタン.
            DeviceAppSettingStackLayout.Tapped += async (s, e) =>
            {
                await DeviceAppSetting();
            };

            // サイココンピューターについて.
            AboutDeviceAppStackLayout.Tapped += async (s, e) =>
            {
                await DeviceAppPopup();
            };

            // TermsOfServicesページへ遷移する.
            TermsAndConditionsStackLayout.Tapped += (s, e) =>
            {
                // These four handlers call async void methods without awaiting them, so the tap
                // returns at once and any exception thrown after their first await does not reach
                // this handler.
                TermsOfServices();
            };

            // PrivacyPolicyページへ遷移する
            PrivacyPolicyStackLayout.Tapped += (s, e) =>
            {
                PrivacyPolicy();
            };

            // EndUserLicenseAgreementページへ遷移する.
            LicenseStackLayout.Tapped += (s, e) =>
            {
                EndUserLicenseAgreement();
            };

            // お問い合わせページに遷移する.
            ContactStackLayout.Tapped += (s, e) =>
            {
                ContactUs();
            };
        }

        ///<inheritdoc/>
        public void Dispose()
        {
            TabBarPage.UnregisterListener(this);
        }

        ///<inheritdoc/>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Both flags must hold; IsCurrentPage is only set by OnChangePage, so until a tab
            // change has reported this tab as current, appearing alone does not refresh the page.
            if (IsForeground && IsCurrentPage)
            {
                DoAppearing();
            }
        }

        /// <summary>
        /// 初期処理.
        /// </summary>
        protected void DoAppearing()
        {
            // Counts the cycle computer logs not yet sent. With 3 pending, the row shows
            // C033Number formatted with 3; with 0, it shows the fixed untransmitted-log text
            // instead of a zero.
            int syvoTorLogCount = CycleComputerLog.NotSendCycleComputerLogs.Count();
            if (0 < syvoTorLogCount)
            {
                LogStackLayout.Value = string.Format(AppResources.C033Number, syvoTorLogCount);
            }
            else
            {
                LogStackLayout.Value = AppResources.G006SyvotorUntransmittedLog;
            }
            // Points the BLE connector at the cycle computer each time the page refreshes; the
            // returned task is not awaited, so DoAppearing ends before it completes.
            App.GetBLEConnector().SetTargetAsync(BLEConnector.TARGET.CYCLE_COMPUTER);
        }

        ///<inheritdoc/>
        public void OnChangePage()
        {
            // Expects MainPage to be a TabBarPage; any other page makes the cast null and this
            // call throw. The page counts as current when IsOtherTab reports true.
            IsCurrentPage = (Application.Current.MainPage as TabBarPage).IsOtherTab();
            if (IsCurrentPage && IsForeground)
            {
                DoAppearing();
            }
        }

        /// <summary>
        /// サイコスフィア設定に遷移する．
        /// </summary>
        private async Task SyvoTorSetting()
        {
            await Navigation.SafePushAsyncWithIndicator(new G011());
        }

        /// <summary>
        /// 送信済みのログ投稿に遷移する．
        /// </summary>
        private async Task LogList()
        {
            await Navigation.SafePushAsync(new G008LogUploadListPage());
        }

        /// <summary>
        /// 他のサービスの連携に遷移する．
        /// </summary>
        private async Task OtherService()
        {
            await Navigation.SafePushAsync(new C009(false));
        }

        /// <summary>
        /// 保存したファイルの出力に遷移する．
        /// </summary>
        private async Task SavedFile()
        {
           await Navigation.SafePushAsync(new G012());
        }

        /// <summary>
        /// ライダー登録に遷移する.
        /// </summary>
        private async Task Rider()
        {
            // The action passed with the page requests the account with argument false and returns
            // a completed task, so any result of GetAccount is discarded here.
            await Navigation.SafePushAsyncWithIndicator(new G007(), action: () =>
            {
                App.GetSyvoTorAccessor().GetAccount(false);
                return Task.CompletedTask;
            });
        }

        /// <summary>
        /// サイココンピューター設定に遷移する．
        /// </summary>
        private async Task DeviceAppSetting()
        {
            await Navigation.SafePushAsync(new G010DeviceSetting());
        }

        /// <summary>
        /// デバイスアプリケーションについてに遷移する．
        /// </summary>
        private async Task DeviceAppPopup()
        {
            // Shows the about popup on the Rg popup stack instead of the page navigation stack.
            await PopupNavigation.Instance.PushAsync(new G006Popup());
        }

        /// <summary>
        /// TermsOfServicesの遷移する.
        /// </summary>
        private async void TermsOfServices()
        {
            // Joins the base URI, the terms path and the language suffix with no separator added,
            // so the result is exactly the three strings back to back.
            string uri = SyvoTorAccessor.CYCLO_SPHERE_URI + SyvoTorAccessor.CYCLO_SPHERE_TERMS + AppResources.LanguageUrl;

            await Navigation.SafePushAsyncWithIndicator(new WebViewPage(uri, AppResources.G006TermsOfService));
        }

        /// <summary>
        /// PrivacyPolicyの遷移する.
        /// </summary>
        private async void PrivacyPolicy()
        {
            string uri = SyvoTorAccessor.CYCLO_SPHERE_URI + SyvoTorAccessor.CYCLO_SPHERE_PRIVACY + AppResources.LanguageUrl;

            await Navigation.SafePushAsyncWithIndicator(new WebViewPage(uri, AppResources.G006PrivacyPolicy));
        }

        /// <summary>
        /// LicenseAgreementに遷移する.
        /// </summary>
        private async void EndUserLicenseAgreement()
        {
            string uri = SyvoTorAccessor.CYCLO_SPHERE_URI + SyvoTorAccessor.CYCLO_SPHERE_EULA + AppResources.LanguageUrl;

            await Navigation.SafePushAsyncWithIndicator(new WebViewPage(uri, AppResources.G006LicenseAgreement));
        }

        /// <summary>
        /// ContactUsページへ遷移する.
        /// </summary>
        private void ContactUs()
        {
            string uri = AppResources.G006ContactUsLink;

            // Unlike the other rows, this opens the link through the platform service resolved
            // from DependencyService rather than pushing a page onto Navigation.
            DependencyService.Get<INativeNavigateService>().ShowWebPageWithExternalBrowzer(uri);
        }
    }
}
