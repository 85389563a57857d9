/*
 * A Xamarin.Forms page that shows and toggles the Wi-Fi of the cycle computer stored in
 * Application.Current.Properties and runs an access point search while it is visible, closing
 * itself if the device is not connected. The constructor binds a C026ViewModel and shows either
 * the wizard controls or, for a modal page, a close toolbar item. OnAppearing subscribes to
 * connection changes and reads the device status in the background. If the device is logging or
 * downloading, a popup is shown and the page closes; otherwise OnAppearingSecond runs on the main
 * thread to reconnect, hook up the switch and start searching. OnDisappearing undoes these steps,
 * and the static SuppressMessage flag keeps the disconnect alert from following the popup.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DeviceApp.ViewModel;
using DeviceApp.Common;
using DeviceApp.View.Popup;
using DeviceApp.Resource;
using DeviceApp.View.MenuItems;
using CacheDataProvider;
using CacheDataProvider.Table;
using DeviceApp.Model.CycleComputer;

namespace DeviceApp.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class C026 : CycleComputerWizardPage
    {
        /// <summary>
        /// Static, so every instance shares it; OnAppearing resets it to false, and it is set true
        /// just before the invalid-status popup so that CloseThisView then closes the page without
        /// its own alert.
        /// </summary>
        public static bool SuppressMessage = false;
        /// <summary>
        /// Snapshot taken in OnAppearing; OnAppearingSecond reads it after its awaits to decide
        /// whether to recheck the connection.
        /// </summary>
        bool IsWizardRunning = false;
        WifiAccessPointTable WifiAccessPointToConnect { get; set; } = null;

        /// <summary>
        /// isModal and endButtonText are used only when no wizard is running; a null endButtonText
        /// keeps the default Close text.
        /// </summary>
        public C026(bool isModal, string endButtonText = null)
        {
            InitializeComponent();

            var model = new C026ViewModel(Navigation);
            this.BindingContext = model;

            // The wizard check comes first, so a page opened during the wizard never gets the
            // toolbar close item, even when isModal is true.
            if (Model.WizardManage.IsWizardRunning)
            {
                BtnToNextStep.IsVisible = true; // ウィザード時にはボタンを表示する
                WizerdLayout.IsVisible = true;
            }
            else if (isModal)
            {
                var item = new ToolbarItem
                {
                    Text = AppResources.Close,
                    Priority = 1
                };
                if (endButtonText != null)
                {
                    item.Text = endButtonText;
                }
                item.Clicked += async (s, e) =>
                {
                    await NavigationU.SafePopModalAsync(Navigation, typeof(C026));
                };
                // Inserting at index 0 puts the close item ahead of any toolbar items already
                // present.
                ToolbarItems.Insert(0, item);
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            this.IsWizardRunning = Model.WizardManage.IsWizardRunning;

            var CycleComputer = Application.Current.Properties[PropertiesKey.ConfigurationTargetCycleComputer] as Model.CycleComputer.CycleComputer;
            // The handler is attached before the connection check, so it stays attached even on
            // the early return below; OnDisappearing removes it.
            CycleComputer.ChangeConnectionStateEvent += ChangeConnectionStateCycleComputer;

            // このクラスを開始した時点ですでサイコンが切断されている場合には、処理を抜ける
            if (CloseThisViewIfDisconnected())
            {
                return;
            }

            // Reset here so that a popup from an earlier appearance does not silence disconnect
            // alerts now.
            SuppressMessage = false;

            // サイコンのステータスを監視する
            CycleComputer.ReadDeviceStatusAsync().ContinueWith((task) => {
                //サイコンのステータスが有効でない場合にメッセージを表示する
                string msg = null;
                // Logging is checked first, then firmware download, then map download; only the
                // first match becomes the message.
                if (task.Result.IsLogging)
                {
                    msg = AppResources.CannotChangeInLogging;
                }
                else if (task.Result.DownloadingStatus == DOWNLOADING_STATUS.FIRMWARE_DOWNLOADING)
                {
                    msg = AppResources.C001FwDownloading;
                }
                else if (task.Result.DownloadingStatus == DOWNLOADING_STATUS.MAP_DOWNLOADING)
                {
                    msg = AppResources.C001MapDownloading;
                }

                // The continuation may run off the UI thread, so the popup and the page setup are
                // posted to the main thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (msg != null)
                    {
                        SuppressMessage = true;
                        ShowInvalidStatusPopup(msg);
                    }
                    else
                    {
                        OnAppearingSecond();
                    }
                });
                // The status is passed through unchanged; the continuation task is not stored or
                // awaited here.
                return task.Result;
            });
        }

        /// <summary>
        /// async void, started from the main-thread callback; exceptions inside the try are
        /// swallowed, and the connection recheck below still runs.
        /// </summary>
        private async void OnAppearingSecond()
        {
            try
            {
                var CycleComputer = Application.Current.Properties[PropertiesKey.ConfigurationTargetCycleComputer] as Model.CycleComputer.CycleComputer;
                var property = Application.Current.Properties;

                var model = BindingContext as C026ViewModel;
                model.OnAppearing();

                // Another page hands over the SSID and password through the property bag. Both
                // keys must exist, and they are removed before connecting, so the reconnect is
                // tried only once even if it throws.
                if ((property.ContainsKey("KeyWifiAccessPointSSID")) && (property.ContainsKey("KeyWifiAccessPointPassword")))
                {
                    string ssid = property["KeyWifiAccessPointSSID"] as string;
                    string password = property["KeyWifiAccessPointPassword"] as string;
                    property.Remove("KeyWifiAccessPointSSID");
                    property.Remove("KeyWifiAccessPointPassword");

                    model = BindingContext as C026ViewModel;
                    // 別のページから遷移した場合には指定済みの情報で、アクセスポイントに再接続する
                    await model.ConnectAccessPoint(ssid, password);
                }

                var viewModel = BindingContext as C026ViewModel;
                // This handler is detached in OnDisappearing.
                SwitchWifiStatus.Toggled += viewModel.RequestSwitchWifiStatus;

                // アクセスポイントのサーチを開始する
                await model.StartWifiApSearchingAsync();

                // IsToggledではなく、メニューの方に直接値をつける
                SwitchWifiStatus.IsToggled = model.IsWifiEnabled;
            }
            catch (Exception)
            {
                // サイコンがおらず、検索しにいったWifiがSSIDなし、があると、エラーが発生する
                // 初めての接続は、C001で来るため、ここではpopupを出さない
            }

            // Outside the wizard, the connection is checked again after the awaits, because the
            // device may have dropped during them.
            if (!IsWizardRunning)
            {
                CloseThisViewIfDisconnected();
            }
        }

        /// <summary>
        /// サイコンのステータスがダウンロード中等でメッセージ表示後に画面を閉じる
        /// </summary>
        /// <param name="message">メッセージ</param>
        private void ShowInvalidStatusPopup(string message)
        {
            // The callback closes the page and returns an already completed task, since it has
            // nothing else to await.
            PopupUtility.PushAndPop(message, () =>
            {
                CloseThisView();
                return Task.CompletedTask;
            });
        }

        /// <summary>
        /// async void override that detaches the switch handler, stops the search and notifies the
        /// view model. The connection event is removed only after the awaited stop finishes.
        /// </summary>
        protected async override void OnDisappearing()
        {
            base.OnDisappearing();
            var model = BindingContext as C026ViewModel;
            SwitchWifiStatus.Toggled -= model.RequestSwitchWifiStatus;
            // WiFiのサーチは終了させる
            await model.StopWifiApSearchingAsync(false);
            model.OnDisappearing();

            var CycleComputer = Application.Current.Properties[PropertiesKey.ConfigurationTargetCycleComputer] as Model.CycleComputer.CycleComputer;
            CycleComputer.ChangeConnectionStateEvent -= ChangeConnectionStateCycleComputer;
        }

        private void ChangeConnectionStateCycleComputer(object sender, CycleComputerEventArgs e)
        {
            // コンテンツダウンロード中のウィザード実行中は戻る機能で本画面に戻りメッセージが表示されないように抜ける
            if (Model.WizardManage.IsWizardRunningDelayedClear)
            {
                return;
            }
            // 接続状況がCONNECTED以外になった場合には、このViewを抜ける
            if (e.State != DEVICE_STATUS.CONNECTED)
            {
                CloseThisViewIfDisconnected();
            }
        }

        /// <summary>
        /// Returns true when closing has been scheduled; the close itself runs later on the main
        /// thread.
        /// </summary>
        private bool CloseThisViewIfDisconnected()
        {
            var CycleComputer = Application.Current.Properties[PropertiesKey.ConfigurationTargetCycleComputer] as Model.CycleComputer.CycleComputer;

            // 接続状況がCONNECTED以外になった場合には、このViewを抜ける。他のViewでも接続していないのでCycleComputerControlにて抜ける
            var deviceStatus = CycleComputer.GetConnectionStatus();
            Logger.D("current status=" + deviceStatus.ToString());

            if (deviceStatus == DEVICE_STATUS.CONNECTED)
            {
                // 接続中ならいなにもしない
                return false;
            }

            CloseThisView();

            return true;
        }

        /// <summary>
        /// Posted to the main thread because event handlers and the task continuation call it. The
        /// wizard state and SuppressMessage are read when the closing runs, not when it is
        /// scheduled. In the wizard, the page is popped as a modal with the wizard-end alert;
        /// otherwise it is a normal pop with the connection-cut alert.
        /// </summary>
        private void CloseThisView()
        { 
            // 画面を閉じる
            Device.BeginInvokeOnMainThread(async () => {
                if (Model.WizardManage.IsWizardRunning)
                {
                    if (!SuppressMessage)
                    {
                        await DisplayAlert(string.Empty, Resource.AppResources.CA600DisconnectWizardEnds, Resource.AppResources.OK);
                    }
                    await NavigationU.SafePopModalAsync(Navigation, typeof(C026));
                }
                else
                {
                    if (!SuppressMessage)
                    {
                        await DisplayAlert(string.Empty, Resource.AppResources.CycleComputerConnectionCut, Resource.AppResources.OK);
                    }
                    await NavigationU.SafePopAsync(Navigation, typeof(C026));
                }
            });
        }
    }
}
