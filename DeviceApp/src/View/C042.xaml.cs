/*
 * Binds a bike's device settings to a Xamarin.Forms page: pedaling copy, left/right balance, the
 * four DI2 remote button commands, and ANT+ and Bluetooth power resending. The constructor reads
 * the cycle computer from the application properties and sets the toggles. OnAppearing subscribes
 * to connection and sync events and calls UpdateScreen, which rebuilds BikeToolConfig and
 * BleChannelConfig. When the computer is connected, UpdateScreen also loads the registered sensors
 * and the power meter in the background. Each picker or toggle handler edits the shared config
 * objects and then syncs them to the computer. IsInitialized is set only after the first
 * UpdateScreen, so toggle events do not write settings while the page is being filled or is
 * hidden.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CacheDataProvider;
using DeviceApp.Common;
using DeviceApp.Model.CycleComputer;
using DeviceApp.Model.CycleComputer.Config;
using DeviceApp.Model.CycleComputer.Config.Bikes;
using DeviceApp.Model.CycleComputer.Config.System;
using DeviceApp.Resource;
using DeviceApp.View.Popup;
using DeviceApp.ViewModel;
using DeviceApp.ViewModel.Types;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ERROR_CODE = DeviceApp.Model.BLE.CycleComputer.ERROR_CODE;

namespace DeviceApp.View
{
    /// <summary>
    /// C042 : 接続機器設定画面。
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class C042 : ControlAppContentPage
    {
        //--------------------------------------------------------------
        // Constants
        //--------------------------------------------------------------

        /// <summary>
        /// ペダリングコピーValues
        /// </summary>
        private static readonly IList<string> pedalCopyList = CacheDataDefineExtends.ToTextList(EnumUtility.AsEnumerable<CacheDataProvider.PEDAL_COPY_TYPE>());

        /// <summary>
        /// DI2スイッチValues
        /// </summary>
        private static readonly IList<string> di2List = CacheDataDefineExtends.ToTextList(EnumUtility.AsEnumerable<DI2_COMMAND_TYPE>());

        //--------------------------------------------------------------
        // Fields
        //--------------------------------------------------------------
        /// <summary>
        /// サイクルコンピュータインスタンス。
        /// </summary>
        private readonly CycleComputer cycleComputer;
        /// <summary>
        /// 対象の自転車。トグルボタンのイベントで使用するので保持しておく。
        /// </summary>
        private readonly Bike TargetBike;
        /// <summary>
        /// 対象の自転車のBikeToolConfig情報
        /// </summary>
        private BikeToolConfig BikeToolConfig;
        /// <summary>
        /// 対象の自転車のBLEChannelConfig情報
        /// </summary>
        private BLEChannelConfig BleChannelConfig;
        /// <summary>
        /// 対象の自転車に登録されているパワーメーターの情報
        /// </summary>
        private ISensorConfigable powerMeter;
        /// <summary>
        /// 対象の自転車に登録されているセンサー情報
        /// </summary>
        private IList<ISensorConfigable> RegisteredSensorList;
        /// <summary>
        /// 初期化済み判定
        /// </summary>
        private bool IsInitialized;
        /// <summary>
        /// 2度目のON eventかどうか
        /// </summary>
        private bool IsSecond;

        /// <summary>
        /// 接続情報
        /// </summary>
        public bool IsConnected => this.cycleComputer.GetConnectionStatus() == CacheDataProvider.DEVICE_STATUS.CONNECTED;

        //--------------------------------------------------------------
        // Constructor
        //--------------------------------------------------------------

        /// <summary>
        /// Initializes a new instance of the <see cref="C042"/> class.
        /// </summary>
        public C042(Bike currentBike)
        {
            this.InitializeComponent();
            this.TargetBike = currentBike;
            // The indexer throws if the key is absent, and the as-cast yields null if the stored
            // value is not a CycleComputer. Every later member call depends on this field.
            this.cycleComputer = Xamarin.Forms.Application.Current.Properties[PropertiesKey.ConfigurationTargetCycleComputer] as CycleComputer;
            // This first snapshot only seeds the toggles below; UpdateScreen replaces it each time
            // the page appears.
            this.BikeToolConfig = TargetBike.CreateToolConfig();
            //ANT
            this.antPowerSend.IsToggled = this.BikeToolConfig.Value.ANTPlusPowerReSend;
            // The device-number row is visible exactly when resending is on. UpdateScreen and both
            // toggle handlers keep that pairing.
            this.deviceNumber1border.IsVisible = this.BikeToolConfig.Value.ANTPlusPowerReSend;
            //BLE
            this.blePowerSend.IsToggled = this.BikeToolConfig.Value.BLEPowerReSend;
            this.deviceNumber2border.IsVisible = this.BikeToolConfig.Value.BLEPowerReSend;

            // MenuItems
            this.pedalCopyValue.Tapped += this.OntappedPedalCopyType;
            // Each tappable row opens its own picker. The handlers subscribe before they push the
            // popup, so the result message cannot arrive before anything is listening for it.
            this.balanceValue.Tapped += this.OntappedBalance;
            this.singleRight.Tapped += this.OnTappedDi2SingleRight;
            this.singleLeft.Tapped += this.OnTappedDi2SingleLeft;
            this.longRight.Tapped += this.OnTappedDi2LongRight;
            this.longLeft.Tapped += this.OnTappedDi2LongLeft;

            //Toggles
            this.antPowerSend.Toggled += this.IsToggledANTDevice;
            // Both toggle handlers ignore changes until IsInitialized is true, so setting
            // IsToggled from code during setup writes nothing.
            this.blePowerSend.Toggled += this.IsToggledBLEDevice;
            this.virtualPowerSetting.Tapped += async (s, e) =>
            {
                // Computers whose protocol is older than the version that supports virtual
                // settings are not sent to C060. Instead the user is asked to update, and only a
                // confirmed answer opens C016 modally.
                if (cycleComputer.HasOlderdProtocolVersionThan(Properties.ProtocolVersionProperties.VirtualSettingAvailableProtocolVersion))
                {
                    if (await this.DisplayAlert(string.Empty, AppResources.C001FwUpdateRequired, AppResources.OK, AppResources.Cancel))
                    {
                        await NavigationU.SafePushModalAsync(this.Navigation, new C016(), true);
                    }
                }
                else
                {
                    await NavigationU.SafePushAsync(this.Navigation, new C060(), true);
                }
            };

            //Link 
            this.speedPriority.Tapped += async (s, e) =>
            {
                // C043 receives the same bike object, so it works on the bike this page shows.
                await NavigationU.SafePushAsync(this.Navigation, new C043(TargetBike), true);
            };
        }

        #region Override ContentPage
        /// <summary>
        /// ジャンプできる項目の登録
        /// </summary>
        protected override void RegisteredJumpToDefinition()
        {
            // ジャンプ先の定義
            Definitions.JumpToDictionary = new Dictionary<string, Element>()
            {
                { AppResources.PedalingCopy, this.pedalCopyValue },
                { AppResources.LRBalance, this.balanceValue },
                { AppResources.AntPlusPowerOutput, this.antPowerSend },
                { AppResources.BluetoothPowerTransfer, this.blePowerSend },
                { AppResources.SingleClickRight, this.singleRight },
                { AppResources.SingleClickLeft, this.singleLeft },
                { AppResources.LongPressRight, this.longRight },
                { AppResources.LongPressLeft, this.longLeft },
            };
            // Each key is a localized label, and the value is the control that label should bring
            // into view inside this scroll view.
            Definitions.ScrollViewForJumpTo = this.scrollView;
        }
        /// <summary>
        /// ページ表示時の処理。
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // イベント登録
            this.cycleComputer.ChangeConnectionStateEvent += this.ChangeConnectionStateCycleComputer;
            // These subscriptions are paired with the removals in OnDisappearing. Without that
            // pairing, every reappearance would add another handler and UpdateScreen would run
            // several times per sync.
            this.cycleComputer.SyncEvent += this.OnSync;

            // 画面の更新
            this.UpdateScreen();           
            // The flag is set only after UpdateScreen has pushed the stored values into the
            // toggles, so that initial filling is not treated as a user change.
            this.IsInitialized = true;
        }

        /// <summary>
        /// ページ非表示時の処理。
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // イベント解除
            this.cycleComputer.ChangeConnectionStateEvent -= this.ChangeConnectionStateCycleComputer;
            this.cycleComputer.SyncEvent -= this.OnSync;

            // While the page is hidden, toggle events return early and change nothing.
            this.IsInitialized = false;
        }
        #endregion Override ContentPage

        #region Event Methods
        /// <summary>
        /// 接続状態変更時のイベント。
        /// </summary>
        private void ChangeConnectionStateCycleComputer(object sender, CycleComputerEventArgs e)
        {
            // The connection event may arrive off the UI thread, so the gray-out update is
            // marshalled to the main thread.
            Device.BeginInvokeOnMainThread(() => this.UpdateGrayout());
        }

        private void OnSync(object sender, CycleComputerSyncEventArgs args)
        {
            // Only the end of a sync refreshes the page; other sync stages are ignored.
            if (args.Sync == CycleComputer.Sync.End)
            {
                this.UpdateScreen();
            }
        }
        #endregion Event Methods

        #region Screen Methods
        /// <summary>
        /// Updates the screen.
        /// </summary>
        private void UpdateScreen()
        {
            // The configs are rebuilt on every refresh, so the handlers always edit values taken
            // from the latest sync and not from the constructor's snapshot.
            this.BikeToolConfig = TargetBike.CreateToolConfig();
            this.BleChannelConfig = cycleComputer.CreateBLEChannelConfig();

            this.pedalCopyValue.Value = this.BikeToolConfig.Value.PedalCopyType.ToText();

            // The stored value is the right-pedal share, and the left share is its complement to
            // 100. For example, a stored 45 is shown as "55 : 45", with the left share first.
            var right = 100 - this.BikeToolConfig.Value.RightPedalBalance;
            this.balanceValue.Value = right.ToString() + " : " + this.BikeToolConfig.Value.RightPedalBalance.ToString();

            //ANT
            this.antPowerSend.IsToggled = this.BikeToolConfig.Value.ANTPlusPowerReSend;
            this.antDeviceNum.Value = BikeToolConfig.Value.ANTDeviceNumber;
            this.deviceNumber1border.IsVisible = this.BikeToolConfig.Value.ANTPlusPowerReSend;

            //BLE
            this.blePowerSend.IsToggled = this.BikeToolConfig.Value.BLEPowerReSend;
            this.bleDeviceNum.Value = BikeToolConfig.Value.BLEDeviceNumber;
            this.deviceNumber2border.IsVisible = this.BikeToolConfig.Value.BLEPowerReSend;

            this.singleRight.Value = BikeToolConfig.Value.DiTwoRemoteR.ToText();
            this.singleLeft.Value = BikeToolConfig.Value.DiTwoRemoteL.ToText();
            this.longRight.Value = BikeToolConfig.Value.DiTwoRemoteRLong.ToText();
            this.longLeft.Value = BikeToolConfig.Value.DiTwoRemoteLLong.ToText();

            // Gray-out follows the current connection state on every refresh, not only when the
            // connection changes.
            this.UpdateGrayout();

            // When disconnected, RegisteredSensorList and powerMeter are not reloaded and keep
            // whatever they held before, which may be null.
            if (this.IsConnected)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // The sensor load runs behind an activity indicator. The ANT toggle handler
                    // can run before it finishes, which is why that handler null-checks the list.
                    await PopupUtility.ExecuteAsyncTaskWithActiveIndicatiorAsync(async () =>
                    {
                        // 対象自転車に登録されているセンサー情報及びパワーメーター情報の更新.
                        this.RegisteredSensorList = (await TargetBike.CreateBikeSensors().GetSensorConfigables()).ToList();             
                        // A light sensor only occupies an ANT channel here if it has light details
                        // registered. Otherwise it is dropped, so it does not count toward
                        // MAX_ANT_CHANNELS.
                        if (this.RegisteredSensorList.Any(s => s.Value.SensorType == CacheDataProvider.SENSOR_TYPE.LIGHT))
                        {
                            // ライトセンサー登録情報の更新.
                            BikeLightsSensor lightsSensor = (BikeLightsSensor)this.RegisteredSensorList.FirstOrDefault(s => s.Value.SensorType == CacheDataProvider.SENSOR_TYPE.LIGHT);
                            // The cast throws if the LIGHT entry is not a BikeLightsSensor.
                            if ((await lightsSensor.GetRegisteredLightDetailsSensors()).Count == 0)
                            {
                                // ライトディテールが登録されていない場合はリストから削除.
                                this.RegisteredSensorList.Remove(lightsSensor);
                            }
                        }

                        // The power meter is read in a separate call. The ANT handler uses its
                        // Enable flag to decide whether to ask the user to disable it.
                        this.powerMeter = await TargetBike.CreateBikeSensors().GetSensorConfigable(SENSOR_TYPE.POWER_METER);
                    });
                });
            }
        }
        #endregion Screen Methods

        #region ToggleTapEvents

        /// <summary>
        /// 接続状態に応じて、グレーアウト表示を切り替える.
        /// </summary>
        private void UpdateGrayout()
        {
            // Both power-resend switches are grayed out whenever the computer is not connected;
            // the other rows are not affected.
            bool isConnected = this.IsConnected;
            this.blePowerSend.IsGrayOut = !isConnected;
            this.antPowerSend.IsGrayOut = !isConnected;
        }

        /// <summary>
        /// ペダルコピーのタップイベント
        /// </summary>
        /// <param name="s">S.</param>
        /// <param name="e">Event.</param>
        private async void OntappedPedalCopyType(object s, EventArgs e)
        {
            // The subscription key is the popup title, so the message from this picker reaches
            // only this callback.
            Xamarin.Forms.MessagingCenter.Subscribe<PickerPopupViewModel, PickerPopupResult>(this, AppResources.PedalingCopy, 
                async (sender, arg) =>
            {
                // Update is false when the user closes the popup without choosing. In that case
                // nothing changes, but the subscription is still removed below.
                if (arg.Update)
                {
                    var index = arg.SelectedIndex;
                    // The picker index is mapped back to the enum through the same EnumUtility
                    // ordering that built pedalCopyList, so the label and the stored value stay
                    // aligned.
                    this.BikeToolConfig.Value.PedalCopyType = EnumUtility.FindFirstOrDefault<PEDAL_COPY_TYPE>(index);
                    this.pedalCopyValue.Value = pedalCopyList[index];

                    // Only the changed config object is sent to the computer; the page is not
                    // refreshed afterwards.
                    await this.BikeToolConfig.SyncToCycleComputerAsync();
                }

                // Unsubscribing after every result leaves at most one live subscription per tap,
                // so the next tap does not apply a choice twice.
                Xamarin.Forms.MessagingCenter.Unsubscribe<PickerPopupViewModel, PickerPopupResult>(this, AppResources.PedalingCopy);
            });

            // The initial selection is the enum's integer value used as a list index. This relies
            // on the list order matching the enum's underlying values.
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new PickerPopup(AppResources.PedalingCopy, pedalCopyList, (int)this.BikeToolConfig.Value.PedalCopyType));
        }
        
        /// <summary>
        /// 左右バランスのタップイベント。
        /// </summary>
        private async void OntappedBalance(object s, EventArgs e)
        {
            var right = 100 - this.BikeToolConfig.Value.RightPedalBalance;

            // The picker offers left shares from 1 to 99. Neither side can be set to 0 or 100 from
            // this control.
            var (values, labels) = NumberPickerListMaker.MakeRange((decimal)1, 99, string.Empty, "F0");
            // The current left share is located by its string. A stored value outside 1 to 99
            // gives IndexOf -1 as the initial index.
            await this.ShowPickerPopupAsync(AppResources.C042LeftBalanceSetting, values, values.IndexOf(right.ToString()), async (sender, arg) =>
            {
                if (arg.Update)
                {
                    var leftBalance = int.Parse(values[arg.SelectedIndex]);
                    // The choice is stored back as a right share. For example, picking left 60
                    // stores 40 and displays "60 : 40".
                    this.BikeToolConfig.Value.RightPedalBalance = 100 - leftBalance;
                    this.balanceValue.Value = leftBalance.ToString() + " : " + (100 - leftBalance).ToString();

                    await this.BikeToolConfig.SyncToCycleComputerAsync();
                }
            });
        }
        /// <summary>
        /// Ons the tapped di2 single right.
        /// </summary>
        /// <param name="s">S.</param>
        /// <param name="e">Event.</param>
        private async void OnTappedDi2SingleRight(object s, EventArgs e)
        {
            Xamarin.Forms.MessagingCenter.Subscribe<PickerPopupViewModel, PickerPopupResult>(this, AppResources.SingleClickRight,
                async (sender, arg) =>
                {
                    if (arg.Update)
                    {
                        // The same subscribe, map, sync and unsubscribe pattern as the pedal copy
                        // picker, applied to the right single-click command.
                        var index = arg.SelectedIndex;
                        this.BikeToolConfig.Value.DiTwoRemoteR = EnumUtility.FindFirstOrDefault<DI2_COMMAND_TYPE>(index);
                        this.singleRight.Value = di2List[index];

                        await this.BikeToolConfig.SyncToCycleComputerAsync();
                    }

                    Xamarin.Forms.MessagingCenter.Unsubscribe<PickerPopupViewModel, PickerPopupResult>(this, AppResources.SingleClickRight);
                });

            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new PickerPopup(AppResources.SingleClickRight, di2List, (int)this.BikeToolConfig.Value.DiTwoRemoteR));
        }
        /// <summary>
        /// Ons the tapped di2 single left.
        /// </summary>
        /// <param name="s">S.</param>
        /// <param name="e">Event.</param>
        private async void OnTappedDi2SingleLeft(object s, EventArgs e)
        {
            Xamarin.Forms.MessagingCenter.Subscribe<PickerPopupViewModel, PickerPopupResult>(this, AppResources.SingleClickLeft,
                async (sender, arg) =>
                {
                    if (arg.Update)
                    {
                        // Same pattern for the left single-click command, keyed by its own title
                        // so the four DI2 pickers do not receive each other's results.
                        var index = arg.SelectedIndex;
                        this.BikeToolConfig.Value.DiTwoRemoteL = EnumUtility.FindFirstOrDefault<DI2_COMMAND_TYPE>(index);
                        this.singleLeft.Value = di2List[index];

                        await this.BikeToolConfig.SyncToCycleComputerAsync();
                    }

                    Xamarin.Forms.MessagingCenter.Unsubscribe<PickerPopupViewModel, PickerPopupResult>(this, AppResources.SingleClickLeft);
                });

            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new PickerPopup(AppResources.SingleClickLeft, di2List, (int)this.BikeToolConfig.Value.DiTwoRemoteL));
        }
        /// <summary>
        /// Ons the tapped di2 long right.
        /// </summary>
        /// <param name="s">S.</param>
        /// <param name="e">Event.</param>
        private async void OnTappedDi2LongRight(object s, EventArgs e)
        {
            Xamarin.Forms.MessagingCenter.Subscribe<PickerPopupViewModel, PickerPopupResult>(this, AppResources.LongPressRight,
                async (sender, arg) =>
                {
                    if (arg.Update)
                    {
                        // Same pattern for the right long-press command.
                        var index = arg.SelectedIndex;
                        this.BikeToolConfig.Value.DiTwoRemoteRLong = EnumUtility.FindFirstOrDefault<DI2_COMMAND_TYPE>(index);
                        this.longRight.Value = di2List[index];

                        await this.BikeToolConfig.SyncToCycleComputerAsync();
                    }

                    Xamarin.Forms.MessagingCenter.Unsubscribe<PickerPopupViewModel, PickerPopupResult>(this, AppResources.LongPressRight);
                });

            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new PickerPopup(AppResources.LongPressRight, di2List, (int)this.BikeToolConfig.Value.DiTwoRemoteRLong));
        }
        /// <summary>
        /// Ons the tapped di2 long left.
        /// </summary>
        /// <param name="s">S.</param>
        /// <param name="e">Event.</param>
        private async void OnTappedDi2LongLeft(object s, EventArgs e)
        {
            Xamarin.Forms.MessagingCenter.Subscribe<PickerPopupViewModel, PickerPopupResult>(this, AppResources.LongPressLeft,
                async (sender, arg) =>
                {
                    if (arg.Update)
                    {
                        // Same pattern for the left long-press command.
                        var index = arg.SelectedIndex;
                        this.BikeToolConfig.Value.DiTwoRemoteLLong = EnumUtility.FindFirstOrDefault<DI2_COMMAND_TYPE>(index);
                        this.longLeft.Value = di2List[index];

                        await this.BikeToolConfig.SyncToCycleComputerAsync();
                    }

                    Xamarin.Forms.MessagingCenter.Unsubscribe<PickerPopupViewModel, PickerPopupResult>(this, AppResources.LongPressLeft);
                });

            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new PickerPopup(AppResources.LongPressLeft, di2List, (int)this.BikeToolConfig.Value.DiTwoRemoteLLong));
        }

        /// <summary>
        /// Event method for toggling by tapping the ANT+ switch.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event arguments.</param>
        private async void IsToggledANTDevice(object sender, ToggledEventArgs e)
        {
            // The switch state and the device-number row follow the tap first, and the checks
            // below may set them back.
            this.antPowerSend.IsToggled = e.Value;
            this.deviceNumber1border.IsVisible = e.Value;

            // Events raised while the page is being filled or is hidden only update the view and
            // are never synced.
            if (!this.IsInitialized)
            {
                return;
            }
            await PopupUtility.ExecuteAsyncTaskWithActiveIndicatiorAsync(async () =>
            {
                // RegisteredSensorList is filled only by the asynchronous load in UpdateScreen
                // when the computer is connected. Before that load finishes, or while
                // disconnected, the list is null and no channel counts as occupied.
                var channel = this.RegisteredSensorList?.Where(sensor => sensor.Value.SensorType != SENSOR_TYPE.POWER_METER).ToList() ?? new List<ISensorConfigable>();
                // The power meter is excluded from the count, so only the other sensors are
                // measured against the ANT channel limit. This check runs whether the switch is
                // being turned on or off.
                if (channel.Count >= CacheDataProvider.Define.MAX_ANT_CHANNELS)
                {
                    // After a rejection the next pass returns without an alert or any config
                    // change. If resetting IsToggled below raises Toggled again, that second pass
                    // is the one that is skipped.
                    if (this.IsSecond)
                    {
                        this.IsSecond = false;
                        return;
                    }

                    await this.DisplayAlert(string.Empty, AppResources.NoFreeChannel, AppResources.OK);
                    this.antPowerSend.IsToggled = false;
                    this.deviceNumber1border.IsVisible = false;
                    // The flag is armed only on the rejection path and is cleared by the pass it
                    // skips.
                    this.IsSecond = true;
                    return;
                }

                // 登録済み(且つ　LRバランスの計算が有効)の場合は無効にする.
                if (e.Value && this.powerMeter?.Value.Enable == true)
                {
                    // Turning resend on while the registered power meter is enabled requires
                    // disabling the meter first, and the user must confirm that.
                    if (await this.DisplayAlert(string.Empty, AppResources.ToastInvalidPowerMeterQuestion, AppResources.OK, AppResources.Cancel))
                    {
                        this.powerMeter.Value.Enable = false;

                        // ANTPlusPowerReSend is stored and synced only after the power meter
                        // update succeeds. A refusal or a failed update falls through to switch
                        // the toggle back off.
                        if (await this.powerMeter.UpdateAsync() == ERROR_CODE.NO_ERROR)
                        {
                            this.BikeToolConfig.Value.ANTPlusPowerReSend = true;

                            // サイクルコンピュータに設定を反映.
                            await this.BikeToolConfig.SyncToCycleComputerAsync();
                            return;
                        }
                    }

                    // The config is not written on this path, so ANTPlusPowerReSend keeps its
                    // previous value.
                    this.antPowerSend.IsToggled = false;
                    this.deviceNumber1border.IsVisible = false;
                }
                else
                {
                    // Turning resend off, or turning it on when no enabled power meter is
                    // registered, stores the switch value directly.
                    this.BikeToolConfig.Value.ANTPlusPowerReSend = e.Value;

                    // サイクルコンピュータに設定を反映.
                    await this.BikeToolConfig.SyncToCycleComputerAsync();
                }
            });
        }

        /// <summary>
        /// Event method for toggling by tapping the BLE switch.
        /// </summary>
        /// <param name="s">Sender.</param>
        /// <param name="e">Event arguments.</param>
        private async void IsToggledBLEDevice(object s, ToggledEventArgs e)
        {
            this.blePowerSend.IsToggled = e.Value;

            // As with ANT, events during filling or while hidden only move the switch.
            if (!this.IsInitialized)
            {
                return;
            }

            //空きチャンネルがなければ警告を出す
            if (e.Value && !this.BleChannelConfig.Value.IsExistEmptyChannel && !this.BleChannelConfig.Value.IsEnableBLEResender)
            {
                // Enabling is refused only when there is no empty BLE channel and the resender is
                // not already enabled; an already enabled resender can be turned on again without
                // a free channel.
                await this.DisplayAlert(string.Empty, AppResources.NoFreeChannelWarning, AppResources.OK);
                this.blePowerSend.IsToggled = false;
                return;
            }

            //Deviceのstackを出す
            this.deviceNumber2border.IsVisible = e.Value;

            // サイクルコンピュータに設定を反映.
            await PopupUtility.ExecuteAsyncTaskWithActiveIndicatiorAsync(async () =>
            {
                //新しいものに更新
                this.BleChannelConfig.Value.IsEnableBLEResender = e.Value;

                //Update 失敗時の対処
                ERROR_CODE bleError = await this.BleChannelConfig.SyncToCycleComputerAsync();

                //失敗時はViewを戻す
                if (bleError != ERROR_CODE.NO_ERROR)
                {
                    // When the channel sync fails, the device-number row is set back and
                    // BikeToolConfig is not written, so the tool config is only changed after the
                    // channel change has been applied.
                    this.deviceNumber2border.IsVisible = !e.Value;
                    return;
                }

                // The tool config is updated second, after the BLE channel config reported
                // NO_ERROR.
                this.BikeToolConfig.Value.BLEPowerReSend = e.Value;

                // サイクルコンピュータに設定を反映.
                await this.BikeToolConfig.SyncToCycleComputerAsync();
            });
        }
        #endregion ToggleTapEvents
    }
}
