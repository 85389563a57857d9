/*
 * Three view models back a run of setup screens for the cycle computer stored in
 * Application.Current.Properties under PropertiesKey.ConfigurationTargetCycleComputer.
 * C020ViewModel edits language, time zone, date format, measurement units and the 12/24-hour
 * clock, which live in SystemConfig1 and SystemConfig3. C021ViewModel shows and edits the current
 * bike's name, total distance and total time. C022ViewModel only offers two navigation choices.
 * Each edit follows the same path: a picker or editor popup returns a choice, the choice is
 * written into a config's Value, the config is synced to the cycle computer, and some settings are
 * also pushed to SyvoTor and the device app config.
 */
using CacheDataProvider.Table;
using DeviceApp.Common;
using DeviceApp.Model.CycleComputer;
using DeviceApp.Model.CycleComputer.Config.Bikes;
using DeviceApp.Model.CycleComputer.Config.System;
using DeviceApp.Resource;
using DeviceApp.View;
using DeviceApp.View.Popup;
using DeviceApp.ViewModel.Types;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

using CacheDataProvider;
using static DeviceApp.Common.EnumUtility;
using static DeviceApp.Common.CacheDataDefineExtends;
using static DeviceApp.View.Popup.PopupUtility;
using DeviceApp.Model;


namespace DeviceApp.ViewModel
{
    // Unit
    public class C020ViewModel : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Cycle computer taken from the application properties in the constructor. The cast uses
        /// "as", so the entry must be present before construction, or the first Create call fails
        /// with a null reference.
        /// </summary>
        private readonly CycleComputer cycom;

        #region Text for Picker
        private readonly IList<string> languageList;
        private readonly IList<string> dateFormatList;
        private readonly IList<string> measureUnitsList;
        /// <summary>
        /// timeZoneNameList and timeZoneIDList are parallel lists. The same index gives a zone's
        /// display name and its ID, and every insert in SetTimeZoneFromOS goes to index 0 of both
        /// lists to keep them aligned.
        /// </summary>
        private readonly IList<string> timeZoneNameList;
        private readonly IList<string> timeZoneIDList;

        private readonly SystemConfig1 config1;
        /// <summary>
        /// Not readonly, because OnAttachView and OnSyncRefresh replace it with a fresh instance
        /// from the cycle computer.
        /// </summary>
        private SystemConfig3 config3;
        #endregion

        #region Commands
        public ICommand LanguageCommand { get; }
        public ICommand TimeZoneCommand { get; }
        public ICommand DateFormatCommand { get; }
        public ICommand MeasureUnitsCommand { get; }
        #endregion

        #region Dispaly texts
        private string language;
        private bool autoTimeZone;
        private string timeZone;
        private string dateFormat;
        private string measureUnits;
        private bool hourFormat;

        public string Language
        {
            get => language;
            set
            {
                if (language != value)
                {
                    language = value;
                    OnPropertyChanged(nameof(Language));
                }
            }
        }

        /// <summary>
        /// Any change made through this setter also runs AutoTimeZone_Tapped, which writes the flag
        /// into config3 and syncs it. Code that only wants to show a value must assign the backing
        /// field instead.
        /// </summary>
        public bool AutoTimeZone
        {
            get => autoTimeZone;
            set
            {
                if (autoTimeZone != value)
                {
                    autoTimeZone = value;
                    OnPropertyChanged(nameof(AutoTimeZone));
                    AutoTimeZone_Tapped(value);
                }
            }
        }

        public string TimeZone
        {
            get => timeZone;
            set
            {
                if (timeZone != value)
                {
                    timeZone = value;
                    OnPropertyChanged(nameof(TimeZone));
                }
            }
        }

        public string DateFormat
        {
            get => dateFormat;
            set
            {
                if (dateFormat != value)
                {
                    dateFormat = value;
                    OnPropertyChanged(nameof(DateFormat));
                }
            }
        }

        public string MeasureUnits
        {
            get => measureUnits;
            set
            {
                if (measureUnits != value)
                {
                    measureUnits = value;
                    OnPropertyChanged(nameof(MeasureUnits));
                }
            }
        }

        /// <summary>
        /// Like AutoTimeZone, a change through this setter runs HourFormat_Tapped, which writes to
        /// config3 and syncs it to the device and to SyvoTor.
        /// </summary>
        public bool HourFormat
        {
            get => hourFormat;
            set
            {
                if (hourFormat != value)
                {
                    hourFormat = value;
                    OnPropertyChanged(nameof(HourFormat));
                    HourFormat_Tapped(value);
                }
            }
        }
        #endregion



        public ICommand NextCommand { get; }
        private readonly INavigation Navigation;

        /// <summary>
        /// Read-only pass-through of the wizard state, so the view can bind to whether the setup
        /// wizard is running.
        /// </summary>
        public bool IsWizard => WizardManage.IsWizardRunning;

        public C020ViewModel(INavigation navigation)
        {
            // Precondition: the target cycle computer must already be stored in the application
            // properties before this page's view model is built.
            cycom = Application.Current.Properties[PropertiesKey.ConfigurationTargetCycleComputer]
                     as CycleComputer;

            config1 = cycom.CreateSystemConfig1();
            config3 = cycom.CreateSystemConfig3();

            // Language
            languageList = (EnumUtility.AsEnumerable<LANGUAGE>()).ToTextList();

            // TimeZone
            {
                // Each entry pairs a zone ID (Key) with a display name (Value). The IDs fill
                // timeZoneIDList and the decorated names fill timeZoneNameList at the same index.
                var timeZones = Translator.Timezones;
                timeZoneNameList = new List<string>(timeZones.Count);
                timeZoneIDList = new List<string>(timeZones.Count);

                foreach (var timeZone in timeZones)
                {
                    timeZoneIDList.Add(timeZone.Key);
                    // CreateDisplayNameWithUtcLag looks the ID up in TimeZoneInfo, so an ID the
                    // platform does not know makes this constructor throw.
                    timeZoneNameList.Add(CreateDisplayNameWithUtcLag(timeZone.Key, timeZone.Value));
                }
            }

            // MeasureUnits
            measureUnitsList = (EnumUtility.AsEnumerable<UNIT_TYPE>()).ToTextList();

            // DateFormat
            dateFormatList = (EnumUtility.AsEnumerable<DATE_TYPE>()).ToTextList();

            // Commands
            LanguageCommand = new Command(async () => { await Language_Tapped(); });
            TimeZoneCommand = new Command(async () => { await TimeZone_Tapped(); });
            DateFormatCommand = new Command(async () => { await DateFormat_Tapped(); });
            MeasureUnitsCommand = new Command(async () => { await MeasureUnits_Tapped(); });
            Navigation = navigation;
            NextCommand = new Command(async () => { await Next_Tapped(); });

            // Assigned to the backing fields, not the properties, so the setters do not write to
            // config3 or sync during construction. When OnAttachView later assigns the properties,
            // the side effects run only if the device value differs from these.
            autoTimeZone = config3.Value.AutoTimeZone == THREE_STATE.ON;
            hourFormat = config3.Value.TwentyFourHourClock == TWENTYFOUR_HOUR_CLOCK.TWENTY_FOUR;
        }

        /// <summary>
        /// Runs only when a cycle computer sync reports Sync.End. It rebuilds config3 from the
        /// device, syncs it with SyvoTor and the device app config, and reapplies the OS time zone
        /// if automatic time zone is on. It does not refresh the other display properties.
        /// </summary>
        private async void OnSyncRefresh(object sender, CycleComputerSyncEventArgs args)
        {
            if (args.Sync == CycleComputer.Sync.End)
            {
                config3 = cycom.CreateSystemConfig3();

                await SyvoTorViewModel.Execute(async (canceller) =>
                {
                    await config3.SyncWithSyvoTorAndDeviceAppConfigAsync();
                });

                if (config3.Value.AutoTimeZone == THREE_STATE.ON)
                {
                    await SetTimeZoneFromOS(config3);
                }
            }
        }

        //-----------------------------------------------------------
        // public methods.
        //-----------------------------------------------------------
        public async void OnAttachView()
        {
            // Subscribed on attach and removed in OnDetachView, so each attach must be paired with
            // a detach or the handler will be added more than once.
            cycom.SyncEvent += OnSyncRefresh;
            // A fresh config3 is created on every attach, so values changed elsewhere since
            // construction are picked up. config1 is reused but is synced just below.
            config3 = cycom.CreateSystemConfig3();

            // Note: Configuration ARE read only from syvoTor, so do update syvoTor.
            await SyvoTorViewModel.Execute(async (canceller) =>
            {
                await config1.SyncWithSyvoTorAndDeviceAppConfigAsync();
                await config3.SyncWithSyvoTorAndDeviceAppConfigAsync();
            }, true);

            // Updated at OnAttachView
            Language = config1.Value.Launguage.ToText();
            MeasureUnits = config1.Value.UnitType.ToText();
            // If this differs from the flag read in the constructor, the setter also runs
            // AutoTimeZone_Tapped. With the flag on, the OS time zone is then applied by both that
            // handler and the call below.
            AutoTimeZone = config3.Value.AutoTimeZone == THREE_STATE.ON;
            if (AutoTimeZone)
            {
                await SetTimeZoneFromOS(config3);
            }
            else
            {
                // A stored ID missing from the list gives index -1, and the first display name is
                // shown instead. config3.Value.TimeZone itself is left unchanged.
                int index = timeZoneIDList.IndexOf(config3.Value.TimeZone);
                TimeZone = index >= 0 ? timeZoneNameList[index] : timeZoneNameList[0];
            }
            // Same pattern as AutoTimeZone: a change from the constructor's value runs
            // HourFormat_Tapped, which writes back and syncs.
            HourFormat = config3.Value.TwentyFourHourClock == TWENTYFOUR_HOUR_CLOCK.TWENTY_FOUR;
            DateFormat = config3.Value.DateType.ToText();
        }

        public void OnDetachView()
        {
            cycom.SyncEvent -= OnSyncRefresh;
        }

        //-----------------------------------------------------------
        // private methods.
        //-----------------------------------------------------------
        private async Task Language_Tapped()
        {
            // languageList was built from EnumUtility.AsEnumerable<LANGUAGE>() in the same order,
            // so the enum index of the current value is also the picker row to preselect.
            var selectIndex = EnumUtility.IndexOf<LANGUAGE>(config1.Value.Launguage);
            await ShowPickerPopupAsync(AppResources.C020Language, languageList, selectIndex,
                                       async (sender, arg) =>
                                       {
                                           if (arg.Update)
                                           {
                                               System.Console.WriteLine(arg.SelectedIndex);
                                               // The popup's row index is turned back into a
                                               // LANGUAGE value. This relies on the picker list and
                                               // the enum sharing one order.
                                               config1.Value.Launguage = arg.SelectedIndex.FindFirstOrDefault<LANGUAGE>();
                                               await config1.SyncToCycleComputerAsync();
                                               // The shown text is updated only after the device
                                               // sync has been awaited, so a failed sync leaves the
                                               // old text on screen.
                                               Language = languageList[arg.SelectedIndex];
                                           }
                                       });
        }

        private async Task TimeZone_Tapped()
        {
            // The current selection is found by display name. A name not in the list gives -1 as
            // the preselected index.
            var selectIndex = timeZoneNameList.IndexOf(TimeZone);
            await ShowWidePickerPopupAsync(AppResources.TimeZone, timeZoneNameList, selectIndex,
                                       async (sender, arg) =>
                                       {
                                           if (arg.Update)
                                           {
                                               System.Console.WriteLine(arg.SelectedIndex);
                                               // The parallel lists let the chosen row give both
                                               // the ID to store and the name to show.
                                               config3.Value.TimeZone = timeZoneIDList[arg.SelectedIndex];
                                               TimeZone = timeZoneNameList[arg.SelectedIndex];
                                               if(AutoTimeZone)
                                               {
                                                   // Choosing a zone by hand turns automatic time zone
                                                   // off. Assigning AutoTimeZone = false also runs
                                                   // AutoTimeZone_Tapped(false), which sets OFF again
                                                   // and starts its own sync of config3, separate from
                                                   // the one awaited below.
                                                   config3.Value.AutoTimeZone = THREE_STATE.OFF;
                                                   AutoTimeZone = false;
                                               }

                                               await config3.SyncToCycleComputerAsync();
                                           }
                                       });
        }


        /// <summary>
        /// The date format is synced to the cycle computer, then to SyvoTor and the device app
        /// config under an activity indicator. config1 is reloaded from the device app config
        /// afterwards, so it reflects what config3 has just written there.
        /// </summary>
        private async Task DateFormat_Tapped()
        {
            var selectIndex = EnumUtility.IndexOf<DATE_TYPE>(config3.Value.DateType);
            await ShowPickerPopupAsync(AppResources.DateFormat, dateFormatList, selectIndex,
                                      async (sender, arg) =>
                                      {
                                          if (arg.Update)
                                          {
                                              System.Console.WriteLine(arg.SelectedIndex);
                                              config3.Value.DateType = arg.SelectedIndex.FindFirstOrDefault<DATE_TYPE>();
                                              await config3.SyncToCycleComputerAsync();

                                              await ExecuteAsyncTaskWithActiveIndicatiorAsync(async () =>
                                              {
                                                  await SyvoTorViewModel.Execute(async (canceller) =>
                                                  {
                                                      return await config3.SyncToSyvoTorAsync();
                                                  });

                                                  config3.SyncToDeviceAppConfig();

                                                  config1.ReloadDeviceAppConfig();
                                              });

                                              // The label changes only after every sync step has
                                              // finished.
                                              DateFormat = dateFormatList[arg.SelectedIndex];
                                          }
                                      });
        }

        /// <summary>
        /// Mirror of DateFormat_Tapped with the roles swapped: config1 is written and pushed to
        /// SyvoTor and the device app config, then config3 is reloaded from the device app config.
        /// </summary>
        private async Task MeasureUnits_Tapped()
        {
            var selectIndex = EnumUtility.IndexOf<UNIT_TYPE>(config1.Value.UnitType);
            await ShowPickerPopupAsync(AppResources.measurement_unit, measureUnitsList, selectIndex,
                                      async (sender, arg) =>
                                      {
                                          if (arg.Update)
                                          {
                                              System.Console.WriteLine(arg.SelectedIndex);
                                              config1.Value.UnitType = arg.SelectedIndex.FindFirstOrDefault<UNIT_TYPE>();
                                              await config1.SyncToCycleComputerAsync();

                                              await ExecuteAsyncTaskWithActiveIndicatiorAsync(async () =>
                                              {
                                                  await SyvoTorViewModel.Execute(async (canceller) =>
                                                  {
                                                      return await config1.SyncToSyvoTorAsync();
                                                  });

                                                  config1.SyncToDeviceAppConfig();

                                                  config3.ReloadDeviceAppConfig();
                                              });

                                              MeasureUnits = measureUnitsList[arg.SelectedIndex];
                                          }
                                      });
        }


        /// <summary>
        /// Called from the AutoTimeZone setter. Because it is async void, the setter does not wait
        /// for it. When turned on, SetTimeZoneFromOS stores the OS zone and syncs. When turned off,
        /// only the flag is synced and the previously stored zone stays.
        /// </summary>
        private async void AutoTimeZone_Tapped(bool v)
        {
            config3.Value.AutoTimeZone = v ? THREE_STATE.ON : THREE_STATE.OFF;

            if (v)
            {
                await SetTimeZoneFromOS(config3);
            }
            else
            {
                await config3.SyncToCycleComputerAsync();
            }
        }

        /// <summary>
        /// Called from the HourFormat setter without being awaited. It maps true to TWENTY_FOUR and
        /// false to TWELVE, syncs to the device, then pushes to SyvoTor under an activity
        /// indicator.
        /// </summary>
        private async void HourFormat_Tapped(bool v)
        {
            config3.Value.TwentyFourHourClock = v ? TWENTYFOUR_HOUR_CLOCK.TWENTY_FOUR : TWENTYFOUR_HOUR_CLOCK.TWELVE;

            await config3.SyncToCycleComputerAsync();

            await ExecuteAsyncTaskWithActiveIndicatiorAsync(async () =>
            {
                await SyvoTorViewModel.Execute(async (canceller) =>
                {
                    // Next page use the change immediately.
                    return await config3.SyncToSyvoTorAsync();
                });
            });
        }

        /// <summary>
        /// The push to C054 is given a callback that syncs both configs, so any pending values are
        /// sent to the cycle computer as part of navigating on.
        /// </summary>
        private async Task Next_Tapped()
        {
            await NavigationU.SafePushAsyncWithIndicator(Navigation, new C054(), true, async () =>
            {
                await config1.SyncToCycleComputerAsync();
                await config3.SyncToCycleComputerAsync();
            });
        }

        /// <summary>
        /// The parameter shadows the field of the same name. Both callers pass the field, so this
        /// is the same instance.
        /// </summary>
        private async Task SetTimeZoneFromOS(SystemConfig3 config3)
        {
            var nativeNavigateService = DependencyService.Get<INativeNavigateService>();
            // The OS zone ID comes from the platform's INativeNavigateService registered with
            // DependencyService.
            string localTimeZone = nativeNavigateService.LocalTimeZoneId;

            // If the OS zone is not among the translated zones, it is added at the top of both
            // lists with a platform-supplied display name. IndexOf below therefore always finds
            // it.
            if(!timeZoneIDList.Contains(localTimeZone))
            {
                timeZoneIDList.Insert(0, localTimeZone);
                timeZoneNameList.Insert(0, CreateDisplayNameWithUtcLag(localTimeZone, nativeNavigateService.ConvertTimeZoneIdToDisplayName(localTimeZone)));
            }

            TimeZone = timeZoneNameList[timeZoneIDList.IndexOf(localTimeZone)];
            config3.Value.AutoTimeZone = config3.Value.AutoTimeZone;
            // Only the ID is stored. The display name is used only for the TimeZone text.
            config3.Value.TimeZone = localTimeZone;
            await config3.SyncToCycleComputerAsync();
        }

        /// <summary>
        /// The name shows the zone's UTC offset for the current moment, so a zone with daylight
        /// saving time gets different text in summer and winter. Example: an offset of +09:30 gives
        /// "+09:30 name", and -03:30 has Hours -3 and Minutes -30, so the "+" is removed, -3
        /// formats as "-03", and "-30" loses its sign, giving "-03:30 name".
        /// TimeZoneInfo.FindSystemTimeZoneById throws TimeZoneNotFoundException for an ID the
        /// platform does not know.
        /// </summary>
        private string CreateDisplayNameWithUtcLag(string timeZoneId, string displayName)
        {
            // +09:00 Kyiv
            // -09:00 Kyiv
            //  00:00 Kyiv

            string format = "+{0}:{1} {2}";
            var utcOffset = TimeZoneInfo.FindSystemTimeZoneById(timeZoneId).GetUtcOffset(DateTime.Now);
            var h = utcOffset.Hours;
            var m = utcOffset.Minutes;
            if(h<0)
            {
                format = format.Replace("+", "");
            }

            return String.Format(format, h.ToString("D2"), m.ToString("D2").Replace("-",""), displayName);
        }
    }

    // BikeInfo
    public class C021ViewModel : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Gates Refresh, so values are pushed to the bound properties only while the view is
        /// attached.
        /// </summary>
        private bool isActive = false;
        private readonly SystemConfig1 system1Config;

        /// <summary>
        /// Fixed at construction from config1's unit type. It picks kilometres or miles for
        /// display, input and the distance limit.
        /// </summary>
        private readonly bool isSI;



        #region Select Bike
        private string selectBike;
        public string SelectBike
        {
            get => selectBike;
            set
            {
                if (selectBike != value)
                {
                    selectBike = value;
                    OnPropertyChanged(nameof(SelectBike));
                }
            }
        }
        #endregion

        #region Bike Name
        private string bikeName;
        public string BikeName
        {
            get => bikeName;
            set
            {
                if (bikeName != value)
                {
                    bikeName = value;
                    OnPropertyChanged(nameof(BikeName));
                }
            }
        }
        #endregion

        #region Total Distance
        private string totalDistanceBike;
        public string TotalDistanceBike
        {
            get => totalDistanceBike;
            set
            {
                if (totalDistanceBike != value)
                {
                    totalDistanceBike = value;
                    OnPropertyChanged(nameof(TotalDistanceBike));
                }
            }
        }

        private string totalDistanceUnit;
        public string TotalDistanceUnit
        {
            get => totalDistanceUnit;
            set
            {
                if (totalDistanceUnit != value)
                {
                    totalDistanceUnit = value;
                    OnPropertyChanged(nameof(TotalDistanceUnit));
                }
            }
        }


        /// <summary>
        /// Upper bound passed to the distance picker: 999999 km, or 621371 in miles, about 999999 ×
        /// 0.621371.
        /// </summary>
        private int totalDistanceMax;
        #endregion

        #region Total Time
        private string totalTimeBike;
        public string TotalTimeBike
        {
            get => totalTimeBike;
            set
            {
                if (totalTimeBike != value)
                {
                    totalTimeBike = value;
                    OnPropertyChanged(nameof(TotalTimeBike));
                }
            }
        }
        #endregion



        private readonly CycleComputer CycleComputer;
        private readonly AllBikesConfig AllBikes;
        private Bike Bike;
        /// <summary>
        /// Bike and BikeDrivingInfo belong to the current bike. Both are recreated together when
        /// another bike is selected.
        /// </summary>
        private BikeDrivingInfo BikeDrivingInfo;
        private IList<string> SelectBikePickerList;


        #region Commands
        public ICommand SelectBikeCommand { get; }
        public ICommand BikeNameCommand { get; }
        public ICommand TotalDistanceBikeCommand { get; }
        public ICommand TotalTimeBikeCommand { get; }
        #endregion
        public ICommand NextCommand { get; }
        /// <summary>
        /// Picker label with a one-based number and the bike name, for example the first bike named
        /// Road gives "Bike 1 (Road)".
        /// </summary>
        private readonly string SelectBikeString = "Bike {0} ({1})";
        private INavigation Navigation;

        public C021ViewModel(INavigation navigation)
        {
            Navigation = navigation;

            CycleComputer = Application.Current.Properties[PropertiesKey.ConfigurationTargetCycleComputer]
                     as CycleComputer;

            system1Config = CycleComputer.CreateSystemConfig1();
            AllBikes = CycleComputer.CreateAllBikesConfig();
            Bike = CycleComputer.CreateCurrentBike();
            BikeDrivingInfo = Bike.CreateBikeDrivingInfo();

            isSI = system1Config.Value.UnitType == UNIT_TYPE.SI;

            // Labels are numbered from 1 by list position. Index i in the list therefore matches
            // bike ID i + 1, which the rest of the class relies on.
            SelectBikePickerList = AllBikes.GetAllBikeNames().Select((name, i) => { return String.Format(SelectBikeString, i + 1, name); }).ToList();

            SelectBikeCommand = new Command(async () => { await OnSelectBike_Tapped(); });
            BikeNameCommand = new Command(async () => { await OnBikeName_Tapped(); });
            TotalDistanceBikeCommand = new Command(async () => { await OnTotalDistance_Tapped(); });
            TotalTimeBikeCommand = new Command(async () => { await OnTotalTime_Tapped(); });
            NextCommand = new Command(async () => { await NavigationU.SafePushAsync(navigation, new C022(), true); });

            TotalDistanceUnit = isSI ? AppResources.KilometerUnit : AppResources.MileUnit;
            // Both limits feed the NumberPicker6 range in OnTotalDistance_Tapped.
            totalDistanceMax = isSI ? 999999 : 621371;
        }

        //-----------------------------------------------------------
        // public methods.
        //-----------------------------------------------------------
        public void OnAttachView()
        {
            isActive = true;
            // Refresh re-reads the current values each time the view is attached.
            Refresh();
        }

        public void OnDetachView()
        {
            isActive = false;
        }


        //-----------------------------------------------------------
        // private methods.
        //-----------------------------------------------------------
        private void Refresh()
        {
            if(!isActive) return;


            if (SelectBikePickerList.Count != 0)
            {
                // CurrentBikeID is one-based, so ID 1 selects list index 0. Only an empty list is
                // guarded against.
                SelectBike = SelectBikePickerList[AllBikes.Value.CurrentBikeID - 1];
            }
            BikeName = Bike.Value.BikeName;

            // The stored distance is in kilometres. For imperial display it is converted and
            // rounded half away from zero, for example 100 km × 0.621371 = 62.1371, shown as 62.
            int distance = BikeDrivingInfo.Value.Distance;
            if (!isSI)
                distance = (int)Math.Round(distance * 0.621371, MidpointRounding.AwayFromZero);

            TotalDistanceBike = distance.ToString();
            TotalTimeBike = BikeDrivingInfo.Value.Time.ToString();
        }


        private async Task OnSelectBike_Tapped()
        {
            if (SelectBikePickerList.Count != 0)
            {

                // The picker row is the one-based bike ID minus one.
                var selectIndex = AllBikes.Value.CurrentBikeID - 1;
                await ShowWidePickerPopupAsync(AppResources.SelectBike, SelectBikePickerList, selectIndex,
                                            async (sender, arg) =>
                                            {
                                                if (arg.Update)
                                                {
                                                    // The row index is turned back into a one-based ID
                                                    // before the all-bikes config is synced to the
                                                    // device.
                                                    AllBikes.Value.CurrentBikeID = arg.SelectedIndex + 1;
                                                    await AllBikes.SyncToCycleComputerAsync();

                                                    // Rebuilt only after the device sync, so the new
                                                    // Bike and its driving info belong to the newly
                                                    // selected bike.
                                                    Bike = CycleComputer.CreateCurrentBike();
                                                    BikeDrivingInfo = Bike.CreateBikeDrivingInfo();

                                                    SelectBike = SelectBikePickerList[arg.SelectedIndex];
                                                    BikeName = Bike.Value.BikeName;
                                                    // Same kilometre-to-mile conversion as in Refresh.
                                                    int distance = BikeDrivingInfo.Value.Distance;
                                                    if (!isSI)
                                                        distance = (int)Math.Round(distance * 0.621371, MidpointRounding.AwayFromZero);
                                                    TotalDistanceBike = distance.ToString();
                                                    TotalTimeBike = BikeDrivingInfo.Value.Time.ToString();
                                                }
                                            });
            }
        }

        private async Task OnBikeName_Tapped()
        {
            // The bike name may be empty and at most 128 characters.
            var param = new EditorPopup.TextParam.Builder()
                                    .Title(AppResources.C002BikeName)
                                    .Message(AppResources.C002BikeName + this.GetType().Name)
                                    .Value(BikeName)
                                    .MinLength(0)
                                    .MaxLength(128)
                                    .Build();

            await ShowEditorPopupAsync(param,
                                       async (sender, arg) =>
                                       {
                                           if (arg.Update)
                                           {
                                               Bike.Value.BikeName = arg.EditText;
                                               await Bike.SyncToCycleComputerAsync();
                                               BikeName = Bike.Value.BikeName;

                                               if (SelectBikePickerList.Count != 0)
                                               {
                                                   // The label is rebuilt from the bike's own ID rather
                                                   // than its picker position, and slot id - 1 is
                                                   // overwritten so the picker list stays in step with
                                                   // the new name.
                                                   int id = ((BikeMultipleConfig)Bike.Value).BikeID;
                                                   var name = String.Format(SelectBikeString, id, Bike.Value.BikeName);
                                                   SelectBikePickerList[id - 1] = name;
                                                   SelectBike = name;
                                               }
                                           }
                                       });
        }

        private async Task OnTotalDistance_Tapped()
        {
            var sendMessage = AppResources.C002BikeTotalDistance + this.GetType().Name;
            // The message key is the resource text plus this class name. The NumberPicker6 popup
            // is given the same key to send its result, and the subscription is removed after the
            // first result, whether or not it is an update.
            MessagingCenter.Subscribe<NumberPicker6ViewModel, DeviceApp.View.Popup.NumberPicker6.NumberPicker6Result>(this, sendMessage,
            async (sender, arg) =>
            {
                if (arg.Update)
                {
                    // The display keeps the number as entered. The stored value is converted back
                    // to kilometres for imperial input, for example 62 mi / 0.621371 ≈ 99.78,
                    // rounded to 100 km.
                    int result = arg.Value;
                    TotalDistanceBike = result.ToString();
                    if (!isSI)
                        result = (int)Math.Round(result / 0.621371, MidpointRounding.AwayFromZero);

                    BikeDrivingInfo.Value.Distance = result;
                    await BikeDrivingInfo.SyncToCycleComputerAsync();
                }
                MessagingCenter.Unsubscribe<NumberPicker6ViewModel, DeviceApp.View.Popup.NumberPicker6.NumberPicker6Result>(this, sendMessage);
            });

            // The picker starts at the shown distance and allows 0 up to totalDistanceMax in the
            // current unit.
            var popup = new View.Popup.NumberPicker6(AppResources.C002BikeTotalDistance, TotalDistanceBike, TotalDistanceUnit, sendMessage, 0, totalDistanceMax);
            await PopupNavigation.Instance.PushAsync(popup);
        }

        /// <summary>
        /// Same subscribe, open, unsubscribe pattern as the distance editor. Time needs no unit
        /// conversion and is limited to 0–999999 hours.
        /// </summary>
        private async Task OnTotalTime_Tapped()
        {
            var sendMessage = AppResources.C002BikeTotalTime + this.GetType().Name;
            MessagingCenter.Subscribe<NumberPicker6ViewModel, DeviceApp.View.Popup.NumberPicker6.NumberPicker6Result>(this, sendMessage,
            async (sender, arg) =>
            {
                if (arg.Update)
                {
                    int result = arg.Value;
                    BikeDrivingInfo.Value.Time = result;
                    await BikeDrivingInfo.SyncToCycleComputerAsync();
                    TotalTimeBike = result.ToString();
                }
                MessagingCenter.Unsubscribe<NumberPicker6ViewModel, DeviceApp.View.Popup.NumberPicker6.NumberPicker6Result>(this, sendMessage);
            });

            var popup = new View.Popup.NumberPicker6(AppResources.C002BikeTotalTime, TotalTimeBike, AppResources.Hour, sendMessage, 0, 999999);
            await PopupNavigation.Instance.PushAsync(popup);
        }
    }


    // GearInformation
    public class C022ViewModel
    {
        private readonly INavigation navigation;
        public ICommand SetupCommand { get; }
        public ICommand NotSetupCommand { get; }

        public C022ViewModel(INavigation navigation)
        {
            this.navigation = navigation;
            SetupCommand = new Command(() => { SetupBtn_Tapped(); });
            NotSetupCommand = new Command(() => { NotSetupBtn_Tapped(); });
        }

        private async void SetupBtn_Tapped()
        {
            await NavigationU.SafePushAsync(navigation, new C023(), true);
        }

        private async void NotSetupBtn_Tapped()
        {
            await NavigationU.SafePushAsync(navigation, new C059(), true);
        }
    }
}
