/*
 * Application entry class that owns lazily created shared service objects, runs the app lifecycle
 * and shows app-wide alerts. Both OnStart and OnResume mark the app active and start the
 * notification agent. Both check server maintenance before the account and firmware refresh, then
 * refresh logs, start downloads, register time zones and end by reconnecting Bluetooth. OnSleep
 * pauses configuration, cancels Bluetooth connecting and clears credential data. Objects
 * registered in Pages are told of sleep and resume under a lock, and a flag skips a download
 * request while one is still running.
 */
using System;
using Xamarin.Forms;
using DeviceApp.Common;
using DeviceApp.Model;
using DeviceApp.View.Popup;
using System.Threading.Tasks;
using DeviceApp.ViewModel;
using System.IO;
using SkiaSharp;
using Xamarin.Forms.Xaml;
using System.Globalization;
using DeviceApp.Resource;
using System.Reflection;
using DeviceApp.Model.Common;
using System.Collections.Generic;
using DeviceApp.View;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;
using static DeviceApp.View.PW530Utility;
using DeviceApp.Model.CycleComputer.Config.Log;
using System.Linq;
using DeviceApp.Model.CycleComputer;
using DeviceApp.Model.CycleComputer.Config;
using DeviceApp.Model.SyvoTor;
using DeviceApp.Model.DeviceApp;
using DeviceApp.Model.PMS;
using Xamarin.Auth;
using CacheDataProvider;
using CacheDataProvider.Table;
using DeviceApp.Model.TrainingPeaks;
using DeviceApp.Model.RideWithGps;

namespace DeviceApp
{
    public partial class App : Application
    {

        public static class MyResources
        {
            public static Color Color(string key)
            {
                Application.Current.Resources.TryGetValue(key, out object color);
                // A key that is missing or holds a value that is not a Color makes this cast throw
                // instead of returning a default.
                return (Color)color;
            }
        }

        /// <summary>
        /// Each accessor below is created on the first call to its getter, and that same instance
        /// is returned afterwards, so all callers share one object; nothing here resets these
        /// fields.
        /// </summary>
        private static CycleComputerAccessor cycleComputerAccessor = null;
        public static CycleComputerAccessor GetCycleComputerAccessor()
        {
            if (cycleComputerAccessor == null)
            {
                cycleComputerAccessor = new CycleComputerAccessor();
            }
            return cycleComputerAccessor;
        }

        private static PedallingMonitorSensorAccessor pedallingMonitorSensorAccessor = null;
        public static PedallingMonitorSensorAccessor GetPedallingMonitorSensorAccessor()
        {
            if (pedallingMonitorSensorAccessor == null)
            {
                pedallingMonitorSensorAccessor = new PedallingMonitorSensorAccessor();
            }
            return pedallingMonitorSensorAccessor;
        }

        private static BLEObjectAccessor bleObjectAccessor = null;
        public static BLEObjectAccessor GetBLEObjectAccessor()
        {
            if (bleObjectAccessor == null)
            {
                bleObjectAccessor = new BLEObjectAccessor();
            }
            return bleObjectAccessor;
        }

        private static SyvoTorAccessor syvoTorAccessor = null;
        public static SyvoTorAccessor GetSyvoTorAccessor()
        {
            if (syvoTorAccessor == null)
            {
                syvoTorAccessor = new SyvoTorAccessor();
            }
            return syvoTorAccessor;
        }

        private static DeviceAppConfigAccessor deviceAppConfigAccessor = null;
        public static DeviceAppConfigAccessor GetDeviceAppConfigAccessor()
        {
            if (deviceAppConfigAccessor == null)
            {
                deviceAppConfigAccessor = new DeviceAppConfigAccessor();
            }
            return deviceAppConfigAccessor;
        }

        private static BLEConnector bleConnector = null;
        public static BLEConnector GetBLEConnector()
        {
            if (bleConnector == null)
            {
                bleConnector = new BLEConnector();
            }
            return bleConnector;
        }

        private static Model.ServiceProvider.ServiceProviderAccessor serviceProviderAccessor = null;
        public static Model.ServiceProvider.ServiceProviderAccessor GetServiceProviderAccessor()
        {
            if (serviceProviderAccessor == null)
            {
                serviceProviderAccessor = new Model.ServiceProvider.ServiceProviderAccessor();
            }
            return serviceProviderAccessor;
        }

        private static Model.ANCS.ANCSAgent ANCSAgent = null;
        public static Model.ANCS.ANCSAgent GetANCSAgent()
        {
            if (ANCSAgent == null)
            {
                ANCSAgent = new Model.ANCS.ANCSAgent();
            }
            return ANCSAgent;
        }

        private static CycleComputerSyncWatcher CycleComputerSyncWatcher = null;
        public static CycleComputerSyncWatcher GetSyncWatcher()
        {
            if (CycleComputerSyncWatcher == null)
            {
                CycleComputerSyncWatcher = new CycleComputerSyncWatcher();
            }
            return CycleComputerSyncWatcher;
        }

        private static LogUploadWatcher LogUploadWatcher = null;
        public static LogUploadWatcher GetLogUploadWatcher()
        {
            if (LogUploadWatcher == null)
            {
                LogUploadWatcher = new LogUploadWatcher();
            }
            return LogUploadWatcher;
        }

        /// <summary>
        /// Set true by OnStart and OnResume and false by OnSleep.
        /// </summary>
        public static bool IsActive { set; get; }
        public static bool AllowBackButton { set; get; }
        /// <summary>
        /// Cleared at the start of each AccessToSyvoTorServer run and set again when no account
        /// is stored or authorization still fails after a re-login.
        /// </summary>
        public static bool NotLoginOrExpiredAccessToken { private set; get; }

        /// <summary>
        /// Set while StartDownloadInternal runs its download sequence; a request made in that time
        /// returns at once.
        /// </summary>
        private bool DonwloadRunning = false;
        /// <summary>
        /// Last connection state recorded by the ConnectivityTypeChanged handler in OnStart; an
        /// event matching this and the next two fields is ignored.
        /// </summary>
        private bool IsConnect = false;
        private bool IsRemoteReachable = false;
        /// <summary>
        /// The outside host and port that the reachability probe tries.
        /// </summary>
        public static string ReachabilityProbeHost { get; set; } = "google.com";
        public static int ReachabilityProbePort { get; set; } = 80;
        private IEnumerable<ConnectionType> ConnectionTypes = new List<ConnectionType>();
        /// <summary>
        /// The first event that differs from the recorded state only clears this flag and is
        /// dropped, with the recorded fields left unchanged. The next event is therefore still
        /// compared with the initial disconnected, unreachable, empty state.
        /// </summary>
        private bool isFirstConnectionChanged = true;

        /// <summary>
        /// Objects told about sleep and resume. Because this is a set, registering the same object
        /// twice keeps one entry; every access locks on the set itself.
        /// </summary>
        private static HashSet<IApplicationLifeCycle> Pages = new HashSet<IApplicationLifeCycle>();
        public App()
        {
            InitializeComponent();

            // The font is added under RobotoBold only when the resource exists, since
            // GetStreamFromResource returns null for an unknown name.
            Stream stream = GetStreamFromResource("Roboto-Bold.ttf");
            if (stream != null)
            {
                Resources.Add("RobotoBold", SKTypeface.FromStream(stream));
            }

            // OSにロケールを設定.
            if (Device.RuntimePlatform == Device.iOS || Device.RuntimePlatform == Device.Android)
            {
                CultureInfo culture = DependencyService.Get<ILocalize>().GetCurrentCultureInfo();
                AppResources.Culture = culture;
                DependencyService.Get<ILocalize>().SetLocale(culture);
            }

            DeviceAppPath.CreateDeviceAppDirectory();

            MainPage = new TabBarPage();

            // ログファイルサイズ上限通知を購読
            GetCycleComputerAccessor().ExceededUnuploadedLogs += OnWorkoutLogFileSizeLimit;

            // Logs every unhandled exception; for an InvalidCastException it also writes a fixed
            // marker text to UnhandledExceptionPath, overwriting any earlier file there.
            AppDomain.CurrentDomain.UnhandledException += (s, e) =>
            {
                DebugModeUtility.WriteELog("UnhandledException!!");
                DebugModeUtility.WriteExceptionLog((Exception)e.ExceptionObject);

                if (e.ExceptionObject is InvalidCastException)
                {
                    // ScheduleをAndroid9.0より前で保存しているとこの例外が発生するので、作成日時を記録しておき次回起動時に保存日をAndroid9.0以前に変更する。
                    using (StreamWriter sr = new StreamWriter(DeviceAppPath.UnhandledExceptionPath))
                    {
                        sr.Write("UnhandledException!!");
                    }
                }
            };
        }

        /// <summary>
        /// The object stays registered until UnregisterLifeCycle is called with the same object.
        /// </summary>
        public static void RegisterLifeCycle(IApplicationLifeCycle lifeCycle)
        {
            lock (Pages)
            {
                Pages.Add(lifeCycle);
            }
        }

        public static void UnregisterLifeCycle(IApplicationLifeCycle lifeCycle)
        {
            lock (Pages)
            {
                Pages.Remove(lifeCycle);
            }
        }

        /// <summary>
        /// Calls OnResume on every registered object while holding the lock. Callbacks must not
        /// register or unregister, since the re-entrant lock would let them change the set mid-loop
        /// and the enumeration would throw.
        /// </summary>
        private void NotifyOnResume()
        {
            lock (Pages)
            {
                foreach (var lifeCycle in Pages)
                {
                    lifeCycle.OnResume();
                }
            }
        }

        /// <summary>
        /// Same as NotifyOnResume but calls OnSleep; OnSleep runs this before pausing configuration
        /// and cancelling Bluetooth connecting.
        /// </summary>
        private void NotifyOnSleep()
        {
            lock (Pages)
            {
                foreach (var lifeCycle in Pages)
                {
                    lifeCycle.OnSleep();
                }
            }
        }

        /// <summary>
        /// Callers cannot await this method, and it returns at once while maintenance is flagged.
        /// The work runs on the thread pool in two phases, each retrying once by logging in again
        /// after an AuthorizationException; all other exceptions are logged and swallowed.
        /// </summary>
        public static async void AccessToSyvoTorServer()
        {
            if (SyvoTorAccessor.IsMaintenanceNow == true)
            {
                Logger.D("Break access to Cyclo-Sphere : Maintenance");
                return;
            };

            await Task.Run(async () =>
            {
                NotLoginOrExpiredAccessToken = false;
                var account = GetSyvoTorAccessor().GetAccount(false); // Cyclo-Sphereのアカウントを取得する(存在しなければnull)
                // Phase one checks the stored account by fetching the user and needs a token of
                // length one or more; an account with an empty token goes to the else branch and
                // sets the flag.
                if (account != null && (account.access_token?.Length > 0))
                {
                    try
                    {
                        await GetSyvoTorAccessor().GetUsersAsync(true);
                    }
                    catch (AuthorizationException)
                    {
                        // アクセストークン有効期限切れの場合、アカウント情報の再取得によりリフレッシュを試みる
                        try
                        {
                        // account keeps its earlier value when the login throws or the type
                        // matches none of the three cases, so the check below can still pass and
                        // the retry can still run.
                        switch (account.AccountType)
                        {
                            case ACCOUNT_TYPE.MAIL_ADDRESS:
                                account = await GetSyvoTorAccessor().LoginAsync(account.userId, account.userPass);
                                break;
                            case ACCOUNT_TYPE.GOOGLE:
                                account = await GetSyvoTorAccessor().LoginGoogleAsync(account.id_token, account.refresh_token);
                                break;
                            case ACCOUNT_TYPE.FACEBOOK:
                                account = await GetSyvoTorAccessor().LoginFacebookAsync(account.id_token);
                                break;
                        }
                        }
                        catch (Exception e)
                        {
                            Logger.LogException(e);
                        }
                        if (account != null && (account.access_token?.Length > 0))
                        {
                            try
                            {
                                await GetSyvoTorAccessor().GetUsersAsync(true);
                            }
                            catch (AuthorizationException e)
                            {
                                NotLoginOrExpiredAccessToken = true;
                                Logger.LogException(e);
                            }
                            catch (Exception e)
                            {
                                Logger.LogException(e);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        Logger.LogException(e);
                    }
                }
                else
                {
                    NotLoginOrExpiredAccessToken = true;
                }
                // Phase two reads the account again, passing true instead of false, and logs in
                // with no arguments when no usable account is found.
                account = GetSyvoTorAccessor().GetAccount(true); // Cyclo-Sphereのアカウントを取得する(存在しなければnull)
                // A non-null account whose access_token is null skips this login, because a null
                // length compared with 0 is false; it then fails the check before the fetch, so
                // nothing is downloaded.
                if (account == null || account.access_token?.Length == 0)
                {
                    try
                    {
                        account = await GetSyvoTorAccessor().LoginAsync();
                    }
                    catch (Exception e)
                    {
                        NotLoginOrExpiredAccessToken = true;
                        Logger.LogException(e);
                    }
                }
                // Fetches firmware for two models and then maps, in that order; an exception stops
                // the remaining calls, e.g. a failure on the first firmware call skips the second
                // one and the maps.
                if (account != null && (account.access_token?.Length > 0))
                {
                    try
                    {
                        await GetSyvoTorAccessor().GetFirmwaresAsync(SyvoTorAccessor.CYCLO_SPHERE_FIRMWARE_PMS930);
                        await GetSyvoTorAccessor().GetFirmwaresAsync(SyvoTorAccessor.CYCLO_SPHERE_FIRMWARE_CA600);
                        await GetSyvoTorAccessor().GetMapsAsync();
                    }
                    catch (AuthorizationException)
                    {
                        // アクセストークン有効期限切れの場合、アカウント情報の再取得によりリフレッシュを試みる
                        try
                        {
                            // A failed re-login here is only logged and does not set
                            // NotLoginOrExpiredAccessToken; the retry runs only if account still
                            // holds a token.
                            account = await GetSyvoTorAccessor().LoginAsync();
                        }
                        catch (Exception e)
                        {
                            Logger.LogException(e);
                        }
                        if (account != null && (account.access_token?.Length > 0))
                        {
                            try
                            {
                                await GetSyvoTorAccessor().GetFirmwaresAsync(SyvoTorAccessor.CYCLO_SPHERE_FIRMWARE_PMS930);
                                await GetSyvoTorAccessor().GetFirmwaresAsync(SyvoTorAccessor.CYCLO_SPHERE_FIRMWARE_CA600);
                                await GetSyvoTorAccessor().GetMapsAsync();
                            }
                            catch (AuthorizationException e)
                            {
                                NotLoginOrExpiredAccessToken = true;
                                Logger.LogException(e);
                            }
                            catch (Exception e)
                            {
                                Logger.LogException(e);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        Logger.LogException(e);
                    }
                }
            });
        }

        /// <summary>
        /// Starts the download sequence without awaiting it, so lifecycle handlers and the
        /// connectivity handler return immediately.
        /// </summary>
        private void StartDownload()
        {
            _ = StartDownloadInternal();
        }

        /// <summary>
        /// Runs the five downloads one after another inside one try. An exception in one skips the
        /// rest for this run; e.g. a failure in CourseManager skips RWGpsCourseManager,
        /// TPeaksTrainingManager and AGPS. The flag is cleared after the catch so the next request
        /// can start, and the result is always true.
        /// </summary>
        private async Task<bool> StartDownloadInternal()
        {
            if (DonwloadRunning)
            {
                Logger.I("running");
                return true;
            }

            DonwloadRunning = true;
            try
            {
                await Model.Strava.LiveSegmentManager.Download();
                await Model.Strava.CourseManager.Download();
                await RWGpsCourseManager.Download();
                await TPeaksTrainingManager.Download();
                await Model.AGPS.AGPSAccessor.DownloadAGPSInformationAsync();
            }
            catch (Exception e)
            {
                Logger.E(e);
            }
            DonwloadRunning = false;
            return true;
        }

        protected override async void OnStart()
        {
            IsActive = true;

            DebugModeUtility.StartCollectDebugLog();
            IAppVersionAndBuild appVersionAndBuild = DependencyService.Get<IAppVersionAndBuild>();
            string version = appVersionAndBuild.AppVersionAndBuildNumber + "(" + appVersionAndBuild.Model + "/" + appVersionAndBuild.OSVersion + ")";
            DebugModeUtility.WriteILog("***** StartControlApp(" + Device.RuntimePlatform + ":" + version + ") *****");

            GetCycleComputerAccessor().Prepare();

            //Bluetooth無効時のアラート
            if (Device.RuntimePlatform == Device.Android)
            {
                // At start the Bluetooth check runs only on Android; OnResume runs it on every
                // platform.
                CheckBluetoothOn();
            }
                    
            GetANCSAgent().Start();

            // Awaited before AccessToSyvoTorServer, which returns early while
            // SyvoTorAccessor.IsMaintenanceNow is true.
            await SyvoTorViewModel.CheckIfSyvoTorIsUnderMaintenanceAndNotice();
            AccessToSyvoTorServer();

            // 起動直後はアプリをバックグラウンドで動作しているため、ネットワークに接続出来る確率が低い。
            // ネットワーク接続が切れた時の再接続は BLEConnector.cs 内で処理完了している。
            // 現状では Start 直後 と Resume で更新する。
            StartDownload();

            // These handlers are subscribed here and not in OnResume, so a resume adds no extra
            // copies. On reconnect a download starts only when the config allows it, and a
            // download already running makes the request return at once.
            CrossConnectivity.Current.ConnectivityChanged += (object sender, ConnectivityChangedEventArgs e) =>
            {
                if (e.IsConnected)
                {
                    if (GetDeviceAppConfigAccessor().CanDownload())
                    {
                        Logger.I("Connected");
                        StartDownload();
                    }
                }
            };

            CrossConnectivity.Current.ConnectivityTypeChanged += async (object sender, ConnectivityTypeChangedEventArgs e) =>
            {
                // The reachability probe waits up to 5000 ms on the probe port before the state
                // comparison.
                bool remote = await CrossConnectivity.Current.IsRemoteReachable(ReachabilityProbeHost, ReachabilityProbePort, 5000);
                // The event is ignored when connected state, reachability and connection types all
                // match the recorded state. Types match when the counts are equal and every new
                // type is in the recorded list; e.g. recorded [WiFi] against new [Cellular] counts
                // as a change.
                if (e.IsConnected == IsConnect && remote == IsRemoteReachable && (e.ConnectionTypes.Count() == ConnectionTypes.Count())
                    && (e.ConnectionTypes.Where(type => ConnectionTypes.Contains(type)).Count() == e.ConnectionTypes.Count()))
                {
                    return;
                }
                if (isFirstConnectionChanged == true)
                {
                    isFirstConnectionChanged = false;
                    return;
                }
                IsConnect = e.IsConnected;
                IsRemoteReachable = remote;
                ConnectionTypes = e.ConnectionTypes;
                // Builds a comma-terminated list for the log, e.g. WiFi and Cellular give
                // "WiFi,Cellular,".
                string connectionTypeString = string.Empty;
                foreach (var connectionType in ConnectionTypes)
                {
                    connectionTypeString += connectionType.ToString() + ",";
                }
                Logger.D(string.Format("ConnectivityTypeChanged. [Connect:{0}] [Remote:{1}] [ConnectionType:{2}]", IsConnect, IsRemoteReachable, connectionTypeString));
                // Logs are refreshed only when the new state is both connected and reachable; a
                // change to disconnected is recorded but triggers nothing.
                if ((IsConnect == true) && (IsRemoteReachable == true))
                {
                    //再接続したらログを更新する
                    CycleComputerLog.Refresh();
                }
            };

            GetSyncWatcher().Start();

            GetLogUploadWatcher().Start();

            CycleComputerLog.Refresh();

            RegisterTimeZone();

            //ON/OFFの一極集中
            GetBLEConnector().Connect(BLEConnector.TARGET.ALL, false);
        }

        /// <summary>
        /// Marks the app inactive, notifies registered objects, pauses configuration of the current
        /// cycle computer if there is one, then waits for Bluetooth connecting to be cancelled.
        /// Only after that wait are the server selection, the PW530 flag and the credential data
        /// reset.
        /// </summary>
        protected override async void OnSleep()
        {
            DebugModeUtility.WriteILog("App.OnSleep()");

            IsActive = false;

            NotifyOnSleep();

            GetCycleComputerAccessor().GetCurrentCycleComputer()?.PauseConfigAsync();

            await GetBLEConnector().CancelConnect();

            // Restored to NORMAL on every sleep, so any other server choice lasts only until the
            // app goes to the background.
            SyvoTorAccessor.ServerForCredentialFunctions = SyvoTorAccessor.SOURSE_SERVER.NORMAL;
            PW530Utility.IsVisiblePW530InG004 = false;

            // アプリScope内で使えるSyvoTorAccessorなどへのプロパティをアプリを閉じるときに初期化する
            App.GetSyvoTorAccessor().ClearDataFromCredentialFunctions();
        }

        protected override async void OnResume()
        {
            DebugModeUtility.WriteILog("App.OnResume()");

            IsActive = true;
            NotifyOnResume();
            CheckBluetoothOn();
            GetANCSAgent().Start();

            await SyvoTorViewModel.CheckIfSyvoTorIsUnderMaintenanceAndNotice();
            AccessToSyvoTorServer();

            CycleComputerLog.Refresh();

            StartDownload();

            // 起動直後はアプリをバックグラウンドで動作しているため、ネットワークに接続出来る確率が低い。
            // ネットワーク接続が切れた時の再接続は BLEConnector.cs 内で処理完了している。
            // 現状では Start 直後 と Resume で更新する。
            GetCycleComputerAccessor().CheckAndDeleteExcessiveLogs(true);

            RegisterTimeZone();

            // Pairs with PauseConfigAsync in OnSleep; the Connect that follows reuses the
            // connector's current Target with true, where OnStart passes ALL with false.
            GetCycleComputerAccessor().GetCurrentCycleComputer()?.RestartConfigAsync();

            GetBLEConnector().Connect(GetBLEConnector().Target, true);
        }

        /// <summary>
        /// Looks up an embedded resource named "&lt;assembly name&gt;.Resource.&lt;name&gt;", e.g.
        /// Roboto-Bold.ttf in the Resource folder; GetManifestResourceStream returns null when no
        /// such resource exists.
        /// </summary>
        public static Stream GetStreamFromResource(string name)
        {
            Assembly assembly = IntrospectionExtensions.GetTypeInfo(typeof(App)).Assembly;
            return assembly.GetManifestResourceStream(assembly.GetName().Name + ".Resource." + name);
        }

        /// <summary>
        /// Alerts only when a cycle computer or either PMS sensor is registered and Bluetooth is
        /// off, and does nothing when none is registered. On Android the validator is called only
        /// after the user dismisses the alert.
        /// </summary>
        private async void CheckBluetoothOn()
        {
            // 接続情報があれば Bluetooth の ON/OFF を確認.
            var cycleComputer = GetCycleComputerAccessor().GetCurrentCycleComputer();
            var hrmSensor = GetPedallingMonitorSensorAccessor().GetCurrentPedallingMonitorSensor(SENSOR_TYPE.PMS_R);
            var lrmSensor = GetPedallingMonitorSensorAccessor().GetCurrentPedallingMonitorSensor(SENSOR_TYPE.PMS_L);
            if ((cycleComputer != null) || (hrmSensor != null) || (lrmSensor != null))
            {
                if (!GetCycleComputerAccessor().IsBleOn())
                {
                    await MainPage.DisplayAlert("", AppResources.BluetoothDisableMessage, AppResources.OK);
                    if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.Android)
                    {
                        // 「Bluetoothを無効にする」設定が有効になっていたら解除を促す
                        DependencyService.Get<IBluetoothValidator>().Validate();
                    }
                }
            }
        }

        /// <summary>
        /// The alert task is not awaited, so the handler returns while the dialog is still open.
        /// </summary>
        private void OnWorkoutLogFileSizeLimit(object sender, EventArgs e)
        {
            MainPage.DisplayAlert("", AppResources.LogIsFull, AppResources.OK);
        }

        private static bool isDisplay = false;
        /// <summary>
        /// Returns true for the two errors handled here and false otherwise. Dialogs are posted to
        /// the main thread and not waited for, so the method can return before the user answers.
        /// </summary>
        public static async Task<bool> ShowMessageForEachErrorAsync(ERROR error)
        {
            switch (error)
            {
                case ERROR.SERVICE_NOT_FOUND:
                    if (Device.RuntimePlatform == Device.iOS)
                    {
                        PopupUtility.PushAndRemovePage(AppResources.BluetoothStateInvalid + "\n" + AppResources.RebootControlApp);
                    }
                    else {
                        // While a dialog is open, this call returns true without queuing another
                        // dialog and without cancelling the connection attempt.
                        if (isDisplay == true)
                        {
                            return true;
                        }
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            isDisplay = true;
                            bool result = await App.Current.MainPage.DisplayAlert("", AppResources.AndroidBluetoothValidation, AppResources.OK, AppResources.Cancel);
                            if (result == true)
                            {
                                if (await DependencyService.Get<IBluetoothValidator>().Refresh())
                                {
                                    await App.Current.MainPage.DisplayAlert("", AppResources.RebootControlApp, AppResources.OK);
                                }
                                else
                                {
                                    await App.Current.MainPage.DisplayAlert("", AppResources.BluetoothDisable +" "+ AppResources.Failure, AppResources.OK);
                                }
                            }
                            isDisplay = false;
                        });
                    }
                    // Both platforms then wait for the pending Bluetooth connection to be
                    // cancelled before returning true.
                    await GetBLEConnector().CancelConnect();
                    return true;

                case ERROR.AVAILABLE_UPDATE:
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        // This path sets isDisplay without checking it, so while the update dialog
                        // is open an Android SERVICE_NOT_FOUND call returns early.
                        isDisplay = true;
                        bool result = await App.Current.MainPage.DisplayAlert("", AppResources.UpdateSyvoTorControl, AppResources.Update, AppResources.Cancel);
                        if (result == true)
                        {
                            GetSyvoTorAccessor().OpenSyvoTorAppPage();
                        }
                        isDisplay = false;
                    });
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Called from OnStart and OnResume. For each registered cycle computer it builds a new
        /// system config and registers the OS time zone into it; with none registered it does
        /// nothing.
        /// </summary>
        private void RegisterTimeZone()
        {
            // 全てのサイクルコンピュータのカスタムタイムゾーンを登録する
            var cycleComputers = GetCycleComputerAccessor().GetRegisteredCycleComputer();
            foreach (var c in cycleComputers)
            {
                var config = c.CreateSystemConfig3();
                config.RegisterTimeZoneFromOS();
            }
        }
    }
}
