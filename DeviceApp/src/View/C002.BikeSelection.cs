/*
 * Handles a bike chosen from the picker: it clears auto selection, stores the chosen bike id,
 * waits for the bike settings to reach the cycle computer, and then refreshes the page's bike
 * fields on the main thread.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using DeviceApp.Resource;
using DeviceApp.ViewModel.Types;
using CacheDataProvider.Table;

namespace DeviceApp.View
{
    public partial class C002 : ControlAppContentPage
    {
        private static readonly string BikeNameString = "Bike {0} ({1})";

        private static readonly string TirePerimeterFormat = "{0:F1}";
        private static readonly string TotalTimeFormat = "{0} " + AppResources.Hour;

        private async Task ChangeSelectBikeAsync(int changedBikeId, PickerPopupResult arg)
        {
            sAutoSelect.IsToggled = false;
            AllBikes.Value.CurrentBikeID = changedBikeId;

            // The refresh below runs only after this sync completes; if the sync throws, no fields
            // are updated.
            await AllBikes.SyncToCycleComputerAsync();

            Device.BeginInvokeOnMainThread(() =>
            {
                SelectBike.Value = BikePickerList[arg.SelectedIndex];
                CurrentBike = AllBikes.CreateCurrentBike();
                // BikeID counts from 1 and the picker from 0, so BikeID 3 selects index 2; this
                // replaces the picker's own choice with the bike actually created.
                SelectBike.Value = BikePickerList[((BikeMultipleConfig)CurrentBike.Value).BikeID - 1];
                BikeName.Value = CurrentBike.Value.BikeName;
                TirePerimeter.Value = string.Format(TirePerimeterFormat, CurrentBike.Value.TirePerimeter);

                var _drivingInfo = CurrentBike.CreateBikeDrivingInfo();
                int _distance = _drivingInfo.Value.Distance;
                // Stored distance is in kilometres and is converted to miles when the unit setting
                // is not SI.
                if (!isSI)
                {
                    _distance = KilometerToMile(_distance);
                }
                BikeTotalDistance.Value = _distance.ToString();
                BikeTotalTime.Value = _drivingInfo.Value.Time.ToString();

                var _gpsConfig = CurrentBike.CreateGPSConfig();
                GPS.Value = _gpsConfig.Value.Validation ? AppResources.ON2 : AppResources.OFF;
            });
        }
    }
}
