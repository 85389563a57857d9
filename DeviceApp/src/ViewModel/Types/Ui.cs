/*
 * Holds small item types for pickers and selection lists. The partner and sensor items raise a
 * notification only when their check state actually changes. The sensor item computes its display
 * name and ID once in the constructor, while SensorType and SortedSensorType read the sensor data
 * on every access.
 */
using System;
using DeviceApp.View.Controls;
using DeviceApp.Common;
using CacheDataProvider;
using DeviceApp.Model.CycleComputer.Config.Log;
using DeviceApp.Model.CycleComputer.Config;
using DeviceApp.Model.Common;
using DeviceApp.Model.CycleComputer.Config.Partner;
using Xamarin.Forms;

namespace DeviceApp.ViewModel.Types
{
    /// <summary>
    /// Carries whether the date was accepted, the chosen date and the allowed bounds.
    /// </summary>
    internal class BirthdayPickerResult
    {
        public bool Update { get; set; }
        public DateTime SelectedDate { get; set; }
        public DateTime DateMin { get; set; }
        public DateTime DateMax { get; set; }
    }

    public class C008AddNewPartnerData : NotifyPropertyChangedBase
    {
        public LivePartner LivePartner { get; }
        /// <summary>
        /// Reads through LivePartner.Value on each access.
        /// </summary>
        public string DeviceNumber => this.LivePartner.Value.DeviceNumberText;

        public C008AddNewPartnerData(LivePartner livePartner)
        {
            this.LivePartner = livePartner;
        }

        private bool isCheck;
        public bool IsCheck
        {
            get
            {
                return this.isCheck;
            }

            set
            {
                if (this.isCheck != value)
                {
                    this.isCheck = value;
                    OnPropertyChanged("IsCheck");
                }
            }
        }
    }

    public class C023DiscoveredSensorData : NotifyPropertyChangedBase
    {
        // List表示用
        public string Name { get; }
        public string DeviceID { get; }

        // 選択したかどうか
        private bool isChecked;
        public bool IsChecked
        {
            get
            {
                return this.isChecked;
            }

            set
            {
                if (this.isChecked != value)
                {
                    this.isChecked = value;
                    OnPropertyChanged("IsChecked");
                }
            }
        }

        public ISensorConfigable SensorInfo { get; }

        public SENSOR_TYPE SensorType => this.SensorInfo.Value.SensorType;

        /// <summary>
        /// The sort key is derived from the sensor type on each read.
        /// </summary>
        public SENSOR_TYPE_4_SORT SortedSensorType => this.SensorInfo.Value.SensorType.ToSensorType4Sort();

        public C023DiscoveredSensorData(ISensorConfigable sensorInfo)
        {
            this.SensorInfo = sensorInfo;

            // Name作成
            if (sensorInfo.Value.SensorType == SENSOR_TYPE.LIGHT)
            {
                // 自転車用ライト
                Name = Resource.AppResources.BikeLight;
            }
            else
            {
                // All types except LIGHT get their text from both sensor type and device type.
                // LIGHT uses one fixed resource for any device type.
                Name = sensorInfo.Value.SensorType.ToText(sensorInfo.Value.DeviceType);
            }

            // DeviceID
            switch (sensorInfo.Value.DeviceType)
            {
                // For example, DeviceID 12345 is shown as "#12345".
                case DEVICE_TYPE.ANT:
                    // ANTの場合）＃＋DeviceIDを表示
                    DeviceID = "#" + sensorInfo.Value.DeviceID;
                    break;
                // BLE and any other device type show the sensor's own name.
                case DEVICE_TYPE.BLE:
                default:
                    // BLEの場合）センサ名を表示
                    DeviceID = sensorInfo.Value.Name;
                    break;
            }
        }
    }

    public class C029ItemData
    {
        /// <summary>
        /// Both start as empty strings rather than null.
        /// </summary>
        public string Name { get; set; } = string.Empty;
        public string Text { get; set; } = string.Empty;
    }
}
