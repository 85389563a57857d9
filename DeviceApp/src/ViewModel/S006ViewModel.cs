/*
 * Each sensor record present at construction is turned into an S006Data snapshot, and one snapshot
 * at a time is copied into the bindable text properties that the view shows. Every property setter
 * raises PropertyChanged only when the value actually changes, so re-showing the same side sends
 * no updates. The two commands run the tap handlers, which swap the background colours, copy in
 * the other snapshot and flip the selection flags together. Everything is set up in the
 * constructor, and the snapshots are never rebuilt afterwards.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using static DeviceApp.Model.Common.BLEConnector;
using DeviceApp.Model.PMS;
using Xamarin.Forms;
using DeviceApp.Resource;
using DeviceApp.View;

namespace DeviceApp.ViewModel
{
    /// <summary>
    /// Shows device details for the left or right sensor; tapping a side switches to it only when
    /// both sensors exist and the other side is the one selected.
    /// </summary>
    public class S006ViewModel : INotifyPropertyChanged
    {
        private readonly PedallingMonitorSensorAccessor pmsAccessor = App.GetPedallingMonitorSensorAccessor();
        /// <summary>
        /// At most one of these flags is true, and it marks the side whose data is on screen. When
        /// neither sensor exists, both stay false, so neither tap handler's condition can ever
        /// pass.
        /// </summary>
        private bool IsLeftTapped { get; set; }
        private bool IsRightTapped { get; set; }
        /// <summary>
        /// color020 marks the selected side, color003 the unselected one, and transparent a missing
        /// sensor.
        /// </summary>
        private string color003 { get; } = "#fff0f0f0";
        private string color020 { get; } = "#4dd81040";
        private string transparent { get; } = "#00ffffff";

        /// <summary>
        /// Both commands are created at the end of the constructor; a tap runs the matching handler
        /// with no argument.
        /// </summary>
        public ICommand DeviceLeftCommand { get; set; }
        public ICommand DeviceRightCommand { get; set; }

        /// <summary>
        /// Either record may be null when that side has no sensor, and every use below checks for
        /// null first.
        /// </summary>
        private CacheDataProvider.Table.PedallingMonitorSensor LeftPMS { get; set; }
        private CacheDataProvider.Table.PedallingMonitorSensor RightPMS { get; set; }

        /// <summary>
        /// A snapshot is built only when its record is non-null, so either may stay null. The tap
        /// handlers use them only when both records exist, so SetPMSData never receives null from
        /// there.
        /// </summary>
        private S006Data LeftData { get; set; }
        private S006Data RightData { get; set; }

        private string leftBgColor;
        /// <summary>
        /// The same change-guard pattern is used by every bindable property below, so repeated
        /// assignments of an equal string raise nothing.
        /// </summary>
        public string LeftBgColor
        {
            get
            {
                return leftBgColor;
            }
            set
            {
                if (leftBgColor != value)
                {
                    leftBgColor = value;
                    OnRaisePropertyChanged(nameof(LeftBgColor));
                }
            }
        }
        private string rightBgColor;
        public string RightBgColor
        {
            get
            {
                return rightBgColor;
            }
            set
            {
                if (rightBgColor != value)
                {
                    rightBgColor = value;
                    OnRaisePropertyChanged(nameof(RightBgColor));
                }
            }
        }

        private string modelNumbder;
        public string ModelNumber
        {
            get
            {
                return modelNumbder;
            }
            set
            {
                if (modelNumbder != value)
                {
                    modelNumbder = value;
                    OnRaisePropertyChanged(nameof(ModelNumber));
                }
            }
        }

        private string serialNumber;
        public string SerialNumber
        {
            get
            {
                return serialNumber;
            }
            set
            {
                if (serialNumber != value)
                {
                    serialNumber = value;
                    OnRaisePropertyChanged(nameof(SerialNumber));
                }
            }
        }

        private string hardwareVersion;
        public string HardwareVersion
        {
            get
            {
                return hardwareVersion;
            }
            set
            {
                if (hardwareVersion != value)
                {
                    hardwareVersion = value;
                    OnRaisePropertyChanged(nameof(HardwareVersion));
                }
            }
        }

        private string firmwareVersion;
        public string FirmwareVersion
        {
            get
            {
                return firmwareVersion;
            }
            set
            {
                if (firmwareVersion != value)
                {
                    firmwareVersion = value;
                    OnRaisePropertyChanged(nameof(FirmwareVersion));
                }
            }
        }

        private string currentMode;
        public string CurrentMode
        {
            get
            {
                return currentMode;
            }
            set
            {
                if (currentMode != value)
                {
                    currentMode = value;
                    OnRaisePropertyChanged(nameof(CurrentMode));
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// With no subscribers the null-conditional call does nothing.
        /// </summary>
        protected void OnRaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Example: left null and right present gives a transparent left side, color020 on the
        /// right, IsRightTapped true, and the right snapshot on screen. Both taps then do nothing,
        /// because each requires both records.
        /// </summary>
        public S006ViewModel(CacheDataProvider.Table.PedallingMonitorSensor leftPMS, CacheDataProvider.Table.PedallingMonitorSensor rightPMS)
        {
            LeftPMS = leftPMS;
            RightPMS = rightPMS;

            // Left is selected by default when present; otherwise right is selected if present.
            // With neither sensor, both sides are transparent and no side is selected.
            if (LeftPMS != null)
            {
                LeftBgColor = color020;
                RightBgColor = RightPMS != null ? color003 : transparent;
            }
            else
            {
                LeftBgColor = transparent;
                RightBgColor = RightPMS != null ? color020 : transparent;
            }

            if (LeftPMS != null)
            {
                IsLeftTapped = true;
                IsRightTapped = false;
            }
            else
            {
                IsLeftTapped = false;
                IsRightTapped = RightPMS == null ? false : true;
            }

            if (LeftPMS != null)
            {
                // A null field becomes an empty string here; CheckNullString later turns the empty
                // value on screen into a single space.
                LeftData = new S006Data()
                {
                    ModelNumber = LeftPMS.ModelNumber?.ToString() ?? string.Empty,
                    SerialNumber = LeftPMS.SerialNumber?.ToString() ?? string.Empty,
                    HardwareVersion = LeftPMS.HardwareVersion?.ToString() ?? string.Empty,
                    FirmwareVersion = LeftPMS.FirmwareVersion?.ToString() ?? string.Empty,
                    PMSMode = LeftPMS.PMSMode,
                };
                // Only the selected side's data is shown at start; right data is built anyway so a
                // later tap can switch to it.
                SetPMSData(LeftData);
            }

            if (RightPMS != null)
            {
                RightData = new S006Data()
                {
                    ModelNumber = RightPMS.ModelNumber?.ToString() ?? string.Empty,
                    SerialNumber = RightPMS.SerialNumber?.ToString() ?? string.Empty,
                    HardwareVersion = RightPMS.HardwareVersion?.ToString() ?? string.Empty,
                    FirmwareVersion = RightPMS.FirmwareVersion?.ToString() ?? string.Empty,
                    PMSMode = RightPMS.PMSMode
                };

                if(LeftPMS == null)
                {
                    SetPMSData(RightData);
                }
            }

            // Empty or null fields become a single space, keeping each label non-empty.
            CheckNullString();

            DeviceLeftCommand = new Command(() => DeviceLeft_Tapped());
            DeviceRightCommand = new Command(() => DeviceRight_Tapped());
        }

        private void DeviceLeft_Tapped()
        {
            // Both flags are checked so a repeated tap on the already selected side does nothing;
            // each valid tap swaps the two colours and both flags.
            if (IsLeftTapped == false && IsRightTapped == true && LeftPMS != null && RightPMS != null)
            {
                // Example: with right selected, left is color003 and right is color020, so this
                // line makes left color020 and the next line makes right color003. The backing
                // field rightBgColor holds the same value the property returns.
                LeftBgColor = LeftBgColor == color003 ? color020 : color003;
                RightBgColor = rightBgColor == color003 ? color020 : color003;

                SetPMSData(LeftData);
                // Run again after each switch because the new side's fields may be empty.
                CheckNullString();

                // The flags flip only after the new data is shown, so the guard above now blocks a
                // second tap on the same side until the other side is tapped.
                IsLeftTapped = !IsLeftTapped;
                IsRightTapped = !IsRightTapped;
            }
        }

        private void DeviceRight_Tapped()
        {
            if (IsLeftTapped == true && IsRightTapped == false && LeftPMS != null && RightPMS != null)
            {
                // The same swap as in the left handler; the colour checks rely on the current
                // colours being exactly color003 and color020, which holds whenever both records
                // exist.
                LeftBgColor = LeftBgColor == color003 ? color020 : color003;
                RightBgColor = rightBgColor == color003 ? color020 : color003;

                SetPMSData(RightData);
                CheckNullString();

                IsLeftTapped = !IsLeftTapped;
                IsRightTapped = !IsRightTapped;
            }
        }

        /// <summary>
        /// Each field goes through its property setter, so only fields that differ from the side
        /// shown before raise a change. An empty field that replaces a single space is raised once
        /// here and once more when CheckNullString runs.
        /// </summary>
        private void SetPMSData(S006Data data)
        {
            ModelNumber = data.ModelNumber;
            SerialNumber = data.SerialNumber;
            HardwareVersion = data.HardwareVersion;
            FirmwareVersion = data.FirmwareVersion;
            CurrentMode = GetModeString(data.PMSMode);
        }

        /// <summary>
        /// Turns the stored mode into display text, and only this method produces the CurrentMode
        /// string. A mode resource that is itself empty would still be replaced by a space in
        /// CheckNullString.
        /// </summary>
        private string GetModeString(CacheDataProvider.PMS_MODE mode)
        {
            // Modes other than the three listed show "--".
            var ret = "--";

            switch(mode)
            {
                case CacheDataProvider.PMS_MODE.DUAL_POWER_METER:
                    ret = AppResources.S003Mode_DUAL;
                    break;
                case CacheDataProvider.PMS_MODE.SINGLE_POWER_METER:
                    ret = AppResources.S003Mode_SINGLE;
                    break;
                case CacheDataProvider.PMS_MODE.PEDALLING_MONITOR_MODE:
                    ret = AppResources.PedalingMonitor;
                    break;
            }

            return ret;
        }

        /// <summary>
        /// A single space is neither null nor empty, so running this again over fields it already
        /// filled changes nothing and raises no events.
        /// </summary>
        private void CheckNullString()
        {
            if (string.IsNullOrEmpty(ModelNumber))
            {
                ModelNumber = " ";
            }

            if (string.IsNullOrEmpty(SerialNumber))
            {
                SerialNumber = " ";
            }

            if (string.IsNullOrEmpty(HardwareVersion))
            {
                HardwareVersion = " ";
            }

            if (string.IsNullOrEmpty(FirmwareVersion))
            {
                FirmwareVersion = " ";
            }

            if (string.IsNullOrEmpty(CurrentMode))
            {
                CurrentMode = " ";
            }
        }
    }
}
