/*
 * Drives Wi-Fi settings for the cycle computer held in the application properties: switching the
 * device's Wi-Fi setting, scanning, and connecting. Access points are split into a saved
 * (registered) list and a detected list, each paired with a dictionary keyed by SSID. Turning
 * Wi-Fi on syncs the setting to the device, waits, and starts a scan. Scan results arrive through
 * DiscoveredWifiEvent while the page is shown and are moved into the list matching their
 * registered flag. Tapping a row connects or navigates, and a successful connection restarts the
 * scan.
 */
using DeviceApp.Common;
using DeviceApp.Model.BLE.CycleComputer;
using DeviceApp.Model.CycleComputer;
using DeviceApp.Model.CycleComputer.Config.WiFi;
using DeviceApp.Model.CycleComputer.WiFi;
using DeviceApp.Resource;
using DeviceApp.View;
using DeviceApp.View.Popup;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace DeviceApp.ViewModel
{
    class C026ViewModel : NotifyPropertyChangedBase
    {
        private INavigation Navigation { get; }

        public ICommand CmdNext { get; }

        /// <summary>
        /// Null when no cycle computer was stored under the configuration key.
        /// </summary>
        private WifiAccessPoints WifiApAccessor { get; set; }

        private WifiConfig WifiConf { get; set; }

        private CycleComputer CycleComp { get; set; }

        /// <summary>
        /// Backing field for SearchingIndicator. It is set true only when a scan is started and
        /// false when one is stopped.
        /// </summary>
        private bool searching = false;
        public bool SearchingIndicator
        {
            get => this.searching;
            private set
            {
                if (this.searching != value)
                {
                    this.searching = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// False when no Wi-Fi config exists. It reads the config directly and raises no change
        /// notice itself, so RequestSwitchWifiStatus raises one at its end.
        /// </summary>
        public bool IsWifiEnabled => WifiConf?.Value.Validation ?? false;

        /// <summary>
        /// The saved list and its index are kept in step. The dictionary maps each SSID to the same
        /// row object that sits in the list.
        /// </summary>
        public ObservableCollection<WifiAccessPointListItem> ListWifiApSaved { get; set; } = new ObservableCollection<WifiAccessPointListItem>();

        public Dictionary<string, WifiAccessPointListItem> DicWifiApSavedIndex { get; set; } = new Dictionary<string, WifiAccessPointListItem>();

        /// <summary>
        /// Same pairing for detected access points that are not registered.
        /// </summary>
        public ObservableCollection<WifiAccessPointListItem> ListWifiApDetected { get; set; } = new ObservableCollection<WifiAccessPointListItem>();

        public Dictionary<string, WifiAccessPointListItem> DicWifiApDetectedIndex { get; set; } = new Dictionary<string, WifiAccessPointListItem>();

        public ICommand CmdOnTappedListItem { get; }
        public ICommand CmdOnSelectDeleteMenu { get; }

        /// <summary>
        /// If no cycle computer is stored, WifiConf and WifiApAccessor stay null, and the switch
        /// request returns without doing anything.
        /// </summary>
        public C026ViewModel(INavigation navigation)
        {
            this.Navigation = navigation;
            // Stops the scan, which also empties the detected list, before pushing C003(false).
            CmdNext = new Command(async () =>
            {
                await StopWifiApSearchingAsync();
                await NavigationU.SafePushAsync(navigation, new C003(false));
            });

            CmdOnTappedListItem = new Command<WifiAccessPointListItem>((item) => OnItemTapped(item));
            CmdOnSelectDeleteMenu = new Command<WifiAccessPointListItem>((item) => DeleteAccessPoint(item));

            var Props = Application.Current.Properties;
            CycleComp = Props[PropertiesKey.ConfigurationTargetCycleComputer] as CycleComputer;

            if (CycleComp != null)
            {
                WifiConf = CycleComp.CreateWifiConfig();
                WifiApAccessor = CycleComp.CreateWifiAccessPoints();
            }
        }

        /// <summary>
        /// Same path as turning the toggle on, but without resetting a switch control afterwards.
        /// </summary>
        public async Task WifiOn()
        {
            await RequestSwitchWifiStatus(true);
        }

        /// <summary>
        /// Guards the toggle handler: while one switch request is in flight, further Toggled events
        /// are ignored.
        /// </summary>
        private bool WiFiSwitchProcessing = false;
        /// <summary>
        /// Handler for the switch control. After the request it sets the switch to the real
        /// setting, so a refused or failed change shows the old state again.
        /// </summary>
        public async void RequestSwitchWifiStatus(object sender, ToggledEventArgs e)
        {
            var bWifiEnable = e.Value;

            if (WiFiSwitchProcessing)
            {
                return;
            }

            WiFiSwitchProcessing = true;

            await RequestSwitchWifiStatus(bWifiEnable);

            ((Switch)sender).IsToggled = IsWifiEnabled;

            // Cleared only after the switch is reset. A Toggled event raised by that reset is
            // therefore dropped by the guard instead of starting another request.
            WiFiSwitchProcessing = false;
        }

        /// <summary>
        /// Returns at once when there is no config or the setting already matches the request.
        /// Otherwise it shows a processing popup, refuses while logging, and writes the new value.
        /// On success it starts scanning when turning on, or stops scanning and empties both lists
        /// when turning off.
        /// </summary>
        private async Task RequestSwitchWifiStatus(bool bWifiEnable)
        {
            if (WifiConf == null)
            {
                return;
            }
            if (IsWifiEnabled == bWifiEnable)
            {
                return;
            }

            var popup = new ProcessingPopup(bWifiEnable ? AppResources.WifiEnabling : AppResources.WifiDisabling);
            await PopupNavigation.Instance.PushAsync(popup);
            // A null device status counts as not logging. When logging, the popup is removed and a
            // message is shown whose callback calls SafePopAsync for C026.
            if ((await CycleComp.ReadDeviceStatusAsync())?.IsLogging ?? false)
            {
                await PopupNavigation.Instance.RemovePageAsync(popup);
                PopupUtility.PushAndRemovePage(AppResources.CannotChangeInLogging, async () => await NavigationU.SafePopAsync(Navigation, typeof(C026)));
                return;
            }

            // previousStatus keeps the old value so it can be put back if the sync fails.
            bool previousStatus = IsWifiEnabled;
            WifiConf.Value.Validation = bWifiEnable;
            var result = await WifiConf.SyncToCycleComputerAsync();
            if (ERROR_CODE.NO_ERROR == result)
            {
                if (WifiConf.Value.Validation)
                {
                    // 設定を有効にした場合、サービスの立ち上がり待ちを挟む
                    await Task.Delay(1500);

                    // Validation is already true here, so StartWifiApSearchingAsync skips its own
                    // switch request and goes straight to scanning.
                    await StartWifiApSearchingAsync();

                }
                else
                {
                    await StopWifiApSearchingAsync();
                    ListWifiApSaved.Clear();
                    DicWifiApSavedIndex.Clear();
                }
            }
            // Runs on success and failure alike, before the failure check below.
            await WifiConf.SyncFromCycleComputerAsync();
            await PopupNavigation.Instance.RemovePageAsync(popup);
            
            if (ERROR_CODE.NO_ERROR != result)
            {
                // Applied after the read-back, so on failure the local value ends as it was before
                // the request. For example, a failed attempt to turn on from off leaves Validation
                // false, and the message shows the error code.
                WifiConf.Value.Validation = previousStatus;
                PopupUtility.PushAndRemovePage(string.Format(AppResources.FailedToChange, result));
            }
            // The only change notice for IsWifiEnabled. It is raised on every path past the early
            // returns except the logging refusal.
            OnPropertyChanged(nameof(IsWifiEnabled));
        }

        /// <summary>
        /// Tries to turn Wi-Fi on first when it is off. Scanning starts only if Wi-Fi is then
        /// enabled and an accessor exists, so a refused or failed switch leaves SearchingIndicator
        /// unchanged.
        /// </summary>
        public async Task StartWifiApSearchingAsync()
        {
            if (!IsWifiEnabled)
            {
                // Wi-Fi を起動させる
                await RequestSwitchWifiStatus(true);
            }

            if (IsWifiEnabled && WifiApAccessor != null)
            {
                SearchingIndicator = true;
                await WifiApAccessor.StartSearchWifiAccessPointAsync();
            }
        }

        /// <summary>
        /// With ClearList false, the detected rows stay on screen. ConnectAccessPoint uses this
        /// when it restarts a scan after connecting.
        /// </summary>
        public async Task StopWifiApSearchingAsync(bool ClearList = true)
        {
            SearchingIndicator = false;
            await WifiApAccessor.StopSearchWifiAccessPointAsync();
            if (ClearList)
            {
                ListWifiApDetected.Clear();
                DicWifiApDetectedIndex.Clear();
            }
        }

        public void OnAppearing()
        {
            // Scan results reach UpdateWifiAPListDetected only between OnAppearing and
            // OnDisappearing. The two calls must be paired, or the handler is attached twice and
            // runs twice per result.
            WifiApAccessor.DiscoveredWifiEvent += UpdateWifiAPListDetected;
        }

        public void OnDisappearing()
        {
            WifiApAccessor.DiscoveredWifiEvent -= UpdateWifiAPListDetected;

            // ListView は変更が反映されない場合があるので、表示を更新するために元ある情報をコピーして入れ直す
            var list = new ObservableCollection<WifiAccessPointListItem>();
            foreach (var item in ListWifiApSaved)
            {
                list.Add(item);
            }

            ListWifiApSaved.Clear();
            foreach (var item in list)
            {
                ListWifiApSaved.Add(item);
            }
        }

        /// <summary>
        /// Handles three cases. A connected row does nothing. An encrypted row that is not
        /// registered pushes C027 with its SSID. Any other row connects with an empty password.
        /// </summary>
        private async void OnItemTapped(WifiAccessPointListItem WifiAp)
        {
            if (WifiAp.Validation)
            {
                // already connected
                Logger.D($"Access point({WifiAp.SSID}) already connected.");
                return;
            }

            if (WifiAp.Encrypt && !WifiAp.IsRegistered)
            {
                var ssid = WifiAp.SSID;
                await NavigationU.SafePushAsync(Navigation, new C027(ssid));
                return;
            }

            WifiAp.WifiApAccessor.Password = ""; // 履歴からの接続は、パスワードがいらない想定
            await ConnectAccessPoint(WifiAp.WifiApAccessor);
        }

        /// <summary>
        /// Asks for confirmation first. The please-wait popup pushed after confirmation is popped
        /// at the end on every path, even when the SSID is not in the saved index and nothing is
        /// deleted.
        /// </summary>
        private async void DeleteAccessPoint(WifiAccessPointListItem WifiAP)
        {
            var button = await Application.Current.MainPage.DisplayAlert(
                "",
                AppResources.C026DeleteConfirmPopup,
                AppResources.Delete, AppResources.Cancel);

            if (!button)
            {
                return;
            }

            await PopupNavigation.Instance.PushAsync(new ProcessingPopup(AppResources.PleaseWait));

            // Only saved rows can be deleted, and deletion is refused while logging. On success
            // the row leaves both saved structures, and the matching stored configs are marked
            // unregistered.
            if (DicWifiApSavedIndex.ContainsKey(WifiAP.SSID))
            {
                var LoggingStatus = await CycleComp.ReadDeviceStatusAsync();
                if (LoggingStatus?.IsLogging ?? false)
                {
                    PopupUtility.PushAndRemovePage(AppResources.CannotChangeInLogging, async () => await NavigationU.SafePopAsync(Navigation, typeof(C026)));
                }
                else if (await DicWifiApSavedIndex[WifiAP.SSID].WifiApAccessor.DeleteAsync() == ERROR_CODE.NO_ERROR)
                {
                    DicWifiApSavedIndex.Remove(WifiAP.SSID);
                    ListWifiApSaved.Remove(WifiAP);
                    RegisterFlagOff(WifiAP.SSID);
                }
                else
                {
                    PopupUtility.PushAndRemovePage(AppResources.C011DeleteMapFailed);
                }
            }

            await PopupNavigation.Instance.PopAsync();
        }

        /// <summary>
        /// Every stored config whose SSID equals the deleted one, compared case-sensitively, gets
        /// IsRegistered false and is written back with Register(). Nothing happens when there is no
        /// accessor or config list.
        /// </summary>
        private void RegisterFlagOff(string deleteSsid)
        {
            var wifiAccessPoints = WifiApAccessor?.GetWifiAccessPointConfigs();
            if (wifiAccessPoints == null)
            {
                return;
            }

            foreach (var wifiAccessPoint in wifiAccessPoints)
            {
                if (wifiAccessPoint.Value.SSID.Equals(deleteSsid))
                {
                    wifiAccessPoint.Value.IsRegistered = false;
                    wifiAccessPoint.Register();
                }
            }
        }

        /// <summary>
        /// Looks up the SSID in the saved index first, then in the detected index. It sets the
        /// password on the found row's accessor and connects. The result is always true, even when
        /// no row matches and nothing happens.
        /// </summary>
        public async Task<bool> ConnectAccessPoint(string ID, string Password)
        {
            WifiAccessPointListItem WifiAP = null;
            if (DicWifiApSavedIndex.ContainsKey(ID))
            {
                WifiAP = DicWifiApSavedIndex[ID];
            }
            else if (DicWifiApDetectedIndex.ContainsKey(ID))
            {
                WifiAP = DicWifiApDetectedIndex[ID];
            }

            if (WifiAP != null)
            {
                WifiAP.WifiApAccessor.Password = Password;
                await ConnectAccessPoint(WifiAP.WifiApAccessor);
            }
            return true;
        }

        /// <summary>
        /// Shows a connecting popup around ConnectAsync. On success it waits one second, then stops
        /// and restarts the scan, keeping the detected rows. On failure the password is cleared; a
        /// LOGGING result gets the logging message with its pop-back callback, and other errors get
        /// a generic failure message.
        /// </summary>
        private async Task ConnectAccessPoint(WifiAccessPoint wifiApAccessor)
        {
            if (wifiApAccessor == null)
            {
                return;
            }

            Logger.D($"Connect to access point SSID={wifiApAccessor.Value.SSID}");
            await PopupNavigation.Instance.PushAsync(new ProcessingPopup(AppResources.C026ConnectingAccessPoint));
            var result = await wifiApAccessor.ConnectAsync(wifiApAccessor.Password);
            await PopupNavigation.Instance.PopAsync();

            if (ERROR_CODE.NO_ERROR == result)
            {
                // 少し待ってからスキャンし直す
                await Task.Delay(1000);
                await StopWifiApSearchingAsync(false);
                await StartWifiApSearchingAsync();
            }
            else if (ERROR_CODE.LOGGING == result)
            {
                wifiApAccessor.Password = string.Empty;
                PopupUtility.PushAndRemovePage(AppResources.CannotChangeInLogging, async () => await NavigationU.SafePopAsync(Navigation, typeof(C026)));
            }
            else
            {
                wifiApAccessor.Password = string.Empty;
                PopupUtility.PushAndRemovePage(AppResources.ConnectingWifiIsFailure);
            }
        }

        /// <summary>
        /// Rebuilds the saved list from the stored configs, taking only registered entries. The
        /// first config for an SSID wins and later duplicates are skipped. A detected row with the
        /// same SSID is removed from the detected list. Both lists stay untouched when there is no
        /// accessor or config list.
        /// </summary>
        public void UpdateWifiAPListSaved()
        {
            var wifiAccessPoints = WifiApAccessor?.GetWifiAccessPointConfigs();
            if (wifiAccessPoints == null)
            {
                return;
            }

            ListWifiApSaved.Clear();
            DicWifiApSavedIndex.Clear();
            foreach (var wifiAccessPoint in wifiAccessPoints)
            {
                if (wifiAccessPoint.Value.IsRegistered && !DicWifiApSavedIndex.ContainsKey(wifiAccessPoint.Value.SSID))
                {
                    var Ap = new WifiAccessPointListItem(wifiAccessPoint);
                    ListWifiApSaved.Add(Ap);
                    DicWifiApSavedIndex.Add(Ap.SSID, Ap);

                    // 既に保存されているアクセスポイントが候補リストの中に含まれていれば、候補から除外する
                    if (DicWifiApDetectedIndex.ContainsKey(wifiAccessPoint.Value.SSID))
                    {
                        var Ap2 = DicWifiApDetectedIndex[wifiAccessPoint.Value.SSID];
                        ListWifiApDetected.Remove(Ap2);
                        DicWifiApDetectedIndex.Remove(wifiAccessPoint.Value.SSID);
                    }
                }
            }
        }

        /// <summary>
        /// Runs for each scanned access point. The event's registered flag picks the target list,
        /// saved or detected. The SSID is first removed from the other list. It is then either
        /// added as a new row or, when already present, its existing row is updated in place.
        /// </summary>
        public void UpdateWifiAPListDetected(object sender, WifiEventArgs args)
        {
            ObservableCollection<WifiAccessPointListItem> OriginalList;
            Dictionary<string, WifiAccessPointListItem> OriginalDicIndex;
            ObservableCollection<WifiAccessPointListItem> CheckList;
            Dictionary<string, WifiAccessPointListItem> CheckDicIndex;

            var SSID = args.AccessPoint.Value.SSID;
            var bRegistered = args.AccessPoint.Value.IsRegistered;
            Logger.D($"Wifi access point detected. SSID={SSID} Registered={bRegistered} Connected={args.AccessPoint.Value.IsConncted}");

            if (bRegistered)
            {
                OriginalList = ListWifiApSaved; OriginalDicIndex = DicWifiApSavedIndex;
                CheckList = ListWifiApDetected; CheckDicIndex = DicWifiApDetectedIndex;
            }
            else
            {
                OriginalList = ListWifiApDetected; OriginalDicIndex = DicWifiApDetectedIndex;
                CheckList = ListWifiApSaved; CheckDicIndex = DicWifiApSavedIndex;
            }

            // 別のリストに移っていてはいけない
            if (CheckDicIndex.ContainsKey(SSID))
            {
                var Ap = CheckDicIndex[SSID];
                // A failure while removing is logged and the handler carries on.
                try
                {
                    CheckList.Remove(Ap);
                    CheckDicIndex.Remove(SSID);
                }
                catch(Exception e)
                {
                    Logger.E(e);
                }
            }

            // リストに無ければ新規追加
            if (!OriginalDicIndex.ContainsKey(SSID))
            {
                // A new row wraps the event's access point as is and returns before the update
                // steps below.
                var Ap = new WifiAccessPointListItem(args.AccessPoint);
                OriginalList.Add(Ap);
                OriginalDicIndex.Add(SSID, Ap);
                return;
            }

            // Updates write through to the existing row's own accessor, not the event's object, so
            // the stored Value takes the scanned state.
            OriginalDicIndex[SSID].Validation = args.AccessPoint.Value.IsConncted;

            // ピン表示を変更するために [ConnectedImageSource] の値が変わったことを伝達
            OriginalDicIndex[SSID].ConnectedImageSource = "dummy";
            // Tests the row's stored registered flag, which the last step then overwrites with the
            // event's. For a registered row, a scanned level of 0 is ignored: stored 3 and scanned
            // 0 keeps 3. Encryption is taken from the scan only while the row shows it off, so a
            // row already marked encrypted stays so.
            if (OriginalDicIndex[SSID].IsRegistered)
            {
                // Android 版だけビーコンの解析結果で信号強度0 が取れてしまうため、1以上が取れたときのみ反映
                if (args.AccessPoint.Value.SignalLevel > 0)
                {
                    OriginalDicIndex[SSID].RSSI = args.AccessPoint.Value.SignalLevel;
                }

                if (!OriginalDicIndex[SSID].Encrypt)
                {
                    // うまくScan情報が取れないで、暗号化がOff 扱いになっているかもしれないので、スキャン結果で更新する
                    OriginalDicIndex[SSID].Encrypt = args.AccessPoint.Value.IsEncrypted;
                }
            }
            else
            { // 未登録のものは、一覧に登録しているものがすべてScan情報を反映している。
                // Unregistered rows take the scanned level as is, including 0.
                OriginalDicIndex[SSID].RSSI = args.AccessPoint.Value.SignalLevel;
            }
            // ピン表示を変更するために [IntensityImageSource] の値が変わったことを伝達
            OriginalDicIndex[SSID].IntensityImageSource = "dummy";

            // Copied last, so the registered check above still used the row's previous flag.
            OriginalDicIndex[SSID].IsRegistered = args.AccessPoint.Value.IsRegistered;
        }

        /// <summary>
        /// Row model. Each settable property except the two image sources reads and writes the
        /// wrapped access point's Value, so an edit through a row changes that shared object and
        /// raises a change notice.
        /// </summary>
        public class WifiAccessPointListItem : NotifyPropertyChangedBase
        {
            public WifiAccessPoint WifiApAccessor { get; }

            public WifiAccessPointListItem(WifiAccessPoint WifiAp)
            {
                this.WifiApAccessor = WifiAp;
            }

            public bool Validation
            {
                get => this.WifiApAccessor.Value.IsConncted;
                set
                {
                    this.WifiApAccessor.Value.IsConncted = value;
                    OnPropertyChanged();
                }
            }

            public string SSID
            {
                get => this.WifiApAccessor.Value.SSID;
                set
                {
                    this.WifiApAccessor.Value.SSID = value;
                    OnPropertyChanged();
                }
            }

            public bool Encrypt
            {
                get => this.WifiApAccessor.Value.IsEncrypted;
                set
                {
                    this.WifiApAccessor.Value.IsEncrypted = value;
                    OnPropertyChanged();
                }
            }

            /// <summary>
            /// Derived from Validation. The setter ignores its value and only raises the change
            /// notice, which is how the detection handler makes the view re-read the image.
            /// </summary>
            public string ConnectedImageSource
            {
                get
                {
                    if (!this.Validation)
                    {
                        return "";
                    }

                    return "Check.png";
                }
                set
                {
                    OnPropertyChanged();
                }
            }

            public int RSSI
            {
                get => this.WifiApAccessor.Value.SignalLevel;
                set
                {
                    this.WifiApAccessor.Value.SignalLevel = value;
                    OnPropertyChanged();
                }
            }

            /// <summary>
            /// Picks an icon by signal level and encryption. Levels 1, 2 and 3 each have an
            /// encrypted and an open image, any level above 3 uses the top pair, and 0 or below
            /// gives an empty string. For example, level 7 encrypted returns the same image as
            /// level 4 encrypted. The setter only raises the notice.
            /// </summary>
            public string IntensityImageSource
            {
                get
                {
                    var rssi = this.RSSI;
                    switch (rssi)
                    {
                        case 1:
                            return this.Encrypt ? "p0525_wifiicon.png" : "p0521_wifiicon.png";
                        
                        case 2:
                            return this.Encrypt ? "p0526_wifiicon.png" : "p0522_wifiicon.png";
                        
                        case 3:
                            return this.Encrypt ? "p0527_wifiicon.png" : "p0523_wifiicon.png";
                        
                        default:
                            if (3 < rssi) return this.Encrypt ? "p0528_wifiicon.png" : "p0524_wifiicon.png";

                            return "";
                    }
                }
                set
                {
                    OnPropertyChanged();
                }
            }

            public bool IsRegistered
            {
                get => this.WifiApAccessor.Value.IsRegistered;
                set
                {
                    this.WifiApAccessor.Value.IsRegistered = value;
                    OnPropertyChanged();
                }
            }
        }
    }
}
