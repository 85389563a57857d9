/*
 * Shows the SyvoTor sign-in state of the app and of each registered cycle computer, and drives a
 * footer button that either continues the setup wizard or signs out. Refresh is the central path:
 * it reads the app account into ControlAppStatus, rebuilds CycomLoginInfoList from the registered
 * devices over BLE, and then sets the footer text and enabled state from those two results.
 * Refresh runs on appearing, when a sync ends, when the first device disconnects, and after a
 * browser sign-in completes. Login subscribes OnLoggedInSyvoTor and sets IsFromC004 so that the
 * next OnAppearing skips its own refresh. Only the first registered device gets a connection-state
 * handler, and that handler is removed before it is added again so it is never attached twice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using DeviceApp.Common;
using DeviceApp.Model;
using DeviceApp.Model.BLE;
using DeviceApp.Model.CycleComputer;
using DeviceApp.Model.CycleComputer.Config;
using DeviceApp.Model.CycleComputer.Config.Bikes;
using DeviceApp.Model.CycleComputer.Config.Log;
using DeviceApp.Model.SyvoTor;
using DeviceApp.View.Popup;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DeviceApp.Resource;
using System.Collections.ObjectModel;
using DeviceApp.View;

namespace DeviceApp.ViewModel
{
    /// <summary>
    /// Bound to a page that it keeps for alerts and navigation; all bound properties raise change
    /// notifications only when their value actually changes.
    /// </summary>
    class G011ViewModel : BindableObject
    {
        /// <summary>
        /// One list row per cycle computer, holding the display text and whether tapping the row is
        /// allowed.
        /// </summary>
        public class CycleComputerLoginInfoData : BindableObject
        {
            public string DeviceId { get; set; }

            public string LoginStatus { get; set; }

            public bool IsEnableCycom { get; set; }

            /// <summary>
            /// Enabled rows are fully opaque; disabled rows are dimmed to the fixed fraction.
            /// </summary>
            public double CycomOpacity { get => IsEnableCycom ? 1 : 0.30196078431372547; }

            public CycleComputer CycleComptuer { get; private set; }

            public CycleComputerLoginInfoData(CycleComputer cycom)
            {
                CycleComptuer = cycom;
            }
        }

        /// <summary>
        /// These accessors are static, so they are resolved once and shared by every instance of
        /// this view model.
        /// </summary>
        static readonly CycleComputerAccessor CycleComputerAccessor = App.GetCycleComputerAccessor();
        static readonly SyvoTorAccessor SyvoTorAccessor = App.GetSyvoTorAccessor();
        static readonly Model.BLE.CycleComputer.ICycleComputerBLEAccessor BLEAccessor = CycleComputerAccessor.GetBLEAccessor();
        static readonly CycleComputerSyncWatcher SyncWatcher = App.GetSyncWatcher();
        /// <summary>
        /// Used for both the app status and the device statuses, so the regexes in
        /// UpdateFooterButton and LogInWithDifferentAccount can pull the nickname back out of
        /// either string.
        /// </summary>
        static readonly string AuthedFormat = AppResources.C003Auth + " ({0})";

        private bool isDisableControlTapped;
        string footerButtonText;
        /// <summary>
        /// Replaced with a fresh copy of the registered devices on each UpdateCycomLoginInfoList
        /// call.
        /// </summary>
        IList<CycleComputer> CycleComputers = new List<CycleComputer>();
        bool isEnabledFooterButton = true;
        /// <summary>
        /// Null when no one is signed in or when reading the account threw; CycomTappedAction and
        /// LogoutAsync sign out with it.
        /// </summary>
        Model.SyvoTor.Account Account;

        readonly Page page;
        /// <summary>
        /// Set while a browser sign-in is in progress and removed when its result arrives.
        /// </summary>
        PopupPage WizardLoginIndicator;
        /// <summary>
        /// Set after a successful sign-in during the wizard; older-firmware rows then show as
        /// signed in, because those devices cannot report their own state.
        /// </summary>
        bool IsSuccessCycomLogInInWizard = false;
        /// <summary>
        /// True between Login and the next OnAppearing or sign-in result, so the appearance that
        /// follows the browser does not refresh a second time.
        /// </summary>
        bool IsFromC004 = false;

        /// <summary>
        /// Starts as a single space, so the Contains and regex checks run on a non-null string
        /// before the first refresh.
        /// </summary>
        string controlAppStatus = " ";
        public string ControlAppStatus
        {
            get => controlAppStatus;
            set
            {
                if (controlAppStatus != value)
                {
                    controlAppStatus = value;
                    OnPropertyChanged(nameof(ControlAppStatus));
                }
            }
        }

        public bool IsDisableControlTapped
        {
            get => isDisableControlTapped;
            set
            {
                if (isDisableControlTapped != value)
                {
                    isDisableControlTapped = value;
                    OnPropertyChanged(nameof(IsDisableControlTapped));
                }
            }
        }

        public ObservableCollection<CycleComputerLoginInfoData> CycomLoginInfoList { get; set; } = new ObservableCollection<CycleComputerLoginInfoData>();

        public System.Windows.Input.ICommand ControlTappedCommand { get; set; }

        public System.Windows.Input.ICommand CycomTappedCommand { get; set; }

        public string FooterButtonText
        {
            get => footerButtonText;
            set
            {
                if (footerButtonText != value)
                {
                    footerButtonText = value;
                    OnPropertyChanged(nameof(FooterButtonText));
                }
            }
        }

        public bool IsEnabledFooterButton
        {
            get => isEnabledFooterButton;
            set
            {
                if (isEnabledFooterButton != value)
                {
                    isEnabledFooterButton = value;
                    OnPropertyChanged(nameof(IsEnabledFooterButton));
                }
            }
        }

        public System.Windows.Input.ICommand FooterButtonTappedCommand { get; set; }

        public G011ViewModel (Page p)
		{
            page = p;
            ControlTappedCommand = new Command((obj) => ControlTappedAction(obj));
            CycomTappedCommand = new Command<CycleComputerLoginInfoData>((CycleComputerLoginInfoData data) => CycomTappedAction(data));
            FooterButtonTappedCommand = new Command((obj) => FooterButtonTappedAction(obj));
        }

        public void OnAppearing()
		{
            Logger.I("G011 Appearing.");
            Device.BeginInvokeOnMainThread(async () =>
            {
                // After a browser sign-in, OnLoggedInSyvoTor does the refresh itself, so a
                // refresh here is skipped once and the flag is cleared to let the next appearance
                // refresh normally.
                if (IsFromC004)
                {
                    Logger.D("From C004");
                    IsFromC004 = false;
                }
                else
                {
                    await Refresh();
                }

                // Runs after the refresh, so both nicknames are current; if the user confirms,
                // both the app and the device are signed out and the screen is refreshed again.
                if (WizardManage.IsWizardRunning && LogInWithDifferentAccount())
                {
                    string confirmMsg = AppResources.LoginDifferentAccounts + "\n"
                                      + AppResources.AskSyvoTorLogout + "\n"
                                      + AppResources.G011LogoutMessage;
                    bool hasConfim = await page.DisplayAlert(string.Empty, confirmMsg, AppResources.OK, AppResources.Cancel);
                    if (hasConfim)
                    {
                        await PopupUtility.ExecuteAsyncTaskWithActiveIndicatiorAsync(async () =>
                        {
                            await LogoutAsync();
                        });
                        await Refresh();
                    }
                }

                // Removing before adding keeps exactly one subscription, even when OnAppearing
                // runs several times without OnDisappearing.
                if (CycleComputers.Any())
                {
                    CycleComputers.First().ChangeConnectionStateEvent -= OnChangeConnectionStateCycleComputer;
                    CycleComputers.First().ChangeConnectionStateEvent += OnChangeConnectionStateCycleComputer;
                }
                SyncWatcher.SyncEvent -= OnSyncCycleComptuer;
                SyncWatcher.SyncEvent += OnSyncCycleComptuer;
                // Detaches any sign-in handler that Login left attached.
                SyvoTorAccessor.Login -= OnLoggedInSyvoTor;
            });
        }

        /// <summary>
        /// The sign-in handler is not removed here, so a browser sign-in result can still arrive
        /// while the page is hidden.
        /// </summary>
        public void OnDisappearing()
		{
            Logger.I("G011 Disappearing.");
            if (CycleComputers.Any())
            {
                CycleComputers.First().ChangeConnectionStateEvent -= OnChangeConnectionStateCycleComputer;
            }
            SyncWatcher.SyncEvent -= OnSyncCycleComptuer;
        }

        public void OnResume()
        {
            Logger.I("G011 Resume.");
            SyvoTorAccessor.Login -= OnLoggedInSyvoTor;
        }


        /// <summary>
        /// Only the end of a sync triggers a refresh, and it is marshalled to the main thread
        /// because it updates bound properties.
        /// </summary>
        void OnSyncCycleComptuer(object sender, Tuple<CycleComputer.Sync, Bike> e)
        {
            if (e.Item1 == CycleComputer.Sync.End)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Refresh();
                });
            }
        }

        /// <summary>
        /// Only a disconnection refreshes; the row then shows the device as disconnected and
        /// disabled.
        /// </summary>
        void OnChangeConnectionStateCycleComputer(object sender, CycleComputerEventArgs e)
        {
            if (e.State == CacheDataProvider.DEVICE_STATUS.DISCONNECTED)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Refresh();
                });
            }
        }

        /// <summary>
        /// The event is handled in two phases: a start notice that shows a busy popup, then a
        /// result that removes the popup, reports errors and refreshes.
        /// </summary>
        async void OnLoggedInSyvoTor(object sender, SyvoTorAccessor.AccountArgs e)
        {
            // Events without a sender are ignored.
            if (sender == null) { return; }

            if (e.IsStart)
            {
                WizardLoginIndicator = new View.ActiveIndicator();
                await PopupNavigation.Instance.PushAsync(WizardLoginIndicator);
                return;
            }

            await PopupNavigation.Instance.RemovePageAsync(WizardLoginIndicator);
            WizardLoginIndicator = null;
            // Detaching here makes the handler fire once per Login call; clearing IsFromC004 lets
            // the next OnAppearing refresh normally.
            SyvoTorAccessor.Login -= OnLoggedInSyvoTor;
            IsFromC004 = false;

            if (Device.RuntimePlatform == Device.iOS)
            {
                CycleComputerLog.Refresh();
            }

            // Errors are checked in order: a Wi-Fi error first, then a missing account, and only a
            // successful sign-in during the wizard sets the wizard flag.
            if (e.IsWifiError)
            {
                await page.DisplayAlert("", AppResources.C004ErrorPopup, AppResources.OK);
            }
            else if (e.Account == null)
            {
                await page.DisplayAlert("", AppResources.FailureInvalidAccount, AppResources.OK);
            }
            else if (WizardManage.IsWizardRunning)
            {
                IsSuccessCycomLogInInWizard = true;
            }

            // The refresh runs in every outcome, so the status text reflects the result even after
            // an error alert.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await Refresh();
            });
        }


        private async void ControlTappedAction(object obj)
        {
            // The maintenance alert is shown on the application's main page rather than this page,
            // and sign-in is not started.
            if (SyvoTorAccessor.IsMaintenanceNow)
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(string.Empty, AppResources.ServerMaintenanceMsg, AppResources.OK);
                return;
            }

            await page.DisplayAlert(string.Empty, AppResources.C004Popup, AppResources.OK);
            Login();
        }

        private async void CycomTappedAction(CycleComputerLoginInfoData data)
        {
            if (SyvoTorAccessor.IsMaintenanceNow)
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(string.Empty, AppResources.ServerMaintenanceMsg, AppResources.OK);
                return;
            }

            // The row is matched by its display text, which is set to G011CannotGet only for older
            // firmware outside the wizard; such a row offers a firmware update instead of sign-in.
            if (data.LoginStatus == AppResources.G011CannotGet)
            {
                var isFwUpdate = await page.DisplayAlert(string.Empty,
                                                         AppResources.C001FwUpdateRequired,
                                                         AppResources.OK, AppResources.Cancel);
                if (isFwUpdate)
                {
                    // The target device is stored only when the key is absent, so a target that is
                    // already saved is kept.
                    if (!Application.Current.Properties.ContainsKey(PropertiesKey.ConfigurationTargetCycleComputer))
                    {
                        Application.Current.Properties[PropertiesKey.ConfigurationTargetCycleComputer] = data.CycleComptuer;
                        await Application.Current.SavePropertiesAsync();
                    }
                    await page.Navigation.SafePushModalAsync(new C016());
                }
                return;
            }

            // When the app is already signed in, the user must accept a server sign-out before
            // signing in again; cancelling ends the tap with nothing changed.
            if (Account != null)
            {
                bool reLogin = await page.DisplayAlert(string.Empty, AppResources.G011ReLoginMessage,
                                                       AppResources.OK, AppResources.Cancel);
                if (reLogin)
                {
                    await PopupUtility.ExecuteAsyncTaskWithActiveIndicatiorAsync(async () =>
                    {
                        await SyvoTorAccessor.LogoutAsync(Account);
                    });
                }
                else
                {
                    return;
                }
            }

            await page.DisplayAlert(string.Empty, AppResources.C004Popup, AppResources.OK);
            Login();
        }

        private async void FooterButtonTappedAction(object obj)
        {
            if (WizardManage.IsWizardRunning)
            {
                // Confirmation is asked for only when the button offers to go on without sign-in;
                // when both nicknames match, the wizard continues at once.
                if (FooterButtonText == AppResources.C004NextWithoutLogIn)
                {
                    bool isNext = await page.DisplayAlert("",
                                                          AppResources.C004PopupExplain,
                                                          AppResources.Continue, AppResources.Cancel);
                    if (!isNext) return;
                }
                // The flags are set before popping, and the G003 appearing call is made after it,
                // so that screen sees the completed sign-in step.
                WizardManage.BackToG003 = true;
                WizardManage.CompleteSyvoTorLoginSetting = true;
                await page.Navigation.SafePopModalAsync(typeof(G011), true);
                WizardManage.FakeCallG003OnAppearing();
                return;
            }

            // The message gains the device sign-out line only when the first device is connected
            // and has newer firmware (see CreateLogoutMessage).
            string msg = CreateLogoutMessage(CycleComputers.FirstOrDefault());
            bool result = await page.DisplayAlert(string.Empty, msg, AppResources.OK, AppResources.Cancel);
            if (result)
            {
                await PopupUtility.ExecuteAsyncTaskWithActiveIndicatiorAsync(async () =>
                {
                    await LogoutAsync();
                    await page.Navigation.SafePopAsync(typeof(G011), null, true);
                });
            }
        }


        /// <summary>
        /// The order matters: the footer reads both ControlAppStatus and the first row of the list,
        /// so it must be updated after them.
        /// </summary>
        async Task Refresh()
        {
            Logger.D("G011 Refresh.");
            await PopupUtility.ExecuteAsyncTaskWithActiveIndicatiorAsync(async () =>
            {
                // Runs UpdateControlApp through SyvoTorViewModel.Execute, which receives the
                // AuthorizationException that UpdateControlApp rethrows.
                await SyvoTorViewModel.Execute(_ => UpdateControlApp(), false);

                await UpdateCycomLoginInfoList();

                await UpdateFooterButton();
            });
        }

        async Task UpdateControlApp()
        {
            try
            {
                // A failed account read is logged and treated the same as not signed in.
                Account = SyvoTorAccessor.GetAccount(false);
            }
            catch (Exception e)
            {
                Logger.E(e);
                Account = null;
            }

            if (Account == null)
            {
                // 未ログイン
                ControlAppStatus = AppResources.C003Unauth;
                IsDisableControlTapped = false;
                return;
            }

            // Falls back to the user lookup and then to "--"; for example, no cached nickname and
            // a null lookup give AuthedFormat filled with "--".
            string nickName = Account.nickName;
            if (nickName == null)
            {
                try
                {
                    nickName = (await SyvoTorAccessor.GetUsersAsync(false))?.Nickname ?? "--";
                }
                catch (AuthorizationException)
                {
                    ControlAppStatus = AppResources.ExpiredLogin;
                    // The status shows the expired sign-in, then the exception is rethrown for
                    // SyvoTorViewModel.Execute to handle, so the tap lock is left unchanged.
                    throw;
                }
            }
            ControlAppStatus = string.Format(AuthedFormat, nickName);
            // Locking the control row once signed in stops a second sign-in from being started
            // from it.
            IsDisableControlTapped = true;
        }

        /// <summary>
        /// The handler is detached from the old first device before the list is replaced, so a
        /// device that is no longer first cannot trigger refreshes.
        /// </summary>
        async Task UpdateCycomLoginInfoList()
        {
            if (CycleComputers.Any())
            {
                CycleComputers.First().ChangeConnectionStateEvent -= OnChangeConnectionStateCycleComputer;
                CycleComputers.Clear();
            }
            CycomLoginInfoList.Clear();
            // Copies the registered devices into a new list, so clearing it later leaves the
            // accessor's collection alone.
            CycleComputers = new List<CycleComputer>(CycleComputerAccessor.GetRegisteredCycleComputer());

            if (CycleComputers.Any())
            {
                CycleComputers.First().ChangeConnectionStateEvent -= OnChangeConnectionStateCycleComputer;
                CycleComputers.First().ChangeConnectionStateEvent += OnChangeConnectionStateCycleComputer;
            }

            var cycomLoginInfoList = await CreateLoginInfoList(CycleComputers);
            foreach (var i in cycomLoginInfoList)
            {
                CycomLoginInfoList.Add(i);
            }
        }

        async Task UpdateFooterButton()
        {
            if (WizardManage.IsWizardRunning)
            {
                // ウィザード中
                Regex r = new Regex($"{AppResources.C003Auth} \\((?<nickname>.+)\\)");
                string giveMeControlNickname = (r.IsMatch(ControlAppStatus)) ? r.Match(ControlAppStatus).Groups["nickname"].Value : string.Empty;
                string giveMeCycomNickname = (r.IsMatch(CycomLoginInfoList[0].LoginStatus)) ? r.Match(CycomLoginInfoList[0].LoginStatus).Groups["nickname"].Value : string.Empty;
                // Both nicknames must be non-empty and equal, so an unsigned app or device always
                // gives the continue-without-sign-in text.
                bool isSameUser = (giveMeControlNickname.Length > 0) && (giveMeCycomNickname.Length > 0) && (giveMeControlNickname == giveMeCycomNickname);
                FooterButtonText = isSameUser ? AppResources.InitNext : AppResources.C004NextWithoutLogIn;
                IsEnabledFooterButton = true;
                return;
            }

            // ウィザード外
            FooterButtonText = AppResources.SyvoTorLogout;
            // Outside the wizard, sign-out is offered only when the first device or the app
            // reports a sign-in.
            bool isLoggedIn = await IfControlOrCycomLoggedIn();
            IsEnabledFooterButton = isLoggedIn ? true : false;
        }

        /// <summary>
        /// Builds one row per device and chooses among three cases: disconnected, older firmware
        /// without sign-in support, or a state read over BLE.
        /// </summary>
        async Task<ObservableCollection<CycleComputerLoginInfoData>> CreateLoginInfoList(IList<CycleComputer> cycoms)
        {
            ObservableCollection<CycleComputerLoginInfoData> loginInfoList = new ObservableCollection<CycleComputerLoginInfoData>();

            if (WizardManage.IsWizardRunning)
            {
                // During the wizard only the first registered device is listed.
                cycoms = cycoms.Take(1).ToList();
            }

            foreach (var cycom in cycoms)
            {
                // The label combines the model name with the device ID that includes its header.
                CycleComputerLoginInfoData loginInfo = new CycleComputerLoginInfoData(cycom) { DeviceId = $"{cycom.Value.Model} {cycom.DeviceIDWithHeader}" };

                if (!cycom.IsConnected)
                {
                    // 接続されていない
                    loginInfo.LoginStatus = AppResources.Disconnected;
                    loginInfo.IsEnableCycom = false;
                }
                else if (IsOlderThan20190320(cycom.Value.FirmwareVersion))
                {
                    // 認証機能無し
                    if (WizardManage.IsWizardRunning)
                    {
                        loginInfo.LoginStatus = IsSuccessCycomLogInInWizard ? AppResources.C003Auth : AppResources.C003Unauth;
                        loginInfo.IsEnableCycom = IsSuccessCycomLogInInWizard ? false : true;
                    }
                    else
                    {
                        loginInfo.LoginStatus = AppResources.G011CannotGet;
                        loginInfo.IsEnableCycom = true;
                    }
                }
                else
                {
                    // Newer firmware reports its state over BLE; a CONFIGURED state also needs a
                    // second BLE read to get the nickname.
                    var status = await cycom.ReadDeviceStatusAsync();
                    if (status.LoginStatus == Model.BLE.CycleComputer.Data.CYCLO_SPHERE_LOGIN_STATUS.CONFIGURED)
                    {
                        // ログイン済
                        string nickname = await BLEAccessor.ReadSyvoTorNickNameAsync(cycom.BleID);
                        loginInfo.LoginStatus = string.Format(AuthedFormat, nickname);
                        loginInfo.IsEnableCycom = false;
                    }
                    else
                    {
                        // 未ログイン
                        loginInfo.LoginStatus = AppResources.C003Unauth;
                        loginInfo.IsEnableCycom = true;
                    }
                }
                loginInfoList.Add(loginInfo);
            }

            return loginInfoList;
        }

        /// <summary>
        /// The base question always appears; the extra line is added only when the device can
        /// actually be signed out over BLE.
        /// </summary>
        string CreateLogoutMessage(CycleComputer target)
        {
            string message = AppResources.AskSyvoTorLogout;
            if (target != null && target.IsConnected && !IsOlderThan20190320(target.Value.FirmwareVersion))
            {
                message += "\n" + AppResources.G011LogoutMessage;
            }
            return message;
        }

        /// <summary>
        /// Checks the first device over BLE before the app status; each check alone is enough to
        /// return true.
        /// </summary>
        async Task<bool> IfControlOrCycomLoggedIn()
        {
            var cycom = CycleComputers.FirstOrDefault();
            if (cycom != null && cycom.IsConnected)
            {
                var status = await cycom.ReadDeviceStatusAsync();
                if (status.LoginStatus == Model.BLE.CycleComputer.Data.CYCLO_SPHERE_LOGIN_STATUS.CONFIGURED)
                {
                    return true;
                }
            }

            // Matches any status built with AuthedFormat, because it contains the C003Auth text.
            if (ControlAppStatus.Contains(AppResources.C003Auth))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// True only when both nicknames are present and differ; for example, an app signed in as
        /// "a" and a device signed in as "b" gives true, and an unsigned device gives false.
        /// </summary>
        bool LogInWithDifferentAccount()
        {
            Regex r = new Regex($"{AppResources.C003Auth} \\((?<nickname>.+)\\)");
            string giveMeControlNickname = (r.IsMatch(ControlAppStatus)) ? r.Match(ControlAppStatus).Groups["nickname"].Value : string.Empty;
            string giveMeCycomNickname = (r.IsMatch(CycomLoginInfoList[0].LoginStatus)) ? r.Match(CycomLoginInfoList[0].LoginStatus).Groups["nickname"].Value : string.Empty;
            bool isDifferntUser = (giveMeControlNickname.Length > 0) && (giveMeCycomNickname.Length > 0) && (giveMeControlNickname != giveMeCycomNickname);
            return isDifferntUser;
        }

        /// <summary>
        /// The flag and the subscription are set before the browser opens, so the start notice of
        /// the sign-in cannot be missed.
        /// </summary>
        void Login()
        {
            IsFromC004 = true;
            SyvoTorAccessor.Login += OnLoggedInSyvoTor;
            SyvoTorAccessor.LoginByBrowser();
        }

        /// <summary>
        /// Signs out on the server first, then on the first device over BLE only if it is connected
        /// and reports CONFIGURED; a BLE error code is logged, not thrown.
        /// </summary>
        async Task LogoutAsync()
        {
            await SyvoTorAccessor.LogoutAsync(Account);

            CycleComputer target = CycleComputers.FirstOrDefault();
            bool canGetStatus = target != null && target.IsConnected;
            if (canGetStatus)
            {
                var status = await target.ReadDeviceStatusAsync();
                canGetStatus = status.LoginStatus == Model.BLE.CycleComputer.Data.CYCLO_SPHERE_LOGIN_STATUS.CONFIGURED;
            }
            if (canGetStatus)
            {
                var code = await BLEAccessor.LogoutSyvoTorAsync(target.BleID);
                if (code != Model.BLE.CycleComputer.ERROR_CODE.NO_ERROR)
                {
                    Logger.E(code);
                }
            }
        }


        /// <summary>
        /// Compares the given version with the fixed V_20190320_03 constant through
        /// FirmwareVersionChecker; newer firmware supports device sign-in.
        /// </summary>
        bool IsOlderThan20190320(string firmwareVersion)
        {
            return FirmwareVersionChecker.IsOlder(firmwareVersion, FirmwareVersionChecker.CA600Version.V_20190320_03);
        }

    }
}
