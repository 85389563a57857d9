/*
 * Holds one device row for a bound list: it wraps a BLE device object and exposes display
 * properties whose setters raise change notifications only when the value actually differs.
 * Connection state is pulled from the device object by UpdateStatus, which the constructor calls
 * once. That state is turned into a localized status string that also depends on the device's live
 * connect flag. SetDeviceIcon picks an image from Type and, for left-side sensors, from Model, so
 * those must be set first. A second set of properties ending in 2 mirrors the first for dual
 * devices, and an extension method maps device types to model names.
 */
using Xamarin.Forms;
using CacheDataProvider;
using DeviceApp.Model.Common;

namespace DeviceApp.View
{
    public class DeviceListData : DeviceApp.ViewModel.NotifyPropertyChangedBase
    {
        // 接続の象徴カラー.
        private Color backgroundColor;
        /// <summary>
        /// Compares before assigning, so setting the same colour again raises no notification and
        /// causes no rebinding; the other notifying properties in this class use the same
        /// compare-then-notify pattern.
        /// </summary>
        public Color BackgroundColor
        {
            get { return backgroundColor; }
            set
            {
                if (backgroundColor != value)
                {
                    backgroundColor = value;
                    OnPropertyChanged("BackgroundColor");
                }
            }
        }
        
        // 接続デバイスインスタンス
        public IBLEObject BleObjet { get; }
        // デバイス区分（サイコン or パワーメーター）
        public DeviceType Type { get; set; }
        // デバイスアイコン
        private string deviceIcon;
        public string DeviceIcon
        {
            get { return deviceIcon; }
            set
            {
                if (deviceIcon != value)
                {
                    deviceIcon = value;
                    OnPropertyChanged("DeviceIcon");
                }
            }
        }

        // デバイスのデバイスIDのシリアル番号（通信用）
        public string DeviceID { get; set; }
        // 画面表示用
        public string DeviceIDPlain { get; set; }

        private string model;
        public string Model
        {
            get { return model; }
            set
            {
                if (value != model)
                {
                    model = value;
                    OnPropertyChanged("Model");
                }
            }
        }

        // ファームアップ日＆メンテナンス日
        private string firmwareUpdateMaintenance;
        public string FirmwareUpdateMaintenance
        {
            get { return firmwareUpdateMaintenance; }
            set
            {
                if (firmwareUpdateMaintenance != value)
                {
                    firmwareUpdateMaintenance = value;
                    OnPropertyChanged("FirmwareUpdateMaintenance");
                }
            }
        }

        private bool hasFirmwareUpdate;
        public bool HasFirmwareUpdate
        {
            get { return hasFirmwareUpdate; }
            set
            {
                if (hasFirmwareUpdate != value)
                {
                    hasFirmwareUpdate = value;
                    OnPropertyChanged("HasFirmwareUpdate");
                }
            }
        }

        private bool hasMaintenanceInformation;
        public bool HasMaintenanceInformation
        {
            get { return hasMaintenanceInformation; }
            set
            {
                if (hasMaintenanceInformation != value)
                {
                    hasMaintenanceInformation = value;
                    OnPropertyChanged("HasMaintenanceInformation");
                }
            }
        }

        // デバイス接続状況
        private CacheDataProvider.DEVICE_STATUS deviceStatus;
        /// <summary>
        /// The setter also raises DeviceStatusString because that property has no backing field and
        /// is computed from this value, so bound views would not refresh the text otherwise.
        /// </summary>
        public CacheDataProvider.DEVICE_STATUS DeviceStatus
        {
            get { return deviceStatus; }
            set
            {
                if (deviceStatus != value)
                {
                    deviceStatus = value;
                    OnPropertyChanged("DeviceStatus");
                    OnPropertyChanged("DeviceStatusString");
                }
            }
        }
        /// <summary>
        /// Resolves in this order: if the device object reports it is not connected, the text is
        /// Disconnected whatever DeviceStatus holds. Otherwise CONNECTED gives Connected, and any
        /// other status, such as a pending connection, gives Searching.
        /// </summary>
        public string DeviceStatusString
        {
            get
            {
                if (IsConnectingTarget == false)
                {
                    return DeviceApp.Resource.AppResources.Disconnected;
                }
                else
                {
                    if (DeviceStatus == CacheDataProvider.DEVICE_STATUS.CONNECTED)
                    {
                        return DeviceApp.Resource.AppResources.Connected;
                    }
                    else
                    {
                        return DeviceApp.Resource.AppResources.Searching;
                    }
                }
            }
        }

        /// <summary>
        /// true : ダウンロード/アップロード処理中.
        /// false: その他
        /// </summary>
        private bool isDownloading;
        public bool IsDownloading
        {
            get { return isDownloading; }
            set
            {
                if (isDownloading != value)
                {
                    isDownloading = value;
                    OnPropertyChanged("IsDownloading");
                }
            }
        }
        /// <summary>
        /// true :ダウンロード/アップロード処理中.
        /// false: その他
        /// </summary>
        private bool isUploading;
        public bool IsUploading
        {
            get { return isUploading; }
            set
            {
                if (isUploading != value)
                {
                    isUploading = value;
                    OnPropertyChanged("IsUploading");
                }
            }
        }

        /// <summary>
        /// Read live from the device object on every access rather than cached, so its value can
        /// differ between two reads of the status string.
        /// </summary>
        public bool IsConnectingTarget { get => BleObjet.IsConnect; }

        // コンストラクタ
        public DeviceListData(IBLEObject bleObjet)
        {
            // デバイスインスタンス
            this.BleObjet = bleObjet;
            // カレントの接続状態
            this.UpdateStatus();
        }

        /// <summary>
        /// 接続状態更新
        /// </summary>
        public void UpdateStatus()
        {
            // Goes through the DeviceStatus setter, so a status change here also refreshes the
            // bound status text, while an unchanged status raises nothing.
            this.DeviceStatus = BleObjet.GetConnectionStatus();
        }

        /// <summary>
        /// デバイスアイコン
        /// </summary>
        public void SetDeviceIcon()
        {
            // Must run after Type, and for PMS_L after Model, has been set, because the icon is
            // derived only from those values at call time. Types without a case, including plain
            // PMS, get an empty icon name.
            switch (Type)
            {
                case DeviceType.CycleComputer:
                    DeviceIcon = "p3001_Device_.png";
                    break;
                case DeviceType.PMS_LR:
                    DeviceIcon = "p3002_Device_.png";
                    break;
                case DeviceType.PMS_R:
                    DeviceIcon = "p3003_Device_.png";
                    break;
                case DeviceType.PMS_L:
                    // Left-side sensors share one type, so the model text decides the icon. For
                    // example, Type PMS_L with Model equal to the SGY_PW530L resource string gives
                    // p3005_Device_.png.
                    if (this.Model == Resource.AppResources.SGY_PM930L)
                    {
                        DeviceIcon = "p3004_Device_.png";
                    }
                    else if (this.Model == Resource.AppResources.SGY_PW530L)
                    {
                        DeviceIcon = "p3005_Device_.png";
                    }
                    else if (this.Model == Resource.AppResources.FirmwareError)
                    {
                        // When the model text holds the firmware error string, it cannot identify
                        // the model, so the sensor object's own PMSModel is read instead; the cast
                        // assumes the device object is a PedallingMonitorSensor.
                        var pmsL = BleObjet as DeviceApp.Model.PMS.PedallingMonitorSensor;
                        if (pmsL.PMSModel == PMS_MODEL.PM930)
                        {
                            DeviceIcon = "p3004_Device_.png";
                        }
                        else if (pmsL.PMSModel == PMS_MODEL.PW530)
                        {
                            DeviceIcon = "p3005_Device_.png";
                        }
                        else
                        {
                            // A sensor model other than PM930 or PW530 leaves the icon empty, the
                            // same as an unrecognised model text.
                            DeviceIcon = string.Empty;
                        }
                    }
                    else
                    {
                        DeviceIcon = string.Empty;
                    }

                    break;
                default:
                    DeviceIcon = string.Empty;
                    break;
            }
        }

        ////////////////////////////////////////////////////
        //----------------------------------------------
        // デュアル専用↓
        //----------------------------------------------
        ////////////////////////////////////////////////////

        /// <summary>
        /// デバイスのデバイスIDのシリアル番号（通信用）
        /// </summary>
        public string DeviceID2 { get; set; }

        /// <summary>
        /// The properties from here down repeat the single-device ones for the second unit of a
        /// dual device and notify under their own names ending in 2.
        /// </summary>
        private string model2;
        /// <summary>
        /// 機種名
        /// </summary>
        public string Model2
        {
            get { return model2; }
            set
            {
                if (model2 != value)
                {
                    model2 = value;
                    OnPropertyChanged("Model2");
                }
            }
        }

        // ファームアップ日＆メンテナンス日
        private string firmwareUpdateMaintenance2;
        public string FirmwareUpdateMaintenance2
        {
            get { return firmwareUpdateMaintenance2; }
            set
            {
                if (firmwareUpdateMaintenance2 != value)
                {
                    firmwareUpdateMaintenance2 = value;
                    OnPropertyChanged("FirmwareUpdateMaintenance2");
                }
            }
        }

        private bool hasFirmwareUpdate2;
        public bool HasFirmwareUpdate2
        {
            get { return hasFirmwareUpdate2; }
            set
            {
                if (hasFirmwareUpdate2 != value)
                {
                    hasFirmwareUpdate2 = value;
                    OnPropertyChanged("HasFirmwareUpdate2");
                }
            }
        }

        private bool hasMaintenanceInformation2;
        public bool HasMaintenanceInformation2
        {
            get { return hasMaintenanceInformation2; }
            set
            {
                if (hasMaintenanceInformation2 != value)
                {
                    hasMaintenanceInformation2 = value;
                    OnPropertyChanged("HasMaintenanceInformation2");
                }
            }
        }


        // デバイス接続状況
        private CacheDataProvider.DEVICE_STATUS deviceStatus2;
        public CacheDataProvider.DEVICE_STATUS DeviceStatus2
        {
            get { return deviceStatus2; }
            set
            {
                if (deviceStatus2 != value)
                {
                    deviceStatus2 = value;
                    // As with DeviceStatus, the computed text for the second unit is notified
                    // together with its status.
                    OnPropertyChanged("DeviceStatus2");
                    OnPropertyChanged("DeviceStatusString2");
                }
            }
        }
        public string DeviceStatusString2
        {
            get
            {
                // Both units are checked against the same device object's connect flag, so when it
                // reports disconnected, both status texts show Disconnected regardless of their
                // individual statuses.
                if (IsConnectingTarget == false)
                {
                    return DeviceApp.Resource.AppResources.Disconnected;
                }
                else
                {
                    if (DeviceStatus2 == CacheDataProvider.DEVICE_STATUS.CONNECTED)
                    {
                        return DeviceApp.Resource.AppResources.Connected;
                    }
                    else
                    {
                        return DeviceApp.Resource.AppResources.Searching;
                    }
                }
            }
        }
    }

    /// <summary>
    /// デバイスタイプを便利にする拡張メソッド
    /// </summary>
    public static class DeviceTypeExtends
    {
        /// <summary>
        /// デバイスタイプから型番を返す
        /// </summary>
        /// <param name="deviceType"></param>
        /// <returns></returns>
        public static string ToText(this DeviceType deviceType)
        {
            // Only CycleComputer takes its name from the localized resources; the sensor types
            // return fixed model strings.
            switch (deviceType)
            {
                case DeviceType.CycleComputer:
                    return Resource.AppResources.SGX_CA600;
                case DeviceType.PMS:
                    return "SGY-PM930";
                case DeviceType.PMS_L:
                // Left-only and dual left-right sensors both map to the left model name.
                case DeviceType.PMS_LR:
                    return "SGY-PM930L";
                case DeviceType.PMS_R:
                    return "SGY-PM930R";
            }
            // Any type not listed above, such as one added to DeviceType later, yields an empty
            // string rather than an exception.
            return "";
        }
    }
}
