/*
 * Backs a training-alert settings screen for a cycle computer. It loads a TrainingAlertConfig from
 * the device object kept in the application properties, exposes each alert flag and threshold as a
 * bindable property, and pushes every change back through SyncToCycleComputerAsync. Switches write
 * through their setters, which call a matching _Toggled method that updates TrainingAlert.Value
 * and syncs. Numeric thresholds change only through commands that open a picker popup, whose
 * callback updates the model, then the displayed string, then the device. Display values are
 * loaded by Refresh, which works only between OnAttachView and OnDetachView, and picker ranges are
 * built from the paired value so maximums stay above minimums.
 */
using System;
using System.Threading.Tasks;
using DeviceApp.Model.CycleComputer.Config.System;
using DeviceApp.Resource;

namespace DeviceApp.ViewModel
{
    public class C049ViewModel : NotifyPropertyChangedBase
    {
        /// <summary>
        /// True only between OnAttachView and OnDetachView. Refresh returns at once while it is
        /// false, so the display strings stay null until the view has been attached at least once.
        /// </summary>
        private bool isActive;
        /// <summary>
        /// Created once in the constructor and shared by every setter, toggle handler and picker
        /// callback. All edits go into TrainingAlert.Value, and SyncToCycleComputerAsync sends that
        /// object's current state to the device, so one call carries every pending change, not just
        /// the one that triggered it.
        /// </summary>
        private TrainingAlertConfig TrainingAlert;

        private bool maxPowerValidation;
        /// <summary>
        /// Bound two-way to a switch. The setter notifies and starts a device sync only when the
        /// value really differs, so assigning the current value costs nothing and sends nothing.
        /// </summary>
        public bool MaxPowerValidation
        {
            get
            {
                return maxPowerValidation;
            }
            set
            {
                if (maxPowerValidation != value)
                {
                    maxPowerValidation = value;
                    OnPropertyChanged();
                    // The toggle handler is async void, so this setter returns before the sync
                    // completes. The model field is still written before the handler's first
                    // await, so TrainingAlert.Value is current as soon as the setter returns.
                    MaxPowerValidation_Toggled(value);
                }
            }
        }

        private string maxPower;
        /// <summary>
        /// Display text of the maximum power threshold. Unlike the switches, setting it neither
        /// writes the model nor syncs, so any code that changes it must also update
        /// TrainingAlert.Value and call the sync itself, as the picker callbacks do.
        /// </summary>
        public string MaxPower
        {
            get
            {
                return maxPower;
            }
            set
            {
                if (maxPower != value)
                {
                    maxPower = value;
                    OnPropertyChanged();
                }
            }
        }

        private bool minPowerValidation;
        /// <summary>
        /// Follows the same pattern as MaxPowerValidation: a change notifies, then writes the model
        /// flag and syncs through its own _Toggled handler.
        /// </summary>
        public bool MinPowerValidation
        {
            get
            {
                return minPowerValidation;
            }
            set
            {
                if (minPowerValidation != value)
                {
                    minPowerValidation = value;
                    OnPropertyChanged();
                    MinPowerValidation_Toggled(value);
                }
            }
        }

        private string minPower;
        /// <summary>
        /// Display-only text, like MaxPower; it is also the string the min power picker searches
        /// for to preselect the current entry.
        /// </summary>
        public string MinPower
        {
            get
            {
                return minPower;
            }
            set
            {
                if (minPower != value)
                {
                    minPower = value;
                    OnPropertyChanged();
                }
            }
        }

        private bool maxHeartRateValidation;
        public bool MaxHeartRateValidation
        {
            get
            {
                return maxHeartRateValidation;
            }
            set
            {
                if (maxHeartRateValidation != value)
                {
                    maxHeartRateValidation = value;
                    OnPropertyChanged();
                    MaxHeartRateValidation_Toggled(value);
                }
            }
        }

        private string maxHeartRate;
        public string MaxHeartRate
        {
            get
            {
                return maxHeartRate;
            }
            set
            {
                if (maxHeartRate != value)
                {
                    maxHeartRate = value;
                    OnPropertyChanged();
                }
            }
        }

        private bool minHeartRateValidation;
        public bool MinHeartRateValidation
        {
            get
            {
                return minHeartRateValidation;
            }
            set
            {
                if (minHeartRateValidation != value)
                {
                    minHeartRateValidation = value;
                    OnPropertyChanged();
                    MinHeartRateValidation_Toggled(value);
                }
            }
        }

        private string minHeartRate;
        public string MinHeartRate
        {
            get
            {
                return minHeartRate;
            }
            set
            {
                if (minHeartRate != value)
                {
                    minHeartRate = value;
                    OnPropertyChanged();
                }
            }
        }

        private bool maxCadenceValidation;
        public bool MaxCadenceValidation
        {
            get
            {
                return maxCadenceValidation;
            }
            set
            {
                if (maxCadenceValidation != value)
                {
                    maxCadenceValidation = value;
                    OnPropertyChanged();
                    MaxCadenceValidation_Toggled(value);
                }
            }
        }

        private string maxCadence;
        public string MaxCadence
        {
            get
            {
                return maxCadence;
            }
            set
            {
                if (maxCadence != value)
                {
                    maxCadence = value;
                    OnPropertyChanged();
                }
            }
        }

        private bool minCadenceValidation;
        public bool MinCadenceValidation
        {
            get
            {
                return minCadenceValidation;
            }
            set
            {
                if (minCadenceValidation != value)
                {
                    minCadenceValidation = value;
                    OnPropertyChanged();
                    MinCadenceValidation_Toggled(value);
                }
            }
        }

        private string minCadence;
        public string MinCadence
        {
            get
            {
                return minCadence;
            }
            set
            {
                if (minCadence != value)
                {
                    minCadence = value;
                    OnPropertyChanged();
                }
            }
        }

        private bool autoTargetPowerValidation;
        /// <summary>
        /// Auto-target flags follow the same notify-then-sync pattern; their tolerance values are
        /// picked from fixed ranges that do not depend on any other setting.
        /// </summary>
        public bool AutoTargetPowerValidation
        {
            get
            {
                return autoTargetPowerValidation;
            }
            set
            {
                if (autoTargetPowerValidation != value)
                {
                    autoTargetPowerValidation = value;
                    OnPropertyChanged();
                    AutoTargetPowerValidation_Toggled(value);
                }
            }
        }

        private string autoTargetPower;
        public string AutoTargetPower
        {
            get
            {
                return autoTargetPower;
            }
            set
            {
                if (autoTargetPower != value)
                {
                    autoTargetPower = value;
                    OnPropertyChanged();
                }
            }
        }

        private bool autoTargetHeartRateValidation;
        public bool AutoTargetHeartRateValidation
        {
            get
            {
                return autoTargetHeartRateValidation;
            }
            set
            {
                if (autoTargetHeartRateValidation != value)
                {
                    autoTargetHeartRateValidation = value;
                    OnPropertyChanged();
                    AutoTargetHeartRateValidation_Toggled(value);
                }
            }
        }

        private string autoTargetHeartRate;
        public string AutoTargetHeartRate
        {
            get
            {
                return autoTargetHeartRate;
            }
            set
            {
                if (autoTargetHeartRate != value)
                {
                    autoTargetHeartRate = value;
                    OnPropertyChanged();
                }
            }
        }

        private bool autoTargetCadenceValidation;
        public bool AutoTargetCadenceValidation
        {
            get
            {
                return autoTargetCadenceValidation;
            }
            set
            {
                if (autoTargetCadenceValidation != value)
                {
                    autoTargetCadenceValidation = value;
                    OnPropertyChanged();
                    AutoTargetCadenceValidation_Toggled(value);
                }
            }
        }

        private string autoTargetCadence;
        public string AutoTargetCadence
        {
            get
            {
                return autoTargetCadence;
            }
            set
            {
                if (autoTargetCadence != value)
                {
                    autoTargetCadence = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Picker title for the first intensity threshold, made by appending the digit to the
        /// localized Threshold text. It has no setter and never raises a change notification.
        /// </summary>
        public string IntensityAlert1Title
        {
            get
            {
                return AppResources.Threshold + "1";
            }
        }
        private bool intensityAlert1Validation;
        /// <summary>
        /// The three intensity thresholds are kept in descending order by their pickers:
        /// IntensityAlert1 above IntensityAlert2 above IntensityAlert3.
        /// </summary>
        public bool IntensityAlert1Validation
        {
            get
            {
                return intensityAlert1Validation;
            }
            set
            {
                if (intensityAlert1Validation != value)
                {
                    intensityAlert1Validation = value;
                    OnPropertyChanged();
                    IntensityAlert1Validation_Toggled(value);
                }
            }
        }

        private string intensityAlert1;
        public string IntensityAlert1
        {
            get
            {
                return intensityAlert1;
            }
            set
            {
                if (intensityAlert1 != value)
                {
                    intensityAlert1 = value;
                    OnPropertyChanged();
                }
            }
        }

        private bool intensityAlert2Validation;
        public bool IntensityAlert2Validation
        {
            get
            {
                return intensityAlert2Validation;
            }
            set
            {
                if (intensityAlert2Validation != value)
                {
                    intensityAlert2Validation = value;
                    OnPropertyChanged();
                    IntensityAlert2Validation_Toggled(value);
                }
            }
        }

        public string IntensityAlert2Title
        {
            get
            {
                return AppResources.Threshold + "2";
            }
        }

        private string intensityAlert2;
        public string IntensityAlert2
        {
            get
            {
                return intensityAlert2;
            }
            set
            {
                if (intensityAlert2 != value)
                {
                    intensityAlert2 = value;
                    OnPropertyChanged();
                }
            }
        }

        private bool intensityAlert3Validation;
        public bool IntensityAlert3Validation
        {
            get
            {
                return intensityAlert3Validation;
            }
            set
            {
                if (intensityAlert3Validation != value)
                {
                    intensityAlert3Validation = value;
                    OnPropertyChanged();
                    IntensityAlert3Validation_Toggled(value);
                }
            }
        }

        public string IntensityAlert3Title
        {
            get
            {
                return AppResources.Threshold + "3";
            }
        }

        private string intensityAlert3;
        public string IntensityAlert3
        {
            get
            {
                return intensityAlert3;
            }
            set
            {
                if (intensityAlert3 != value)
                {
                    intensityAlert3 = value;
                    OnPropertyChanged();
                }
            }
        }

        private bool message;
        /// <summary>
        /// Message and Sound have no numeric value or command. They are only switched, and each
        /// change syncs the whole config like the other flags.
        /// </summary>
        public bool Message
        {
            get
            {
                return message;
            }
            set
            {
                if (message != value)
                {
                    message = value;
                    OnPropertyChanged();
                    Message_Toggled(value);
                }
            }
        }

        private bool sound;
        /// <summary>
        /// Refresh assigns Sound last, so when both Message and Sound differ from their fields, two
        /// syncs start one after the other without waiting for each other.
        /// </summary>
        public bool Sound
        {
            get
            {
                return sound;
            }
            set
            {
                if (sound != value)
                {
                    sound = value;
                    OnPropertyChanged();
                    Sound_Toggled(value);
                }
            }
        }

        /// <summary>
        /// Each command opens the picker for one threshold. They are built with only an execute
        /// action, so CanExecute always reports true and the bound rows stay enabled.
        /// </summary>
        public System.Windows.Input.ICommand MaxPowerCommand { get; }
        public System.Windows.Input.ICommand MinPowerCommand { get; }
        public System.Windows.Input.ICommand MaxHeartRateCommand { get; }
        public System.Windows.Input.ICommand MinHeartRateCommand { get; }
        public System.Windows.Input.ICommand MaxCadenceCommand { get; }
        public System.Windows.Input.ICommand MinCadenceCommand { get; }
        public System.Windows.Input.ICommand AutoTargetPowerCommand { get; }
        public System.Windows.Input.ICommand AutoTargetHeartRateCommand { get; }
        public System.Windows.Input.ICommand AutoTargetCadenceCommand { get; }
        public System.Windows.Input.ICommand IntensityAlert1Command { get; }
        public System.Windows.Input.ICommand IntensityAlert2Command { get; }
        public System.Windows.Input.ICommand IntensityAlert3Command { get; }

        /// <summary>
        /// Needs the target cycle computer to be stored in the application properties before the
        /// view model is created. Flags are loaded here, but the numeric display strings are not
        /// filled until the first Refresh.
        /// </summary>
        public C049ViewModel()
        {
            // The entry must hold a CycleComputer. Because the cast uses as, any other value
            // becomes null, and the CreateTrainingAlertConfig call on the next line cannot
            // succeed.
            var cycleComputer = (Xamarin.Forms.Application.Current.Properties[PropertiesKey.ConfigurationTargetCycleComputer] as Model.CycleComputer.CycleComputer);
            this.TrainingAlert = cycleComputer.CreateTrainingAlertConfig();
            // Flags go into the backing fields, not through the properties, so no toggle handler
            // runs and nothing is synced during construction. It also means the first Refresh
            // finds these flags already equal and syncs none of them unless the config changed in
            // between.
            this.maxPowerValidation = this.TrainingAlert.Value.MaxPowerValidation;
            this.minPowerValidation = this.TrainingAlert.Value.MinPowerValidation;
            this.maxHeartRateValidation = this.TrainingAlert.Value.MaxHeartRateValidation;
            this.minHeartRateValidation = this.TrainingAlert.Value.MinHeartRateValidation;
            this.maxCadenceValidation = this.TrainingAlert.Value.MaxCadenceValidation;
            this.minCadenceValidation = this.TrainingAlert.Value.MinCadenceValidation;
            this.autoTargetPowerValidation = this.TrainingAlert.Value.AutoTargetPowerValidation;
            this.autoTargetHeartRateValidation = this.TrainingAlert.Value.AutoTargetHeartRateValidation;
            this.autoTargetCadenceValidation = this.TrainingAlert.Value.AutoTargetCadenceValidation;
            this.intensityAlert1Validation = this.TrainingAlert.Value.IntensityAlert1Validation;
            this.intensityAlert2Validation = this.TrainingAlert.Value.IntensityAlert2Validation;
            this.intensityAlert3Validation = this.TrainingAlert.Value.IntensityAlert3Validation;
            this.sound = this.TrainingAlert.Value.Sound;
            this.message = this.TrainingAlert.Value.Message;

            // Each lambda calls an async void tap handler, so Execute does not await the popup or
            // the sync that may follow it.
            MaxPowerCommand = new Xamarin.Forms.Command(() => this.MaxPower_Tapped());
            MinPowerCommand = new Xamarin.Forms.Command(() => this.MinPower_Tapped());
            MaxHeartRateCommand = new Xamarin.Forms.Command(() => this.MaxHeartRate_Tapped());
            MinHeartRateCommand = new Xamarin.Forms.Command(() => this.MinHeartRate_Tapped());
            MaxCadenceCommand = new Xamarin.Forms.Command(() => this.MaxCadence_Tapped());
            MinCadenceCommand = new Xamarin.Forms.Command(() => this.MinCadence_Tapped());
            AutoTargetPowerCommand = new Xamarin.Forms.Command(() => this.AutoTargetPower_Tapped());
            AutoTargetHeartRateCommand = new Xamarin.Forms.Command(() => this.AutoTargetHeartRate_Tapped());
            AutoTargetCadenceCommand = new Xamarin.Forms.Command(() => this.AutoTargetCadence_Tapped());
            IntensityAlert1Command = new Xamarin.Forms.Command(() => this.IntensityAlert1_Tapped());
            IntensityAlert2Command = new Xamarin.Forms.Command(() => this.IntensityAlert2_Tapped());
            IntensityAlert3Command = new Xamarin.Forms.Command(() => this.IntensityAlert3_Tapped());
        }

        /// <summary>
        /// The flag must be set before Refresh, since Refresh returns immediately while it is
        /// false.
        /// </summary>
        public void OnAttachView()
        {
            isActive = true;
            Refresh();
        }

        /// <summary>
        /// Only clears the flag. Any sync already started keeps running, and Refresh calls are
        /// ignored until the next attach.
        /// </summary>
        public void OnDetachView()
        {
            isActive = false;
        }

        /// <summary>
        /// Copies every value from TrainingAlert.Value into the bindable properties through their
        /// setters, so the view receives change notifications. The numbers are turned into text
        /// with ToString, which is the same text the pickers later look up with IndexOf to
        /// preselect an entry.
        /// </summary>
        private void Refresh()
        {
            if (!isActive)
            {
                return;
            }

            // Going through the setters means a flag that differs from its field runs its _Toggled
            // handler and syncs, writing back the value just read; equal flags do nothing. On the
            // first call every string property changes from null to text and notifies.
            this.MaxPowerValidation = TrainingAlert.Value.MaxPowerValidation;
            this.MaxPower = TrainingAlert.Value.MaxPower.ToString();
            this.MinPowerValidation = TrainingAlert.Value.MinPowerValidation;
            this.MinPower = TrainingAlert.Value.MinPower.ToString();
            this.MaxHeartRateValidation = TrainingAlert.Value.MaxHeartRateValidation;
            this.MaxHeartRate = TrainingAlert.Value.MaxHeartRate.ToString();
            this.MinHeartRateValidation = TrainingAlert.Value.MinHeartRateValidation;
            this.MinHeartRate = TrainingAlert.Value.MinHeartRate.ToString();
            this.MaxCadenceValidation = TrainingAlert.Value.MaxCadenceValidation;
            this.MaxCadence = TrainingAlert.Value.MaxCadence.ToString();
            this.MinCadenceValidation = TrainingAlert.Value.MinCadenceValidation;
            this.MinCadence = TrainingAlert.Value.MinCadence.ToString();
            this.AutoTargetPowerValidation = TrainingAlert.Value.AutoTargetPowerValidation;
            this.AutoTargetPower = TrainingAlert.Value.AutoTargetPower.ToString();
            this.AutoTargetHeartRateValidation = TrainingAlert.Value.AutoTargetHeartRateValidation;
            this.AutoTargetHeartRate = TrainingAlert.Value.AutoTargetHeartRate.ToString();
            this.AutoTargetCadenceValidation = TrainingAlert.Value.AutoTargetCadenceValidation;
            this.AutoTargetCadence = TrainingAlert.Value.AutoTargetCadence.ToString();
            this.IntensityAlert1Validation = TrainingAlert.Value.IntensityAlert1Validation;
            this.IntensityAlert1 = TrainingAlert.Value.IntensityAlert1.ToString();
            this.IntensityAlert2Validation = TrainingAlert.Value.IntensityAlert2Validation;
            this.IntensityAlert2 = TrainingAlert.Value.IntensityAlert2.ToString();
            this.IntensityAlert3Validation = TrainingAlert.Value.IntensityAlert3Validation;
            this.IntensityAlert3 = TrainingAlert.Value.IntensityAlert3.ToString();
            this.Message = TrainingAlert.Value.Message;
            this.Sound = TrainingAlert.Value.Sound;
        }

        /// <summary>
        /// Stores the switch state in the model and then awaits a full sync. The other toggle
        /// handlers below do the same for their own field only.
        /// </summary>
        private async void MaxPowerValidation_Toggled(bool b)
        {
            TrainingAlert.Value.MaxPowerValidation = b;
            await UpdateTraningAlertConfig();
        }

        private async void MinPowerValidation_Toggled(bool b)
        {
            TrainingAlert.Value.MinPowerValidation = b;
            await UpdateTraningAlertConfig();
        }

        private async void MaxHeartRateValidation_Toggled(bool b)
        {
            TrainingAlert.Value.MaxHeartRateValidation = b;
            await UpdateTraningAlertConfig();
        }

        private async void MinHeartRateValidation_Toggled(bool b)
        {
            TrainingAlert.Value.MinHeartRateValidation = b;
            await UpdateTraningAlertConfig();
        }

        private async void MaxCadenceValidation_Toggled(bool b)
        {
            TrainingAlert.Value.MaxCadenceValidation = b;
            await UpdateTraningAlertConfig();
        }

        private async void MinCadenceValidation_Toggled(bool b)
        {
            TrainingAlert.Value.MinCadenceValidation = b;
            await UpdateTraningAlertConfig();
        }

        private async void AutoTargetPowerValidation_Toggled(bool b)
        {
            TrainingAlert.Value.AutoTargetPowerValidation = b;
            await UpdateTraningAlertConfig();
        }

        private async void AutoTargetHeartRateValidation_Toggled(bool b)
        {
            TrainingAlert.Value.AutoTargetHeartRateValidation = b;
            await UpdateTraningAlertConfig();
        }

        private async void AutoTargetCadenceValidation_Toggled(bool b)
        {
            TrainingAlert.Value.AutoTargetCadenceValidation = b;
            await UpdateTraningAlertConfig();
        }

        private async void IntensityAlert1Validation_Toggled(bool b)
        {
            TrainingAlert.Value.IntensityAlert1Validation = b;
            await UpdateTraningAlertConfig();
        }

        private async void IntensityAlert2Validation_Toggled(bool b)
        {
            TrainingAlert.Value.IntensityAlert2Validation = b;
            await UpdateTraningAlertConfig();
        }

        private async void IntensityAlert3Validation_Toggled(bool b)
        {
            TrainingAlert.Value.IntensityAlert3Validation = b;
            await UpdateTraningAlertConfig();
        }

        /// <summary>
        /// Message and Sound are synced like the threshold flags, so flipping either one also
        /// resends every threshold currently held in TrainingAlert.Value.
        /// </summary>
        private async void Message_Toggled(bool b)
        {
            TrainingAlert.Value.Message = b;
            await UpdateTraningAlertConfig();
        }

        private async void Sound_Toggled(bool b)
        {
            TrainingAlert.Value.Sound = b;
            await UpdateTraningAlertConfig();
        }

        /// <summary>
        /// Single path the toggle handlers use to reach the device; the picker callbacks call
        /// SyncToCycleComputerAsync directly instead.
        /// </summary>
        private async Task UpdateTraningAlertConfig()
        {
            await TrainingAlert.SyncToCycleComputerAsync();
        }

        /// <summary>
        /// The maximum power list is built from MinPower + 1 up to 3000 watts, so a chosen maximum
        /// stays above the stored minimum. For example, with MinPower 150 the lower bound passed is
        /// 151.
        /// </summary>
        private async void MaxPower_Tapped()
        {
            (var pickerList, var pickerListUnit) = View.NumberPickerListMaker.MakeRange(TrainingAlert.Value.MinPower + 1, 3000, AppResources.WattUnit, "F0");
            // The popup shows the unit-decorated list, while the preselected index comes from
            // matching the current display string against the plain list. The two lists must
            // therefore keep the same order, and the display text must equal an entry exactly to
            // be preselected.
            await ShowPickerPopupAsync(AppResources.Threshold, pickerListUnit, pickerList.IndexOf(MaxPower), async (sender, arg) =>
            {
                // Nothing changes unless the popup reports Update. The model is written first,
                // then the display string, and the sync runs last, so the device receives the
                // newly chosen value.
                if (arg.Update)
                {
                    var picked = pickerList[arg.SelectedIndex];
                    // int.Parse needs plain integer text in pickerList. The "F0" format passed to
                    // MakeRange asks for no decimal places, matching what int.Parse accepts.
                    TrainingAlert.Value.MaxPower = int.Parse(picked);
                    this.MaxPower = picked;
                    await TrainingAlert.SyncToCycleComputerAsync();
                }
            });
        }

        /// <summary>
        /// The minimum power list runs from a fixed 50 up to MaxPower - 1. With MaxPower 400, mx is
        /// 399, so the minimum can never be chosen equal to the stored maximum.
        /// </summary>
        private async void MinPower_Tapped()
        {
            var mx = TrainingAlert.Value.MaxPower - 1;
            (var pickerList, var pickerListUnit) = View.NumberPickerListMaker.MakeRange(50, mx, AppResources.WattUnit, "F0");
            await ShowPickerPopupAsync(AppResources.Threshold, pickerListUnit, pickerList.IndexOf(MinPower), async (sender, arg) =>
            {
                if (arg.Update)
                {
                    // SelectedIndex indexes the plain list even though the user chose from the
                    // unit list, which relies on both lists being built together by the same
                    // MakeRange call.
                    var picked = pickerList[arg.SelectedIndex];
                    TrainingAlert.Value.MinPower = int.Parse(picked);
                    this.MinPower = picked;
                    await TrainingAlert.SyncToCycleComputerAsync();
                }
            });
        }

        /// <summary>
        /// Maximum heart rate runs from MinHeartRate + 1 up to 999 bpm. With MinHeartRate 60, the
        /// list starts at 61.
        /// </summary>
        private async void MaxHeartRate_Tapped()
        {
            (var pickerList, var pickerListUnit) = View.NumberPickerListMaker.MakeRange(TrainingAlert.Value.MinHeartRate + 1, 999, AppResources.BeatPerMinuteUnit, "F0");
            await ShowPickerPopupAsync(AppResources.Threshold, pickerListUnit, pickerList.IndexOf(MaxHeartRate), async (sender, arg) =>
            {
                if (arg.Update)
                {
                    var picked = pickerList[arg.SelectedIndex];
                    TrainingAlert.Value.MaxHeartRate = int.Parse(picked);
                    this.MaxHeartRate = picked;
                    await TrainingAlert.SyncToCycleComputerAsync();
                }
            });
        }

        /// <summary>
        /// Minimum heart rate runs from 1 up to MaxHeartRate - 1. With MaxHeartRate 190, mx is 189,
        /// which keeps the pair strictly ordered.
        /// </summary>
        private async void MinHeartRate_Tapped()
        {
            var mx = TrainingAlert.Value.MaxHeartRate - 1;
            (var pickerList, var pickerListUnit) = View.NumberPickerListMaker.MakeRange(1, mx, AppResources.BeatPerMinuteUnit, "F0");
            await ShowPickerPopupAsync(AppResources.Threshold, pickerListUnit, pickerList.IndexOf(MinHeartRate), async (sender, arg) =>
            {
                if (arg.Update)
                {
                    var picked = pickerList[arg.SelectedIndex];
                    TrainingAlert.Value.MinHeartRate = int.Parse(picked);
                    this.MinHeartRate = picked;
                    await TrainingAlert.SyncToCycleComputerAsync();
                }
            });
        }

        /// <summary>
        /// Maximum cadence mirrors the heart rate rule: the lower bound is MinCadence + 1 and the
        /// upper bound is 999 rpm.
        /// </summary>
        private async void MaxCadence_Tapped()
        {
            (var pickerList, var pickerListUnit) = View.NumberPickerListMaker.MakeRange(TrainingAlert.Value.MinCadence + 1, 999, AppResources.RoundPerMinuteUnit, "F0");
            await ShowPickerPopupAsync(AppResources.Threshold, pickerListUnit, pickerList.IndexOf(MaxCadence), async (sender, arg) =>
            {
                if (arg.Update)
                {
                    var picked = pickerList[arg.SelectedIndex];
                    TrainingAlert.Value.MaxCadence = int.Parse(picked);
                    this.MaxCadence = picked;
                    await TrainingAlert.SyncToCycleComputerAsync();
                }
            });
        }

        /// <summary>
        /// Minimum cadence runs from 1 up to MaxCadence - 1. With MaxCadence 120, the bounds passed
        /// are 1 and 119.
        /// </summary>
        private async void MinCadence_Tapped()
        {
            var mx = TrainingAlert.Value.MaxCadence - 1;
            (var pickerList, var pickerListUnit) = View.NumberPickerListMaker.MakeRange(1, mx, AppResources.RoundPerMinuteUnit, "F0");
            await ShowPickerPopupAsync(AppResources.Threshold, pickerListUnit, pickerList.IndexOf(MinCadence), async (sender, arg) =>
            {
                if (arg.Update)
                {
                    var picked = pickerList[arg.SelectedIndex];
                    TrainingAlert.Value.MinCadence = int.Parse(picked);
                    this.MinCadence = picked;
                    await TrainingAlert.SyncToCycleComputerAsync();
                }
            });
        }

        /// <summary>
        /// The power tolerance range is fixed at 0–300 watts. The extra "±" argument goes to
        /// MakeRange, and the callback still parses entries from pickerList, so that list must keep
        /// bare numbers for int.Parse to succeed.
        /// </summary>
        private async void AutoTargetPower_Tapped()
        {
            (var pickerList, var pickerListUnit) = View.NumberPickerListMaker.MakeRange(0, 300, AppResources.WattUnit, "F0", "±");
            // The popup title is TargetPowerAlert rather than Threshold, so the tolerance pickers
            // are labelled differently from the min/max pickers.
            await ShowPickerPopupAsync(AppResources.TargetPowerAlert, pickerListUnit, pickerList.IndexOf(AutoTargetPower), async (sender, arg) =>
            {
                if (arg.Update)
                {
                    var picked = pickerList[arg.SelectedIndex];
                    TrainingAlert.Value.AutoTargetPower = int.Parse(picked);
                    this.AutoTargetPower = picked;
                    await TrainingAlert.SyncToCycleComputerAsync();
                }
            });
        }

        /// <summary>
        /// The heart rate tolerance is fixed at 0–100 bpm, uses the same "±" decoration, and does
        /// not depend on the min or max heart rate.
        /// </summary>
        private async void AutoTargetHeartRate_Tapped()
        {
            (var pickerList, var pickerListUnit) = View.NumberPickerListMaker.MakeRange(0, 100, AppResources.BeatPerMinuteUnit, "F0", "±");
            await ShowPickerPopupAsync(AppResources.TargetHRAlert, pickerListUnit, pickerList.IndexOf(AutoTargetHeartRate), async (sender, arg) =>
            {
                if (arg.Update)
                {
                    var picked = pickerList[arg.SelectedIndex];
                    TrainingAlert.Value.AutoTargetHeartRate = int.Parse(picked);
                    this.AutoTargetHeartRate = picked;
                    await TrainingAlert.SyncToCycleComputerAsync();
                }
            });
        }

        /// <summary>
        /// The cadence tolerance is fixed at 0–100 rpm, built the same way as the heart rate
        /// tolerance.
        /// </summary>
        private async void AutoTargetCadence_Tapped()
        {
            (var pickerList, var pickerListUnit) = View.NumberPickerListMaker.MakeRange(0, 100, AppResources.RoundPerMinuteUnit, "F0", "±");
            await ShowPickerPopupAsync(AppResources.TargetCadenceAlert, pickerListUnit, pickerList.IndexOf(AutoTargetCadence), async (sender, arg) =>
            {
                if (arg.Update)
                {
                    var picked = pickerList[arg.SelectedIndex];
                    TrainingAlert.Value.AutoTargetCadence = int.Parse(picked);
                    this.AutoTargetCadence = picked;
                    await TrainingAlert.SyncToCycleComputerAsync();
                }
            });
        }

        /// <summary>
        /// IntensityAlert1 is the highest of the three thresholds. Its list starts at
        /// IntensityAlert2 + 1 and ends at 120 percent, so with IntensityAlert2 at 90 the lower
        /// bound is 91.
        /// </summary>
        private async void IntensityAlert1_Tapped()
        {
            (var pickerList, var pickerListUnit) = View.NumberPickerListMaker.MakeRange(TrainingAlert.Value.IntensityAlert2 + 1, 120, AppResources.PercentUnit, "F0");
            await ShowPickerPopupAsync(IntensityAlert1Title, pickerListUnit, pickerList.IndexOf(IntensityAlert1), async (sender, arg) =>
            {
                if (arg.Update)
                {
                    var picked = pickerList[arg.SelectedIndex];
                    TrainingAlert.Value.IntensityAlert1 = int.Parse(picked);
                    this.IntensityAlert1 = picked;
                    await TrainingAlert.SyncToCycleComputerAsync();
                }
            });
        }

        /// <summary>
        /// The middle threshold is bounded on both sides. With IntensityAlert1 at 110 and
        /// IntensityAlert3 at 70, mn is 71 and mx is 109, so the chosen value stays strictly
        /// between its neighbours.
        /// </summary>
        private async void IntensityAlert2_Tapped()
        {
            var mn = TrainingAlert.Value.IntensityAlert3 + 1;
            var mx = TrainingAlert.Value.IntensityAlert1 - 1;
            (var pickerList, var pickerListUnit) = View.NumberPickerListMaker.MakeRange(mn, mx, AppResources.PercentUnit, "F0");
            await ShowPickerPopupAsync(IntensityAlert2Title, pickerListUnit, pickerList.IndexOf(IntensityAlert2), async (sender, arg) =>
            {
                if (arg.Update)
                {
                    var picked = pickerList[arg.SelectedIndex];
                    TrainingAlert.Value.IntensityAlert2 = int.Parse(picked);
                    this.IntensityAlert2 = picked;
                    await TrainingAlert.SyncToCycleComputerAsync();
                }
            });
        }

        /// <summary>
        /// The lowest threshold runs from a fixed 50 up to IntensityAlert2 - 1. With
        /// IntensityAlert2 at 90, mx is 89.
        /// </summary>
        private async void IntensityAlert3_Tapped()
        {
            var mx = TrainingAlert.Value.IntensityAlert2 - 1;
            (var pickerList, var pickerListUnit) = View.NumberPickerListMaker.MakeRange(50, mx, AppResources.PercentUnit, "F0");
            await ShowPickerPopupAsync(IntensityAlert3Title, pickerListUnit, pickerList.IndexOf(IntensityAlert3), async (sender, arg) =>
            {
                if (arg.Update)
                {
                    var picked = pickerList[arg.SelectedIndex];
                    // As in the other pickers, the model is updated before the display string, so
                    // a Refresh running at the same moment reads the new value rather than the old
                    // one.
                    TrainingAlert.Value.IntensityAlert3 = int.Parse(picked);
                    this.IntensityAlert3 = picked;
                    await TrainingAlert.SyncToCycleComputerAsync();
                }
            });
        }
    }
}
