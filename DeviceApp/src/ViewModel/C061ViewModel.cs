/*
 * Shows the wind data registered for auto wind and lets the user switch automatic wind acquisition
 * on or off. The constructor reads the wind information, unit system and date format from the
 * cycle computer stored in the application properties, then builds the display strings. While the
 * page is shown, OnAppearing subscribes to the location notification's weather update event, which
 * rebuilds the wind text, and fills hint notes from the GPS and network settings; OnDisappearing
 * removes the subscription. Turning the switch on asks for confirmation before saving the flag and
 * starting location notifications; turning it off saves the flag and stops them.
 */
using CacheDataProvider;
using DeviceApp.Common;
using DeviceApp.Model;
using DeviceApp.Model.CycleComputer;
using DeviceApp.Model.CycleComputer.Config.Device;
using DeviceApp.Model.CycleComputer.Config.System;
using DeviceApp.View.Popup;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using static Xamarin.Forms.Label;

namespace DeviceApp.ViewModel
{
    class C061ViewModel : NotifyPropertyChangedBase
    {
        private bool isEnableWindAuto;
        public bool IsEnableWindAuto
        {
            get => this.isEnableWindAuto;
            set
            {
                if (this.isEnableWindAuto != value)
                {
                    this.isEnableWindAuto = value;
                    // The handler runs before the change notification. After a cancel it sets
                    // IsEnableWindAuto to false, which re-enters this setter with false.
                    OnToggledEnableWindAutoSwitch(value);
                    OnPropertyChanged();
                }
            }
        }

        private string lastAcquisitionDate;
        public string LastAcquisitionDate
        {
            get => this.lastAcquisitionDate;
            set
            {
                if (value != this.lastAcquisitionDate)
                {
                    this.lastAcquisitionDate = value;
                    OnPropertyChanged();
                }
            }
        }

        private string registeredWindInfo;
        public string RegisteredWindInfo
        {
            get => this.registeredWindInfo;
            set
            {
                // Raises the notification even when the text is unchanged, unlike the other
                // properties.
                this.registeredWindInfo = value;
                OnPropertyChanged();
            }
        }

        public string Notes
        {
            get => notes;
            set
            {
                this.notes = value;
                // Any value other than the empty string makes the notes visible, including null.
                this.IsVisibleNotes = (value != string.Empty) ? true : false;
                OnPropertyChanged();
            }
        }
        private string notes = string.Empty;

        private bool isVisibleNotes;
        public bool IsVisibleNotes
        {
            get => this.isVisibleNotes;
            set
            {
                if (this.isVisibleNotes != value)
                {
                    this.isVisibleNotes = value;
                    OnPropertyChanged();
                }
            }
        }

        public ICommand CreditTapCommand { get; set; }

        private readonly CycleComputer cycom;
        private WindInformation windInformation;
        private readonly LocationNotification locationNotification;

        private readonly bool isSi;
        private readonly CacheDataProvider.DATE_TYPE dateType;

        public C061ViewModel()
        {
            cycom = Application.Current.Properties[PropertiesKey.ConfigurationTargetCycleComputer] as CycleComputer;
            windInformation = cycom.CreateWindInformation();
            locationNotification = cycom.LocationNotification;

            // Written to the backing field so that the constructor does not run the toggle handler
            // and its confirmation dialog.
            this.isEnableWindAuto = windInformation.Value.EnableAutoWind;
            isSi = cycom.CreateSystemConfig1().Value.UnitType == CacheDataProvider.UNIT_TYPE.SI;
            dateType = cycom.CreateSystemConfig3().Value.DateType;
            CreditTapCommand = new Command<string>(OnTappedCredit);
            SetWindInformationMessages();
        }

        /// <summary>
        /// Must be paired with OnDisappearing. Otherwise each appearance attaches the handler
        /// again, and every weather update rebuilds the text once per attachment.
        /// </summary>
        public async void OnAppearing()
        {
            locationNotification.WeatherInfoUpdated += LocationNotification_WeatherInfoUpdated;
            await SetNotes();
        }

        public void OnDisappearing()
        {
            locationNotification.WeatherInfoUpdated -= LocationNotification_WeatherInfoUpdated;
        }

        private void LocationNotification_WeatherInfoUpdated(object sender, EventArgs e)
        {
            // The event carries no data, so a fresh WindInformation is read. The field is
            // replaced, and later toggles write to the new object.
            windInformation = cycom.CreateWindInformation();
            SetWindInformationMessages();
        }

        private void SetWindInformationMessages()
        {
            var acquisitionDateTime = windInformation.Value.LastRegisteredWindInfoDateTime;
            var direction = windInformation.Value.WindDirection;
            var velocity = windInformation.Value.WindVelocity;

            var velocityAndDistanceUnit = isSi
                    ? Resource.AppResources.MeterPerSecondUnit
                    : Resource.AppResources.MilePerHourUnit;

            // DateTime.MinValue marks that no wind information has been registered yet.
            if (acquisitionDateTime != DateTime.MinValue)
            {
                this.LastAcquisitionDate = Resource.AppResources.LastAcquisitionDate + " " + dateType.ToDateTimeString(acquisitionDateTime);
            }
            else
            {
                this.LastAcquisitionDate = Resource.AppResources.LastAcquisitionDate + " " + Resource.AppResources.DashDash;
            }

            string info1 = Resource.AppResources.WindDirection + " ";
            // A direction of -1 means no direction; a direction with zero velocity is also shown
            // as dashes.
            if (direction != -1)
            {
                if (velocity != 0)
                {
                    // The bearing is snapped to the nearest 45-degree step to get the direction
                    // name, while the raw value appears in parentheses. For example, 100 shows the
                    // name for 90 followed by 100 and the angle unit.
                    info1 += string.Format("{0}({1}{2})", RoundBearing(direction, 45).FindFirstOrDefault<CacheDataProvider.DIRECTION>().ToText(), direction, Resource.AppResources.AngleUnit);
                }
                else
                {
                    info1 += Resource.AppResources.DashDash;
                }
            }
            else
            {
                info1 += Resource.AppResources.DashDash;
            }

            string info2 = Resource.AppResources.WindVelocity + " ";
            if (velocity != -1)
            {
                if (!isSi)
                {
                    // Converts m/s to mph with one decimal: 5 × 0.621371 × 3.6 = 11.18, shown as
                    // 11.2.
                    velocity = Math.Round((ToMile(velocity) * 3.6), 1, MidpointRounding.AwayFromZero);
                }
                info2 += string.Format("{0}{1}", velocity, velocityAndDistanceUnit);
            }
            else
            {
                info2 += Resource.AppResources.DashDash;
            }

            this.RegisteredWindInfo = info1 + " " + info2;
        }

        /// <summary>
        /// Builds the hint text. GPS messages are added only while the device is connected, then
        /// the mobile network message when file sending is Wi-Fi only, with a blank line between
        /// them when both apply.
        /// </summary>
        private async Task SetNotes()
        {
            var message = string.Empty;
            if (cycom.GetConnectionStatus() == CacheDataProvider.DEVICE_STATUS.CONNECTED)
            {
                if (cycom.CreateCurrentBike().CreateGPSConfig().Value.Validation)
                {
                    var gpsInfo = cycom.CreateGpsInformationConfig();
                    // GPS information is read and registered before its fix status is checked.
                    await gpsInfo.ReadAndRegisterAsync();
                    if (gpsInfo.Value.GPSStatus == CacheDataProvider.GPS_STATUS.NOT_FIX)
                    {
                        message = Resource.AppResources.GetGPSInfoMessage;
                    }
                }
                else
                {
                    message = Resource.AppResources.TurnOnGPSMessage;
                }
            }
            if (App.GetDeviceAppConfigAccessor().GetDeviceAppConfig().IsFileSendWifiOnly)
            {
                message += (message != string.Empty) ? "\n\n" : "";
                message += Resource.AppResources.GetWindInfoWithMobileNetworkMessage;
            }
            Notes = message;
        }

        private async void OnToggledEnableWindAutoSwitch(bool isEnableWindAuto)
        {
            if (isEnableWindAuto)
            {
                // Any "Android " prefix is removed, and the major version number is compared with
                // 6, but only on Android.
                var osVersion = DependencyService.Get<IAppVersionAndBuild>().OSVersion.Replace("Android ", "");
                var service = DependencyService.Get<INativeNavigateService>();
                var message = Resource.AppResources.C060Explanation;
                if (Device.RuntimePlatform == Device.Android && int.Parse(osVersion.Split('.')[0]) >= 6)
                {
                    // The battery optimization request is added only while the app is not already
                    // ignoring battery optimizations.
                    message += (service.IsIgnoringBatteryOptimizationsForAndroid) ? string.Empty : "\n\n" + Resource.AppResources.CancelBatteryOptimizationMessage;
                }

                var ret = await Application.Current.MainPage.DisplayAlert(
                    string.Empty,
                    message,
                    Resource.AppResources.OK,
                    Resource.AppResources.Cancel
                    );
                // On OK: save the flag, check the doze whitelist, then start location
                // notifications.
                if (ret)
                {
                    windInformation.Value.EnableAutoWind = isEnableWindAuto;
                    windInformation.RegisterConfig();
                    service.CheckDozeWhiteList();
                    await locationNotification.StartLocationNotificationAsync();
                }
                else
                {
                    // Reverts the switch through the property. That re-runs this method with
                    // false, so it also saves false and stops location notifications.
                    IsEnableWindAuto = false;
                }

            }
            else
            {
                windInformation.Value.EnableAutoWind = isEnableWindAuto;
                windInformation.RegisterConfig();
                await locationNotification.StopLocationNotificationAsync();
            }
        }

        /// <summary>
        /// The command parameter is the link text from the view; it is parsed into a Uri and
        /// opened.
        /// </summary>
        private void OnTappedCredit(string uri)
        {
            Device.OpenUri(new Uri(uri));
        }

        private double ToMile(double km, int digits = 0)
        {
            double mile = km * 0.621371;
            if (digits != 0) mile = Math.Round(mile, digits, MidpointRounding.AwayFromZero);
            return mile;
        }

        /// <summary>
        /// Snaps to the first multiple of split that lies within half a split. With split 45, 67
        /// gives 45 and 68 gives 90. Above 337.5, no candidate below 360 matches, so the input is
        /// returned unchanged.
        /// </summary>
        private int RoundBearing(int direction, int split)
        {
            int roundedDirection = direction;
            for (int i = 0; i < 360; i += split)
            {
                int canditate = i;
                int subDire = Math.Abs(canditate - direction);
                if (subDire <= split / 2.0)
                {
                    roundedDirection = canditate;
                    break;
                }
            }
            return roundedDirection;
        }

    }
}
