/*
 * Adds bike light details to the sensor screen: a title built from the light id and type, the
 * light type, and daytime and nighttime modes shown as text relative to the light's list of
 * available modes. The constructor seeds these from the sensor. Each base-class poll or enable
 * change refreshes the mode list and mode texts through UpdateSensorInfo. The two mode commands
 * open a picker over that list, write the chosen mode to the sensor and send it with UpdateAsync.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Threading.Tasks;
using DeviceApp.Common;
using DeviceApp.Model.CycleComputer.Config.Bikes;
using DeviceApp.Resource;
using DeviceApp.View;
using DeviceApp.View.Popup;
using DeviceApp.ViewModel.Types;
using Xamarin.Forms;

namespace DeviceApp.ViewModel
{
    class C041ViewModelBikeLight : C041ViewModelBase
    {
        #region Properties
        /// <summary>
        /// Hides the base Title. For LightID 2 the text is "L2 " followed by the light type text.
        /// SensorTitle below also hides the base one and returns this same text.
        /// </summary>
        public string Title { get; private set; }
        public string SensorTitle => Title;

        private string lightType;
        public string LightType
        {
            get => lightType;
            set
            {
                if (value != lightType)
                {
                    lightType = value;
                    OnPropertyChanged(nameof(LightType));
                }
            }
        }

        private string daytimeMode;
        public string DaytimeMode
        {
            get => daytimeMode;
            set
            {
                if (value != daytimeMode)
                {
                    daytimeMode = value;
                    OnPropertyChanged(nameof(DaytimeMode));
                }
            }
        }
        public ICommand DayTimeModeCommand { get; set; }

        private string nighttimeMode;
        public string NighttimeMode
        {
            get => nighttimeMode;
            set
            {
                if (value != nighttimeMode)
                {
                    nighttimeMode = value;
                    OnPropertyChanged(nameof(NighttimeMode));
                }
            }
        }
        public ICommand NightTimeModeCommand { get; set; }

        /// <summary>
        /// A public field that is replaced in the constructor and on each refresh. Both picker
        /// commands index into it, so the picker rows follow its order.
        /// </summary>
        public IList<CacheDataProvider.LIGHT_UP_MODE> AvailableLightModeList = new List<CacheDataProvider.LIGHT_UP_MODE>();

        #endregion Properties

        #region Contractors
        public C041ViewModelBikeLight(INavigation navigation, BikeLightDetailsSensor detailsSensor) : base(navigation, detailsSensor)
        {
            Title = string.Format("L{0} {1}", detailsSensor.Sensor.LightID, detailsSensor.Sensor.LightType.ToText());
            AvailableLightModeList = detailsSensor.Sensor.AvailableMode;
            // Backing fields are set directly so construction raises no change events.
            lightType = detailsSensor.Sensor.LightType.ToText();
            daytimeMode = detailsSensor.Sensor.DaytimeMode.ToOptimizedText(AvailableLightModeList);
            nighttimeMode = detailsSensor.Sensor.NighttimeMode.ToOptimizedText(AvailableLightModeList);

            DayTimeModeCommand = new Command(async () => await OnTappedDaytimeMode());
            NightTimeModeCommand = new Command(async () => await OnTappedNighttimeMode());
        }
        #endregion Contractors

        #region Methods
        protected override void UpdateSensorInfo(bool isFirst)
        {
            // Light detail sensors (always LIGHT) refresh their mode list and mode texts on each
            // poll.
            if (Configable is BikeLightDetailsSensor bikeLightDetailsSensor && bikeLightDetailsSensor.SensorType == CacheDataProvider.SENSOR_TYPE.LIGHT)
            {
                // The list is replaced first so that both mode texts are built against the new
                // list.
                AvailableLightModeList = bikeLightDetailsSensor.Sensor.AvailableMode;
                DaytimeMode = bikeLightDetailsSensor.Sensor.DaytimeMode.ToOptimizedText(AvailableLightModeList);
                NighttimeMode = bikeLightDetailsSensor.Sensor.NighttimeMode.ToOptimizedText(AvailableLightModeList);
            }
        }

        protected override async Task PopNavigationAsync()
        {
            await Navigation.SafePopAsync(typeof(C041BikeLightMenu));
        }

        async Task OnTappedDaytimeMode()
        {
            // With no available modes there is nothing to pick, so no picker is shown.
            if (!AvailableLightModeList.Any())
            {
                return;
            }

            var lightDetailsSensor = (BikeLightDetailsSensor)Configable;
            // IndexOf gives -1 when the current mode is not in the list, and the picker then
            // starts at the first row.
            var select = AvailableLightModeList.IndexOf(lightDetailsSensor.Sensor.DaytimeMode);
            await ShowPickerPopupAsync(AppResources.DaytimeMode,
                AvailableLightModeList.Select(mode => mode.ToOptimizedText(AvailableLightModeList)).ToList(),
                (select >= 0 ? select : 0),
                async (sender, e) =>
                {
                    if (e.Update)
                    {
                        // The picker rows were built from AvailableLightModeList in order, so
                        // SelectedIndex maps straight back to a mode. The model and the displayed
                        // text change before UpdateAsync is sent.
                        lightDetailsSensor.Sensor.DaytimeMode = AvailableLightModeList[e.SelectedIndex];
                        DaytimeMode = AvailableLightModeList[e.SelectedIndex].ToOptimizedText(AvailableLightModeList);
                        await lightDetailsSensor.UpdateAsync();
                    }
                });
        }

        /// <summary>
        /// Same flow as the daytime picker, applied to NighttimeMode.
        /// </summary>
        async Task OnTappedNighttimeMode()
        {
            if (!AvailableLightModeList.Any())
            {
                return;
            }

            var lightDetailsSensor = (BikeLightDetailsSensor)Configable;
            var select = AvailableLightModeList.IndexOf(lightDetailsSensor.Sensor.NighttimeMode);
            await ShowPickerPopupAsync(AppResources.NighttimeMode,
                AvailableLightModeList.Select(mode => mode.ToOptimizedText(AvailableLightModeList)).ToList(),
                (select >= 0 ? select : 0),
                async (sender, e) =>
                {
                    if (e.Update)
                    {
                        lightDetailsSensor.Sensor.NighttimeMode = AvailableLightModeList[e.SelectedIndex];
                        NighttimeMode = AvailableLightModeList[e.SelectedIndex].ToOptimizedText(AvailableLightModeList);
                        await lightDetailsSensor.UpdateAsync();
                    }
                });
        }
        #endregion Methods
    }
}
