/*
 * Backs a sensor detail screen. It copies one sensor's settings from the shared cycle computer
 * into bindable properties, polls the sensor while the page is shown, and writes switch, name and
 * delete actions back. The constructor seeds the backing fields without raising notifications.
 * OnAppearing or OnResume then start a System.Timers.Timer whose ticks move to the main thread and
 * call UpdateSensorStatusAsync, which reads the sensor under the cycle computer's semaphore and
 * then calls the subclass's UpdateSensorInfo. OnDisappearing and OnSleep clear isAppearing before
 * stopping the timer, because StopTimer does nothing while that flag is set. Subclasses supply
 * UpdateSensorInfo and PopNavigationAsync.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using DeviceApp.Common;
using DeviceApp.Model.BLE.CycleComputer;
using DeviceApp.Model.CycleComputer;
using DeviceApp.Model.CycleComputer.Config;
using DeviceApp.Resource;
using DeviceApp.View;
using DeviceApp.View.Popup;
using DeviceApp.ViewModel.Types;
using Xamarin.Forms;

namespace DeviceApp.ViewModel
{
    public abstract class C041ViewModelBase : NotifyPropertyChangedBase
    {
        #region Properties
        protected CycleComputer CycleComputer { get; }
        protected INavigation Navigation { get; }
        protected ISensorConfigable Configable { get; }

        public string Title => Configable.Value.SensorType.ToText(Configable.Value.DeviceType);
        public string SensorTitle => Configable.Value.SensorType.ToText();
        public string DeviceNumber => Configable.Value.DeviceID;

        private bool isEnableSwitch;
        private string sensorName;
        public string SensorName
        {
            get => sensorName;
            set
            {
                if (sensorName != value)
                {
                    sensorName = value;
                    OnPropertyChanged(nameof(SensorName));
                }
            }
        }
        /// <summary>
        /// Setting this from code also calls ToggleSensorSwitch. That method returns at once when
        /// the model's Enable already equals the value, so copying the switch state from the model
        /// writes nothing back.
        /// </summary>
        public bool IsEnableSwitch
        {
            get => isEnableSwitch;
            set
            {
                if (isEnableSwitch != value)
                {
                    isEnableSwitch = value;
                    OnPropertyChanged(nameof(IsEnableSwitch));
                    ToggleSensorSwitch(value);
                }
            }
        }

        private bool isConnected;
        /// <summary>
        /// The Status and Battery getters depend on this flag, hence the extra notifications. Only
        /// UpdateSensorStatusAsync and the connection event set it.
        /// </summary>
        public bool IsConnected
        {
            get => isConnected;
            private set
            {
                if (isConnected != value)
                {
                    isConnected = value;
                    OnPropertyChanged(nameof(IsConnected));
                    OnPropertyChanged(nameof(IsSensorConnected));
                    OnPropertyChanged(nameof(IsGrayOut));
                    OnPropertyChanged(nameof(Battery));
                    OnPropertyChanged(nameof(Status));
                }
            }
        }
        /// <summary>
        /// True only when the cycle computer is connected and the sensor is enabled and reported as
        /// connected. For example, connected with Enable false gives false, so Battery shows a
        /// dash.
        /// </summary>
        public bool IsSensorConnected => IsConnected && Configable.Value.Enable && Configable.Value.DeviceState == CacheDataProvider.DEVICE_STATUS.CONNECTED;
        public bool IsGrayOut => !IsConnected;

        private string status;
        public string Status
        {
            // While the cycle computer is disconnected, the stored status is kept but hidden
            // behind a dash.
            get => IsConnected ? status : AppResources.DashDash;
            private set
            {
                if (status != value)
                {
                    status = value;
                    OnPropertyChanged(nameof(Status));
                    // IsSensorConnected and Battery are re-notified because Status is written
                    // together with changes to the model's device state or Enable flag, and those
                    // properties read both.
                    OnPropertyChanged(nameof(IsSensorConnected));
                    OnPropertyChanged(nameof(Battery));
                }
            }
        }

        private string battery;
        public string Battery
        {
            get => IsSensorConnected ? battery : AppResources.DashDash;
            private set
            {
                if (battery != value)
                {
                    battery = value;
                    OnPropertyChanged(nameof(Battery));
                }
            }
        }

        private string makerNumber;
        public string MakerNumber
        {
            get => makerNumber;
            private set
            {
                if (makerNumber != value)
                {
                    makerNumber = value;
                    OnPropertyChanged(nameof(MakerNumber));
                }
            }
        }

        /// <summary>
        /// Nine sensor types show a battery; the MakerNumber list below is the same set plus O600.
        /// </summary>
        public bool IsVisibleBattery => Configable.Value.SensorType == CacheDataProvider.SENSOR_TYPE.S610 ||
                                        Configable.Value.SensorType == CacheDataProvider.SENSOR_TYPE.S620 ||
                                        Configable.Value.SensorType == CacheDataProvider.SENSOR_TYPE.S630 ||
                                        Configable.Value.SensorType == CacheDataProvider.SENSOR_TYPE.SC710 ||
                                        Configable.Value.SensorType == CacheDataProvider.SENSOR_TYPE.SC810 ||
                                        Configable.Value.SensorType == CacheDataProvider.SENSOR_TYPE.SC711 ||
                                        Configable.Value.SensorType == CacheDataProvider.SENSOR_TYPE.SC811 ||
                                        Configable.Value.SensorType == CacheDataProvider.SENSOR_TYPE.DI2 ||
                                        Configable.Value.SensorType == CacheDataProvider.SENSOR_TYPE.LIGHT;

        public bool IsVisibleMakerNumber => Configable.Value.SensorType == CacheDataProvider.SENSOR_TYPE.S610 ||
                                            Configable.Value.SensorType == CacheDataProvider.SENSOR_TYPE.S620 ||
                                            Configable.Value.SensorType == CacheDataProvider.SENSOR_TYPE.S630 ||
                                            Configable.Value.SensorType == CacheDataProvider.SENSOR_TYPE.SC710 ||
                                            Configable.Value.SensorType == CacheDataProvider.SENSOR_TYPE.SC810 ||
                                            Configable.Value.SensorType == CacheDataProvider.SENSOR_TYPE.SC711 ||
                                            Configable.Value.SensorType == CacheDataProvider.SENSOR_TYPE.SC811 ||
                                            Configable.Value.SensorType == CacheDataProvider.SENSOR_TYPE.DI2 ||
                                            Configable.Value.SensorType == CacheDataProvider.SENSOR_TYPE.LIGHT ||
                                            Configable.Value.SensorType == CacheDataProvider.SENSOR_TYPE.O600;

        public ICommand ChangeSensorNameCommand { get; }
        public ICommand DeleteSensorCommand { get; }
        #endregion Properties

        #region member variable
        /// <summary>
        /// The timer is only created and torn down inside lock(this), in StartTimer and StopTimer,
        /// and both check isAppearing.
        /// </summary>
        bool isAppearing;
        System.Timers.Timer timer;
        #endregion member variable

        #region Contractors
        public C041ViewModelBase(INavigation navigation, ISensorConfigable configable)
        {
            Navigation = navigation;
            Configable = configable;
            // The as-cast needs this application property to hold a CycleComputer, because the
            // constructor immediately calls GetConnectionStatus on it.
            CycleComputer = Application.Current.Properties[PropertiesKey.ConfigurationTargetCycleComputer] as CycleComputer;

            ChangeSensorNameCommand = new Command(async () => await OnClickedSensorName());
            DeleteSensorCommand = new Command(async () => await OnClickedDelete());

            // initialize properties
            isConnected = CycleComputer.GetConnectionStatus() == CacheDataProvider.DEVICE_STATUS.CONNECTED;
            // These backing fields are assigned directly, not through the setters, so construction
            // raises no PropertyChanged and never reaches ToggleSensorSwitch.
            isEnableSwitch = Configable.Value.Enable;
            status = Configable.Value.DeviceState.ToText();
            sensorName = Configable.Value.Name;
            battery = Configable.Value.BatteryState.ToText();
            makerNumber = Configable.Value.MakerNumber;
        }
        #endregion Contractors

        #region Methods
        /// <summary>
        /// Refreshes the connection state and, when connected, re-reads the sensor under the cycle
        /// computer's semaphore, passing 10000 to UsingSemaphore. With isFirst set it also copies
        /// the enable switch and name from the model; later polls leave those two as the user set
        /// them. A false result from UsingSemaphore ends polling and leaves the page.
        /// </summary>
        protected virtual async Task UpdateSensorStatusAsync(bool isFirst)
        {
            IsConnected = (CycleComputer.GetConnectionStatus() == CacheDataProvider.DEVICE_STATUS.CONNECTED);
            if (IsConnected)
            {
                if (await CycleComputer.UsingSemaphore(() => Configable.ReadAndRegisterAsync(), 10000))
                {
                    Status = Configable.Value.DeviceState.ToText();
                    Battery = Configable.Value.BatteryState.ToText();
                    MakerNumber = Configable.Value.MakerNumber;

                    if (isFirst)
                    {
                        // The model's Enable now equals this value, so ToggleSensorSwitch returns
                        // without writing.
                        IsEnableSwitch = Configable.Value.Enable;
                        SensorName = Configable.Value.Name;
                    }

                    UpdateSensorInfo(isFirst);
                }
                else
                {
                    // Cleared first so StartTimer cannot create a new timer while the page is
                    // being popped.
                    isAppearing = false;
                    // Timeout error
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await PopNavigationAsync();
                    });
                }
            }
        }

        private void StartTimer()
        {
            lock (this)
            {
                // Allows at most one timer, and only while the page is shown and connected.
                if (timer == null && isAppearing && IsConnected)
                {
                    // The all-lights screen scales its interval with its light count: 3 lights
                    // give 3*1000+4000 = 7000 ms, while other screens poll every 3000 ms.
                    // System.Timers.Timer repeats by default, so ticks continue until StopTimer.
                    if (this is C041ViewModelAllLight vm)
                    {
                        timer = new System.Timers.Timer((vm.LightSensorList.Count * 1000) + 4000);
                    }
                    else
                    {
                        timer = new System.Timers.Timer(3000);
                    }
                    Logger.D("Start sensor timer");
                    timer.Elapsed += Timer_Elapsed;
                    timer.Start();
                }
            }
        }

        private void StopTimer()
        {
            lock (this)
            {
                // Does nothing while isAppearing is still true, so callers must clear it first.
                // Unhooking and nulling the timer lets StartTimer build a fresh one later.
                if (timer != null && !isAppearing)
                {
                    Logger.D("Stop sensor timer");
                    timer.Stop();
                    timer.Elapsed -= Timer_Elapsed;
                    timer.Dispose();
                    timer = null;
                }
            }
        }

        public virtual void OnAppearing()
        {
            this.isAppearing = true;
            // Subscribed here and removed only in OnDisappearing, so sleep and resume keep the
            // subscription.
            CycleComputer.ChangeConnectionStateEvent += CycleComputer_ChangeConnectionStateEvent;
            // Re-syncs the switch from the model; ToggleSensorSwitch sees equal values and writes
            // nothing.
            IsEnableSwitch = Configable.Value.Enable;
            StartTimer();
        }

        public virtual void OnDisappearing()
        {
            this.isAppearing = false;
            CycleComputer.ChangeConnectionStateEvent -= CycleComputer_ChangeConnectionStateEvent;
            StopTimer();
        }

        public virtual async void OnResume()
        {
            this.isAppearing = true;
            IsEnableSwitch = Configable.Value.Enable;
            // The full first read is awaited before the timer starts, so no tick can run ahead of
            // it.
            await UpdateSensorStatusAsync(true);
            StartTimer();
        }

        public virtual void OnSleep()
        {
            this.isAppearing = false;
            StopTimer();
        }

        /// <summary>
        /// Raised on a thread-pool thread; the refresh runs on the main thread. Ticks are not
        /// serialized, so a slow read can overlap the next tick, which the semaphore then queues
        /// or times out.
        /// </summary>
        private void Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                // Checked again on the main thread, because the connection event may have cleared
                // the flag after the tick was queued.
                if (IsConnected)
                {
                    await UpdateSensorStatusAsync(false);
                }
            });
        }

        private void CycleComputer_ChangeConnectionStateEvent(object sender, CycleComputerEventArgs e)
        {
            // Reads the status from the cycle computer rather than from the event args; the
            // IsConnected setter raises the dependent notifications.
            IsConnected = CycleComputer.GetConnectionStatus() == CacheDataProvider.DEVICE_STATUS.CONNECTED; ;
        }

        protected virtual void ToggleSensorSwitch(bool isEnable)
        {
            // Keeps programmatic syncs, where the model already holds the value, from issuing a
            // write.
            if (Configable.Value.Enable == isEnable)
            {
                return;
            }

            // The write runs on the main thread behind the activity indicator.
            Device.BeginInvokeOnMainThread(async () => await PopupUtility.ExecuteAsyncTaskWithActiveIndicatiorAsync(async () => await UpdateEnableSensorAsync(isEnable)));
        }
        protected async Task UpdateEnableSensorAsync(bool isEnable)
        {
            Configable.Value.Enable = isEnable;
            // Enable is changed in the model before UpdateAsync sends it, so the model shows the
            // new value while the write is in flight.
            if (await Configable.UpdateAsync() == ERROR_CODE.NO_ERROR)
            {
                if (isEnable)
                {
                    // Enabling shows the disconnected text until a later poll reads the real
                    // state. Disabling shows the invalid text and lets the subclass refresh its
                    // values.
                    this.Status = CacheDataProvider.DEVICE_STATUS.DISCONNECTED.ToText();
                }
                else
                {
                    this.Status = CacheDataProvider.DEVICE_STATUS.INVALID.ToText();
                    UpdateSensorInfo(false);
                }
            }
            else
            {
                // recover to a state before switch to be tapped.
                Configable.Value.Enable = !isEnable;
                // This calls ToggleSensorSwitch(!isEnable), which finds the model already reverted
                // and returns, so the rollback issues no second write.
                IsEnableSwitch = !isEnable;
                UpdateSensorInfo(false);
            }
        }

        async Task OnClickedSensorName()
        {
            // The editor allows 0 to 128 characters, so an empty name can be saved.
            var param = new EditorPopup.TextParam.Builder()
                .Title(AppResources.SensorName)
                .Message(AppResources.SensorName)
                .Value(SensorName)
                .MinLength(0)
                .MaxLength(128)
                .Build();

            await ShowEditorPopupAsync(param, async (sender, arg) =>
            {
                if (arg.Update)
                {
                    var prevSensorName = SensorName;
                    // The displayed name changes first. The model is written only when it differs,
                    // and on failure both revert to the name shown before the edit.
                    SensorName = arg.EditText;
                    if (Configable.Value.Name != arg.EditText)
                    {
                        Configable.Value.Name = arg.EditText;
                        if (await Configable.UpdateAsync() != ERROR_CODE.NO_ERROR)
                        {
                            Configable.Value.Name = prevSensorName;
                            SensorName = prevSensorName;
                        }
                    }
                }

            });
        }

        async Task OnClickedDelete()
        {
            // Deleting needs a live connection; otherwise an alert is shown and nothing is sent.
            if (!IsConnected)
            {
                await Application.Current.MainPage.DisplayAlert(string.Empty, AppResources.C041CannotDeleteCa600NotConnected, AppResources.OK);
                return;
            }
            bool result = await Application.Current.MainPage.DisplayAlert(string.Empty, AppResources.C041DeleteSensorExplain, AppResources.OK, AppResources.Cancel);
            if (result)
            {
                await PopupUtility.ExecuteAsyncTaskWithActiveIndicatiorAsync(async () =>
               {
                   var err = await Configable.DeleteAsync();
                   // Only a successful delete leaves the page; on an error the page stays and no
                   // message is shown.
                   if (err == ERROR_CODE.NO_ERROR)
                   {
                       await PopNavigationAsync();
                   }
               });
            }
        }

        /// <summary>
        /// Called after each successful read and after an enable change or rollback. isFirst is
        /// true only for the read started by OnResume.
        /// </summary>
        protected abstract void UpdateSensorInfo(bool isFirst);
        /// <summary>
        /// Used after a failed semaphore read and after a successful delete.
        /// </summary>
        protected abstract Task PopNavigationAsync();
        #endregion Methods
    }
}
