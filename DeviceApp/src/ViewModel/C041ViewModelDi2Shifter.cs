/*
 * Extends the sensor detail screen with front and rear adjustment texts for a shifter sensor. The
 * constructor seeds both texts from the sensor, and each base-class poll or enable change calls
 * UpdateSensorInfo to copy fresh texts from it.
 */
using System;
using DeviceApp.Common;
using DeviceApp.Model.CycleComputer.Config.Bikes;
using DeviceApp.Resource;
using DeviceApp.View;
using Xamarin.Forms;

namespace DeviceApp.ViewModel
{
    /// <summary>
    /// Detail screen for a Di2 shifter. Only DI2 shows and refreshes the front and rear
    /// adjustment values.
    /// </summary>
    public class C041ViewModelDi2Shifter : C041ViewModelBase
    {
        #region Properties
        public bool IsVisibleAdjust
        {
            get
            {
                switch (Configable.Value.SensorType)
                {
                    case CacheDataProvider.SENSOR_TYPE.DI2:
                        return true;
                    default:
                        return false;
                }
            }
        }

        private string di2AdjustmentFront;
        public string Di2AdjustmentFront
        {
            // Shows a dash unless the sensor itself is connected. Bindings re-read this value only
            // when its own setter raises a change.
            get => IsSensorConnected ? di2AdjustmentFront : AppResources.DashDash;
            private set
            {
                // There is no equality check, so every refresh raises a change even when the text
                // is unchanged.
                di2AdjustmentFront = value;
                OnPropertyChanged(nameof(Di2AdjustmentFront));
            }
        }

        private string di2AdjustmentRear;
        public string Di2AdjustmentRear
        {
            get => IsSensorConnected ? di2AdjustmentRear : AppResources.DashDash;
            private set
            {
                di2AdjustmentRear = value;
                OnPropertyChanged(nameof(Di2AdjustmentRear));
            }
        }
        #endregion Properties

        #region Contractors
        public C041ViewModelDi2Shifter(INavigation navigation, BikeShifterSensor shifterSensor) : base(navigation, shifterSensor)
        {
            // Fields are set directly, so construction raises no change events.
            di2AdjustmentFront = shifterSensor.FrontAdjustText;
            di2AdjustmentRear = shifterSensor.RearAdjustText;
        }
        #endregion Contractors

        #region Methods
        protected override void UpdateSensorInfo(bool isFirst)
        {
            // Non-DI2 shifters keep the texts from construction; IsVisibleAdjust hides their
            // adjustments.
            if (Configable is BikeShifterSensor bikeShifterSensor && bikeShifterSensor.SensorType == CacheDataProvider.SENSOR_TYPE.DI2)
            {
                Di2AdjustmentFront = bikeShifterSensor.FrontAdjustText;
                Di2AdjustmentRear = bikeShifterSensor.RearAdjustText;
            }
        }

        protected override async System.Threading.Tasks.Task PopNavigationAsync()
        {
            await Navigation.SafePopAsync(typeof(C041Di2ShifterDetailMenu));
        }
        #endregion Methods
    }
}
