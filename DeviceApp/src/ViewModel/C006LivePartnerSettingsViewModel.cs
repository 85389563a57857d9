/*
 * Drives a screen that lists three live partner slots with their name, partner type and connection
 * status, plus four alert switches held in the partner config. The constructor takes the cycle
 * computer from the application properties and copies the alert flags into backing fields without
 * going through the setters, so loading writes nothing; after that, each change of a switch is
 * sent to the device. OnAttachView subscribes to connection changes, loads the slots and starts a
 * five-second timer that reloads them, and OnDetachView undoes all three. Tapping a slot checks
 * the BLE channels, then opens C007 for a registered partner or C008 for an empty slot.
 */
using CacheDataProvider;
using DeviceApp.Model.CycleComputer;
using DeviceApp.Common;
using DeviceApp.Model.CycleComputer.Config.Partner;
using DeviceApp.View;
using System;
using System.Windows.Input;
using System.Timers;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace DeviceApp.ViewModel
{
    public class C006LivePartnerSettingsViewModel : NotifyPropertyChangedBase
    {
        /// <summary>
        /// The name, type and status texts are notifying properties filled by Refresh. Each setter
        /// raises PropertyChanged only when the value actually differs.
        /// </summary>
        public string Name1 {
            get { return name1; }
            set
            {
                if (name1 != value)
                {
                    name1 = value;
                    OnPropertyChanged("Name1");
                }
            }
        }
        public string Name2
        {
            get { return name2; }
            set
            {
                if (name2 != value)
                {
                    name2 = value;
                    OnPropertyChanged("Name2");
                }
            }
        }
        public string Name3
        {
            get { return name3; }
            set
            {
                if (name3 != value)
                {
                    name3 = value;
                    OnPropertyChanged("Name3");
                }
            }
        }
        /// <summary>
        /// These getters fall back to PARTNER and DISCONNECTED until the first Refresh has loaded the
        /// partners.
        /// </summary>
        public PARTNER_TYPE Type1 { get { return partner1?.Value.Type ?? PARTNER_TYPE.PARTNER; } }
        public PARTNER_TYPE Type2 { get { return partner2?.Value.Type ?? PARTNER_TYPE.PARTNER; } }
        public PARTNER_TYPE Type3 { get { return partner3?.Value.Type ?? PARTNER_TYPE.PARTNER; } }
        public DEVICE_STATUS DeviceStatus1 { get { return partner1?.Value.DeviceStatus ?? DEVICE_STATUS.DISCONNECTED; } }
        public DEVICE_STATUS DeviceStatus2 { get { return partner2?.Value.DeviceStatus ?? DEVICE_STATUS.DISCONNECTED; } }
        public DEVICE_STATUS DeviceStatus3 { get { return partner3?.Value.DeviceStatus ?? DEVICE_STATUS.DISCONNECTED; } }
        public string TypeName1
        {
            get { return typeName1; }
            set
            {
                if (typeName1 != value)
                {
                    typeName1 = value;
                    OnPropertyChanged("TypeName1");
                }
            }
        }
        public string TypeName2
        {
            get { return typeName2; }
            set
            {
                if (typeName2 != value)
                {
                    typeName2 = value;
                    OnPropertyChanged("TypeName2");
                }
            }
        }
        public string TypeName3
        {
            get { return typeName3; }
            set
            {
                if (typeName3 != value)
                {
                    typeName3 = value;
                    OnPropertyChanged("TypeName3");
                }
            }
        }
        public string DeviceStatusName1
        {
            get { return deviceStatusName1; }
            set
            {
                if (deviceStatusName1 != value)
                {
                    deviceStatusName1 = value;
                    OnPropertyChanged("DeviceStatusName1");
                }
            }
        }
        public string DeviceStatusName2
        {
            get { return deviceStatusName2; }
            set
            {
                if (deviceStatusName2 != value)
                {
                    deviceStatusName2 = value;
                    OnPropertyChanged("DeviceStatusName2");
                }
            }
        }
        public string DeviceStatusName3
        {
            get { return deviceStatusName3; }
            set
            {
                if (deviceStatusName3 != value)
                {
                    deviceStatusName3 = value;
                    OnPropertyChanged("DeviceStatusName3");
                }
            }
        }
        /// <summary>
        /// Changing any of the four alert switches stores that flag in the partner config and syncs
        /// the config to the device through the matching handler below.
        /// </summary>
        public bool IsDistantAlert
        {
            get { return isDistantAlert; }
            set
            {
                if (isDistantAlert != value)
                {
                    isDistantAlert = value;
                    OnPropertyChanged("IsDistantAlert");
                    // The device write starts after the view is notified, and the setter does not
                    // wait for it to finish.
                    OnDistantAlert_Tapped(value);
                }
            }
        }
        public bool IsNinetyAlert
        {
            get { return isNinetyAlert; }
            set
            {
                if (isNinetyAlert != value)
                {
                    isNinetyAlert = value;
                    OnPropertyChanged("IsNinetyAlert");
                    OnNinetyAlert_Tapped(value);
                }
            }
        }
        public bool IsEightyAlert
        {
            get { return isEightyAlert; }
            set
            {
                if (isEightyAlert != value)
                {
                    isEightyAlert = value;
                    OnPropertyChanged("IsEightyAlert");
                    OnEightyAlert_Tapped(value);
                }
            }
        }

        public bool IsSeventyAlert
        {
            get { return isSeventyAlert; }
            set
            {
                if (isSeventyAlert != value)
                {
                    isSeventyAlert = value;
                    OnPropertyChanged("IsSeventyAlert");
                    OnSeventyAlert_Tapped(value);
                }
            }
        }
        /// <summary>
        /// CloseCommand pops the C006 modal. Each channel command passes the slot's partner object
        /// as it is at the moment of the tap.
        /// </summary>
        public ICommand CloseCommand { get; }
        public ICommand Ch1TappedCommand { get; }
        public ICommand Ch2TappedCommand { get; }
        public ICommand Ch3TappedCommand { get; }

        string name1;
        string name2;
        string name3;
        string typeName1;
        string typeName2;
        string typeName3;
        string deviceStatusName1;
        string deviceStatusName2;
        string deviceStatusName3;
        
        bool isDistantAlert;
        bool isNinetyAlert;
        bool isEightyAlert;
        bool isSeventyAlert;

        /// <summary>
        /// Source of the three slots. Refresh reloads partner1 to partner3 from it; they stay null
        /// until the first Refresh, which the Type and status getters and OnChannelTapped allow
        /// for.
        /// </summary>
        readonly LivePartners partners;
        LivePartner partner1;
        LivePartner partner2;
        LivePartner partner3;

        /// <summary>
        /// A single config object serves all four alert handlers, so each handler changes one flag
        /// on it and then syncs it.
        /// </summary>
        readonly PartnerConfig partnerConfig;

        readonly INavigation navigation;

        /// <summary>
        /// True while the cycle computer is not connected. Refresh then replaces the status of
        /// registered slots with a dash placeholder.
        /// </summary>
        bool isGrayOut;
        public bool IsGrayOut
        {
            get { return isGrayOut; }
            set
            {
                if (isGrayOut != value)
                {
                    isGrayOut = value;
                    OnPropertyChanged("IsGrayOut");
                }
            }
        }

        CycleComputer cycleComputer;

        /// <summary>
        /// Set in OnAttachView and cleared in OnDetachView. Refresh checks it only on entry, so a
        /// reload already past that check still finishes.
        /// </summary>
        bool isActive = false;
        Timer timer;

        /// <summary>
        /// True only while a timer-driven reload runs; the setter is private.
        /// </summary>
        bool searching;
        public bool SearchingIndicator
        {
            get { return searching; }
            private set
            {
                if(searching != value)
                {
                    searching = value;
                    OnPropertyChanged("SearchingIndicator");
                }
            }
        }

        public C006LivePartnerSettingsViewModel(INavigation navigation)
        {
            // The application property must hold a CycleComputer. Otherwise the as cast yields
            // null and the CreateLivePartners call below throws.
            cycleComputer = Xamarin.Forms.Application.Current.Properties[PropertiesKey.ConfigurationTargetCycleComputer] as CycleComputer;
            this.navigation = navigation;
            partners = cycleComputer.CreateLivePartners();
            partnerConfig = cycleComputer.CreatePartnerConfig();

            CloseCommand = new Command(async () =>
            {
                await NavigationU.SafePopModalAsync(this.navigation, typeof(C006), true);
            });

            Ch1TappedCommand = new Command(async () =>
            {
                await OnChannelTapped(partner1);
            });

            Ch2TappedCommand = new Command(async () =>
            {
                await OnChannelTapped(partner2);
            });

            Ch3TappedCommand = new Command(async () =>
            {
                await OnChannelTapped(partner3);
            });


            // The alert flags are read only here, once per instance; Refresh does not reload them.
            isDistantAlert = partnerConfig.Value.DistanceAlert;
            isNinetyAlert = partnerConfig.Value.IntensityNinetyAlert;
            isEightyAlert = partnerConfig.Value.IntensityEightyyAlert;
            isSeventyAlert = partnerConfig.Value.IntensitySeventyAlert;
        }

        public Task OnAttachView()
        {
            // Gray-out is set before the first Refresh, so a disconnected device shows the
            // placeholder statuses right away.
            IsGrayOut = cycleComputer.GetConnectionStatus() != DEVICE_STATUS.CONNECTED;
            cycleComputer.ChangeConnectionStateEvent += ChangeConnectionStateCycleComputer;
            isActive = true;
            // The first load starts before the timer, and its task is returned so the caller can
            // await it while the timer is already running.
            var result = Refresh();
            StartTimer();
            return result;
        }
        public void OnDetachView()
        {
            isActive = false;
            cycleComputer.ChangeConnectionStateEvent -= ChangeConnectionStateCycleComputer;
            StopTimer();
        }

        private async Task Refresh()
        {
            if (!isActive)
            {
                return;
            }
            // Slots are loaded one after another, numbers 1 to 3. A disabled slot shows the
            // unregistered name, an empty type and the add-partner text; an enabled one shows its
            // own name, type text and connection status.
            partner1 = await partners.GetLivePartnerConfig(1);
            Name1 = (partner1.Value.Enable) ? partner1.Value.Name : Resource.AppResources.C006Unregistered;
            TypeName1 = (partner1.Value.Enable) ? Type1.ToText(partner1.Value.PartnerNumber) : "";
            DeviceStatusName1 = (partner1.Value.Enable) ? DeviceStatus1.ToText() : Resource.AppResources.AddPartner;
            
            partner2 = await partners.GetLivePartnerConfig(2);
            Name2 = (partner2.Value.Enable) ? partner2.Value.Name : Resource.AppResources.C006Unregistered;
            TypeName2 = (partner2.Value.Enable) ? Type2.ToText(partner2.Value.PartnerNumber) : "";
            DeviceStatusName2 = (partner2.Value.Enable) ? DeviceStatus2.ToText() : Resource.AppResources.AddPartner;

            partner3 = await partners.GetLivePartnerConfig(3);
            Name3 = (partner3.Value.Enable) ? partner3.Value.Name : Resource.AppResources.C006Unregistered;
            TypeName3 = (partner3.Value.Enable) ? Type3.ToText(partner3.Value.PartnerNumber) : "";
            DeviceStatusName3 = (partner3.Value.Enable) ? DeviceStatus3.ToText() : Resource.AppResources.AddPartner;

            // When disconnected, the statuses just set are overwritten: enabled slots show the
            // dash text and disabled ones keep the add-partner text.
            if (IsGrayOut)
            {
                DeviceStatusName1 = partner1.Value.Enable ? Resource.AppResources.DashDash : Resource.AppResources.AddPartner;
                DeviceStatusName2 = partner2.Value.Enable ? Resource.AppResources.DashDash : Resource.AppResources.AddPartner;
                DeviceStatusName3 = partner3.Value.Enable ? Resource.AppResources.DashDash : Resource.AppResources.AddPartner;
            }
        }

        private void StartTimer()
        {
            // Only one timer exists at a time, so a second attach without a detach keeps the
            // running one.
            if (timer is null)
            {
                // Raises Elapsed every 5000 ms on a thread pool thread until StopTimer runs.
                timer = new Timer(5000);//5sec
                timer.Elapsed += Timer_Elapsed;
                timer.Start();
            }
        }

        private void StopTimer()
        {
            // Unhooking, disposing and clearing the field lets the next StartTimer build a fresh
            // timer.
            if (timer != null)
            {
                timer.Stop();
                timer.Elapsed -= Timer_Elapsed;
                timer.Dispose();
                timer = null;
            }
        }

        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Marshals to the main thread because Refresh sets bound properties. The indicator
            // stays on only for the length of the reload.
            Device.BeginInvokeOnMainThread(async() =>
            {
                SearchingIndicator = true;
                await Refresh();
                SearchingIndicator = false;
            });
        }



        private async void OnDistantAlert_Tapped(bool b)
        {
            partnerConfig.Value.DistanceAlert = b;
            await partnerConfig.SyncToCycleComputerAsync();
        }

        private async void OnNinetyAlert_Tapped(bool b)
        {
            partnerConfig.Value.IntensityNinetyAlert = b;
            await partnerConfig.SyncToCycleComputerAsync();
        }

        private async void OnEightyAlert_Tapped(bool b)
        {
            partnerConfig.Value.IntensityEightyyAlert = b;
            await partnerConfig.SyncToCycleComputerAsync();
        }
        private async void OnSeventyAlert_Tapped(bool b)
        {
            partnerConfig.Value.IntensitySeventyAlert = b;
            await partnerConfig.SyncToCycleComputerAsync();
        }

        async Task OnChannelTapped(DeviceApp.Model.CycleComputer.Config.Partner.LivePartner partner)
        {
            // partner is null when a slot is tapped before the first Refresh has loaded it, and
            // the tap is then ignored.
            if(partner == null)
            {
                return;
            }
            
            var bleChannelconfig = cycleComputer.CreateBLEChannelConfig();
            bool enableThisPartner = false;
            // The slot's ChannelID picks which BLE live-partner flag to read. Any ID outside 1 to
            // 3 throws ArgumentException with the ID as its message.
            switch (partner.Value.ChannelID)
            {
                case 1:
                    enableThisPartner = bleChannelconfig.Value.IsEnableLivePartner1;
                    break;
                case 2:
                    enableThisPartner = bleChannelconfig.Value.IsEnableLivePartner2;
                    break;
                case 3:
                    enableThisPartner = bleChannelconfig.Value.IsEnableLivePartner3;
                    break;
                default:
                    throw new ArgumentException(partner.Value.ChannelID.ToString());
            }

            // Goes on when the BLE config has an empty channel or this slot's own channel is
            // already enabled. For example, with no empty channel only a slot whose flag is set
            // gets through; any other slot shows a warning and nothing opens.
            if (!(bleChannelconfig.Value.IsExistEmptyChannel || enableThisPartner))
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("", Resource.AppResources.NoFreeChannelWarning, Resource.AppResources.OK);
                return;
            }
            
            // Enabled slots open C007 and empty ones open C008. Both pages receive the channel ID
            // and are pushed without animation.
            if (partner.Value.Enable)
            {
                await NavigationU.SafePushAsync(navigation, new C007(partner.Value.ChannelID), false);
            }
            else
            {
                await NavigationU.SafePushAsync(navigation, new C008(partner.Value.ChannelID), false);
            }
        }

        /// <summary>
        /// Runs on connection changes while attached. It updates gray-out and starts a Refresh
        /// without awaiting it, so the handler returns before the texts change.
        /// </summary>
        private void ChangeConnectionStateCycleComputer(object sender, CycleComputerEventArgs e)
        {
            IsGrayOut = e.State != DEVICE_STATUS.CONNECTED;
            Refresh();
        }
        
    }
}
