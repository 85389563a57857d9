/*
 * Edits the virtual power settings of the cycle computer stored in the application properties: the
 * enable flag, fixed wind direction and speed, bike and accessory weight, CdA and Crr. The
 * constructor reads the current bike's setting and the unit system, builds the picker value lists
 * in display units, and copies the stored values into backing fields. Each tap command opens a
 * picker popup. When a choice is accepted, the handler updates the displayed string, converts it
 * back to stored units when imperial units are shown, writes it into the shared setting object and
 * syncs the whole setting to the cycle computer.
 */
using CacheDataProvider;
using DeviceApp.Common;
using DeviceApp.Model;
using DeviceApp.Resource;
using DeviceApp.View;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Xamarin.Forms;
using DeviceApp.Model.CycleComputer;
using DeviceApp.View.Popup;
using DeviceApp.Model.CycleComputer.Config.Device;
using static Xamarin.Forms.Label;

namespace DeviceApp.ViewModel
{
    class C060ViewModel : NotifyPropertyChangedBase
    {
        private bool isEnableVirtualPower;
        /// <summary>
        /// The sync runs only on a real change. Writing the backing field directly, as
        /// SetVirtualPowerSetting does, sets the value without any sync.
        /// </summary>
        public bool IsEnableVirtualPower
        {
            get => this.isEnableVirtualPower;
            set
            {
                if (this.isEnableVirtualPower != value)
                {
                    this.isEnableVirtualPower = value;
                    OnPropertyChanged();
                    // Runs after the change notification. OnToggledEnableVirtualPower is async
                    // void, so the setter returns once the sync has started, not when it has
                    // finished.
                    this.OnToggledEnableVirtualPower(value);
                }
            }
        }

        private string windDirection;
        public string WindDirection
        {
            get => this.windDirection;
            set
            {
                if (value != this.windDirection)
                {
                    this.windDirection = value;
                    OnPropertyChanged();
                }
            }
        }
        /// <summary>
        /// Every DIRECTION value in enumeration order. The direction picker shows them through
        /// ToText, and FindFirstIndexOrDefault turns the picked index back into a direction.
        /// </summary>
        private static IList<CacheDataProvider.DIRECTION> DirectionList = EnumUtility.AsEnumerable<CacheDataProvider.DIRECTION>().ToList();
        public ICommand WindDirectionCommand { get; }

        private string windVelocity;
        public string WindVelocity
        {
            get => this.windVelocity;
            set
            {
                if (value != this.windVelocity)
                {
                    this.windVelocity = value;
                    OnPropertyChanged();
                }
            }
        }
        public ICommand WindVelocityCommand { get; }
        /// <summary>
        /// Both lists come from one MakeRange call. The picker shows the unit version, while
        /// preselection and the picked value use the plain list, so the two lists share indexes.
        /// </summary>
        private readonly IList<string> WindVelocityList;
        private readonly IList<string> WindVelocityListWithUnit;

        private string bikeWeight;
        public string BikeWeight
        {
            get => this.bikeWeight;
            set
            {
                if (value != this.bikeWeight)
                {
                    this.bikeWeight = value;
                    OnPropertyChanged();
                }
            }
        }
        public ICommand BikeWeightCommand { get; }
        /// <summary>
        /// Only the first and last entries are used, parsed as float bounds for the number picker.
        /// </summary>
        private readonly IList<string> BikeWeightList;
        private readonly IList<string> BikeWeightListWithUnit;

        private string accessoryWeight;
        public string AccessoryWeight
        {
            get => this.accessoryWeight;
            set
            {
                if (value != this.accessoryWeight)
                {
                    this.accessoryWeight = value;
                    OnPropertyChanged();
                }
            }
        }
        public ICommand AccessoryWeightCommand { get; }
        /// <summary>
        /// Used like BikeWeightList: only its first and last entries matter, as number picker
        /// bounds.
        /// </summary>
        private readonly IList<string> AccessoryWeightList;
        private readonly IList<string> AccessoryWeightListWithUnit;

        private string cda;
        public string CdA
        {
            get => this.cda;
            set
            {
                if (value != this.cda)
                {
                    this.cda = value;
                    OnPropertyChanged();
                }
            }
        }
        public ICommand CdACommand { get; }
        private readonly IList<string> CdAList;

        private string crr;
        public string Crr
        {
            get => this.crr;
            set
            {
                if (value != this.crr)
                {
                    this.crr = value;
                    OnPropertyChanged();
                }
            }
        }
        public ICommand CrrCommand { get; }
        private readonly IList<string> CrrList;

        private readonly CycleComputer cycom;
        private readonly VirtualPowerSetting virtualPowerSetting;
        /// <summary>
        /// True when the system config unit type is SI. It decides the display units and whether
        /// values are converted on the way in and out.
        /// </summary>
        private readonly bool IsSi;
        public string SpeedUnit { get; }
        public string WeightUnit { get; }

        /// <summary>
        /// These formats are shared by list building, initial display and picked values, so the
        /// IndexOf lookups on the lists can match the displayed strings.
        /// </summary>
        private readonly string speedFormat = "F0";
        private readonly string weightFormat = "F1";
        private readonly string cdaFormat = "F2";
        private readonly string crrFormat = "F3";

        public C060ViewModel()
        {
            // The target CycleComputer must already be stored under this key, because the
            // following lines dereference it.
            cycom = Application.Current.Properties[PropertiesKey.ConfigurationTargetCycleComputer] as CycleComputer;
            // This one setting object lives as long as the view model. Every handler changes its
            // Value and then syncs the whole object.
            virtualPowerSetting = cycom.CreateCurrentBike().CreateVirtualPowerSetting();
            IsSi = cycom.CreateSystemConfig1().Value.UnitType == CacheDataProvider.UNIT_TYPE.SI;
            SpeedUnit = (IsSi) ? AppResources.MeterPerSecondUnit : AppResources.MilePerHourUnit;
            WeightUnit = (IsSi) ? AppResources.KilogramUnit : AppResources.PoundUnit;

            // Ranges in SI units: wind speed from 0 to 50, bike and accessory weight from 1.0 to
            // 99.9.
            var max = 50m;
            var max2 = 99.9m;
            var min2 = 1.0m;
            var max3 = 99.9m;
            var min3 = 1.0m;
            if (!IsSi)
            {
                // The SI maximum is treated as m/s: 50/1000 km per second × 0.621371 × 3600 =
                // 111.85 mph, which rounds to 112, so the F0 list ends on a whole number.
                max = Math.Round(Convert.ToDecimal(Math.Round(ToMile(Convert.ToDouble(max) / 1000.0d) * 3600, 2, MidpointRounding.AwayFromZero)));
                // Weight bounds become pounds with one decimal: 99.9 kg gives 220.2 lb and 1.0 kg
                // gives 2.2 lb.
                max2 = Convert.ToDecimal(ToPound(Convert.ToDouble(max2), 1));
                min2 = Convert.ToDecimal(ToPound(Convert.ToDouble(min2), 1));
                max3 = Convert.ToDecimal(ToPound(Convert.ToDouble(max3), 1));
                min3 = Convert.ToDecimal(ToPound(Convert.ToDouble(min3), 1));
            }
            (WindVelocityList, WindVelocityListWithUnit) = NumberPickerListMaker.MakeRange(
                Decimal.Zero,
                max,
                SpeedUnit,
                speedFormat
            );
            (BikeWeightList, BikeWeightListWithUnit) = NumberPickerListMaker.MakeRange(
                min2,
                max2,
                WeightUnit,
                weightFormat
            );
            (AccessoryWeightList, AccessoryWeightListWithUnit) = NumberPickerListMaker.MakeRange(
                min3,
                max3,
                WeightUnit,
                weightFormat
            );
            (CdAList, _) = NumberPickerListMaker.MakeRange(
                new Decimal(1, 0, 0, false, 2),
                Decimal.One,
                String.Empty,
                cdaFormat
            );
            (CrrList, _) = NumberPickerListMaker.MakeRange(
                new Decimal(1, 0, 0, false, 3),
                new Decimal(20, 0, 0, false, 3),
                String.Empty,
                crrFormat
            );

            WindDirectionCommand = new Command(OnTappedWindDirection);
            WindVelocityCommand = new Command(OnTappedWindVelocity);
            BikeWeightCommand = new Command(OnTappedBikeWeight);
            AccessoryWeightCommand = new Command(OnTappedAccessoryWeight);
            CdACommand = new Command(OnTappedCdA);
            CrrCommand = new Command(OnTappedCrr);
            // Runs after IsSi is set, because it takes its conversion branch from it.
            SetVirtualPowerSetting();
        }

        /// <summary>
        /// Fills the backing fields instead of the properties. No change notification is raised,
        /// and the enable toggle does not sync the value that was just read.
        /// </summary>
        private void SetVirtualPowerSetting()
        {
            this.isEnableVirtualPower = virtualPowerSetting.Value.IsEnableVirtualPower;

            this.windDirection = virtualPowerSetting.Value.WindDirection.ToText();
            this.cda = virtualPowerSetting.Value.CdA.ToString(cdaFormat);
            this.crr = virtualPowerSetting.Value.Crr.ToString(crrFormat);

            if (IsSi)
            {
                this.windVelocity = virtualPowerSetting.Value.WindVelocity.ToString(speedFormat);
                this.bikeWeight = virtualPowerSetting.Value.BikeWeight.ToString(weightFormat);
                this.accessoryWeight = virtualPowerSetting.Value.AccessaryWeight.ToString(weightFormat);
            }
            else
            {
                // The stored speed is in m/s. For example, 10 m/s → 0.01 km/s × 0.621371 × 3600 =
                // 22.37, shown as "22" by F0. This text must equal a list entry for the picker to
                // find the current index.
                this.windVelocity = Math.Round(ToMile(virtualPowerSetting.Value.WindVelocity / 1000d) * 3600, 2, MidpointRounding.AwayFromZero).ToString(speedFormat);
                // Weights are rounded to one decimal pound before formatting, e.g. 10.0 kg gives
                // 22.0 lb.
                this.bikeWeight = ToPound(virtualPowerSetting.Value.BikeWeight, 1).ToString(weightFormat);
                this.accessoryWeight = ToPound(virtualPowerSetting.Value.AccessaryWeight, 1).ToString(weightFormat);
            }
        }

        /// <summary>
        /// Async void because the property setter cannot await it. The flag is written into the
        /// shared setting before the sync.
        /// </summary>
        private async void OnToggledEnableVirtualPower(bool isEnable)
        {
            virtualPowerSetting.Value.IsEnableVirtualPower = isEnable;
            await virtualPowerSetting.SyncToCycleComputerAsync();
        }

        private async void OnTappedWindDirection()
        {
            // Shows every direction by name with the stored direction preselected; only an
            // accepted choice changes and syncs anything.
            await ShowPickerPopupAsync(AppResources.FixedWindDirection,
                DirectionList.Select((d) => d.ToText()).ToList(),
                virtualPowerSetting.Value.WindDirection.IndexOf(),
                async (s, e) =>
                {
                    if (e.Update)
                    {
                        var direction = EnumUtility.FindFirstIndexOrDefault<CacheDataProvider.DIRECTION>(e.SelectedIndex);
                        WindDirection = direction.ToText();
                        virtualPowerSetting.Value.WindDirection = direction;
                        await virtualPowerSetting.SyncToCycleComputerAsync();
                    }
                });
        }

        private async void OnTappedWindVelocity()
        {
            // Preselection is a string match of the shown value in the plain list; a value that is
            // not in the list gives -1.
            await ShowPickerPopupAsync(AppResources.FixedWindSpeed,
                WindVelocityListWithUnit,
                WindVelocityList.IndexOf(WindVelocity),
                async (s, e) =>
                {
                    if (e.Update)
                    {
                        // The picked value is in display units. It is shown unchanged, and only
                        // the stored copy is converted.
                        double speed = Convert.ToDouble(WindVelocityList[e.SelectedIndex]);
                        WindVelocity = speed.ToString(speedFormat);
                        // Converts back to m/s with two decimals: 22 mph → 35.406 km/h × 1000 /
                        // 3600 = 9.83 m/s. A round trip through the picker can therefore differ
                        // slightly from the earlier stored value.
                        if (!IsSi) speed = Math.Round(ToKilometer(speed) * 1000 / 3600, 2, MidpointRounding.AwayFromZero);
                        virtualPowerSetting.Value.WindVelocity = speed;
                        await virtualPowerSetting.SyncToCycleComputerAsync();
                    }
                });
        }

        private async void OnTappedBikeWeight()
        {
            // Bounded by the first and last entries of BikeWeightList (1.0 to 99.9 kg, or 2.2 to
            // 220.2 lb). The result comes back as e.Value, not as a list index.
            await ShowNumberPicker1Plus1PopupAsync(
                AppResources.BikeWeight,
                BikeWeight,
                WeightUnit,
                float.Parse(BikeWeightList.First()),
                float.Parse(BikeWeightList.Last()),
                async (s, e) =>
                {
                    if (e.Update)
                    {
                        double weight = Convert.ToDouble(e.Value);
                        BikeWeight = weight.ToString(weightFormat);
                        // Converts pounds back to kilograms with one decimal: 22.0 lb → 9.979 →
                        // 10.0 kg.
                        if (!IsSi) weight = ToKilogram(weight, 1);
                        virtualPowerSetting.Value.BikeWeight = weight;
                        await virtualPowerSetting.SyncToCycleComputerAsync();
                    }
                });
        }

        private async void OnTappedAccessoryWeight()
        {
            // Same flow as OnTappedBikeWeight, but it writes AccessaryWeight.
            await ShowNumberPicker1Plus1PopupAsync(
                AppResources.AccessoryWeight,
                AccessoryWeight,
                WeightUnit,
                float.Parse(AccessoryWeightList.First()),
                float.Parse(AccessoryWeightList.Last()),
                async (s, e) =>
                {
                    if (e.Update)
                    {
                        double weight = Convert.ToDouble(e.Value);
                        AccessoryWeight = weight.ToString(weightFormat);
                        if (!IsSi) weight = ToKilogram(weight, 1);
                        virtualPowerSetting.Value.AccessaryWeight = weight;
                        await virtualPowerSetting.SyncToCycleComputerAsync();
                    }
                });
        }

        private async void OnTappedCdA()
        {
            // The list runs from 0.01 to 1 in F2, the same format used to show the stored value,
            // so the current CdA is found by its text.
            await ShowPickerPopupAsync(AppResources.CdA,
                CdAList,
                CdAList.IndexOf(CdA),
                async (s, e) =>
                {
                    if (e.Update)
                    {
                        // The list string becomes both the displayed value and, once parsed, the
                        // stored value. CdA has no unit, so nothing is converted.
                        this.CdA = CdAList[e.SelectedIndex];
                        virtualPowerSetting.Value.CdA = Convert.ToDouble(CdA);
                        await virtualPowerSetting.SyncToCycleComputerAsync();
                    }
                });
        }

        private async void OnTappedCrr()
        {
            // The list runs from 0.001 to 0.020 in F3, and the stored Crr is matched by its F3
            // text.
            await ShowPickerPopupAsync(AppResources.Crr,
                CrrList,
                CrrList.IndexOf(Crr),
                async (s, e) =>
                {
                    if (e.Update)
                    {
                        this.Crr = CrrList[e.SelectedIndex];
                        virtualPowerSetting.Value.Crr = Convert.ToDouble(Crr);
                        await virtualPowerSetting.SyncToCycleComputerAsync();
                    }
                });
        }
        /// <summary>
        /// A digits value of 0 means no rounding, so this parameter cannot request rounding to
        /// whole numbers.
        /// </summary>
        private double ToMile(double km, int digits = 0)
        {
            double mile = km * 0.621371;
            if (digits != 0) mile = Math.Round(mile, digits, MidpointRounding.AwayFromZero);
            return mile;
        }
        /// <summary>
        /// Inverse of ToMile, using the same factor and the same rounding rule.
        /// </summary>
        private double ToKilometer(double mile, int digits = 0)
        {
            double km = mile / 0.621371;
            if (digits != 0) km = Math.Round(km, digits, MidpointRounding.AwayFromZero);
            return km;
        }
        /// <summary>
        /// A digits value of 0 returns the unrounded product.
        /// </summary>
        private double ToPound(double kg, int digits = 0)
        {
            double lb = kg * 2.20462;
            if (digits != 0) lb = Math.Round(lb, digits, MidpointRounding.AwayFromZero);
            return lb;
        }
        /// <summary>
        /// Inverse of ToPound; callers pass 1 to store kilograms with one decimal.
        /// </summary>
        private double ToKilogram(double pound, int digits = 0)
        {
            double kg = pound / 2.20462;
            if (digits != 0) kg = Math.Round(kg, digits, MidpointRounding.AwayFromZero);
            return kg;
        }
    }
}
