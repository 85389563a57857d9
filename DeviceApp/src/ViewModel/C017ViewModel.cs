/*
 * Backs the C-017 device information screen for the cycle computer stored in application
 * properties. The constructor fills the top area with the device ID, connection status and battery
 * state. It also subscribes to connection-change and battery notifications, which Disppearing
 * removes. Appearing copies model, firmware version and serial number from the device's value.
 * Battery changes are posted to the main thread before the bound properties change, and each
 * setter raises PropertyChanged only when the value differs.
 */
using System;
using System.ComponentModel;
using CacheDataProvider;
using DeviceApp.Common;
using DeviceApp.Model.BLE.CycleComputer.Data;
using DeviceApp.Model.BLE.CycleComputer.EventArgs;
using DeviceApp.Model.CycleComputer;
using DeviceApp.Model.CycleComputer.Config.System;
using DeviceApp.Resource;
using Plugin.Connectivity;
using Xamarin.Forms;

namespace DeviceApp.ViewModel
{
    // 項番[C-017]
    public class C017ViewModel : INotifyPropertyChanged
    {
        /// <summary>プロパティ変更ハンドラ</summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>サイクルコンピューター</summary>
        private CycleComputer Cycom { get; }

        /// <summary>バッテリー残量</summary>
        private int batteryLevel = -1;

        /// <summary>バッテリー残量</summary>
        public int Battery
        {
            get { return this.batteryLevel; }
            set
            {
                // The equality check keeps repeated notifications with the same level from
                // triggering binding updates; every setter here follows the same rule.
                if (this.batteryLevel != value)
                {
                    this.batteryLevel = value;
                    this.OnRaisePropertyChanged(nameof(this.Battery));
                }
            }
        }

        /// <summary>充電中フラグ</summary>
        private bool batteryIsCharging;

        /// <summary>充電中フラグ</summary>
        public bool IsCharge
        {
            get { return this.batteryIsCharging; }
            set
            {
                if (this.batteryIsCharging != value)
                {
                    this.batteryIsCharging = value;
                    this.OnRaisePropertyChanged(nameof(this.IsCharge));
                }
            }
        }

        /// <summary>デバイスID</summary>
        public string DeviceID { get; set; }

        /// <summary>デバイスのステータスアイコン名</summary>
        private string deviceStatusImage;

        /// <summary>デバイスのステータスアイコン名</summary>
        public string DeviceStatusImage
        {
            get { return this.deviceStatusImage; }
            set
            {
                if (this.deviceStatusImage != value)
                {
                    this.deviceStatusImage = value;
                    this.OnRaisePropertyChanged(nameof(this.DeviceStatusImage));
                }
            }
        }

        /// <summary>デバイスのステータスラベル名</summary>
        private string deviceStatus;

        /// <summary>デバイスのステータスラベル名</summary>
        public string DeviceStatus
        {
            get { return this.deviceStatus; }
            set
            {
                if (this.deviceStatus != value)
                {
                    this.deviceStatus = value;
                    this.OnRaisePropertyChanged(nameof(this.DeviceStatus));
                }
            }
        }

        /// <summary>インジケーター表示</summary>
        private bool isVisibleIndicator;

        /// <summary>インジケーター表示</summary>
        public bool IsVisibleIndicator
        {
            get { return this.isVisibleIndicator; }
            set
            {
                if (this.isVisibleIndicator != value)
                {
                    this.isVisibleIndicator = value;
                    this.OnRaisePropertyChanged(nameof(this.IsVisibleIndicator));
                    // IsVisibleIcon has no setter and is derived from this flag, so its change is
                    // raised here to keep icon and spinner bindings in step.
                    this.OnRaisePropertyChanged(nameof(this.IsVisibleIcon));
                }
            }
        }

        /// <summary>アイコン表示</summary>
        public bool IsVisibleIcon
        {
            // The icon and the indicator are never visible together: one is always the negation of
            // the other.
            get { return !this.IsVisibleIndicator; }
        }

        /// <summary>型番</summary>
        private string modelName;

        /// <summary>型番</summary>
        public string ModelName
        {
            get { return this.modelName; }
            set
            {
                if (this.modelName != value)
                {
                    this.modelName = value;
                    this.OnRaisePropertyChanged(nameof(this.ModelName));
                }
            }
        }

        /// <summary>シリアル番号</summary>
        private string serialNumber;
        /// <summary>シリアル番号</summary>
        public string SerialNumber
        {
            get { return this.serialNumber; }
            set
            {
                if (this.serialNumber != value)
                {
                    this.serialNumber = value;
                    this.OnRaisePropertyChanged(nameof(this.SerialNumber));
                }
            }
        }

        /// <summary>ファームウェアバージョン</summary>
        private string systemVersion;

        /// <summary>ファームウェアバージョン</summary>
        public string SystemVersion
        {
            get { return this.systemVersion; }
            set
            {
                if (this.systemVersion != value)
                {
                    this.systemVersion = value;
                    this.OnRaisePropertyChanged(nameof(this.SystemVersion));
                }
            }
        }

    protected void OnRaisePropertyChanged(string propertyName)
    {
      // With no subscribers, the null-conditional call does nothing.
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// コンストラクター
    /// </summary>
    public C017ViewModel()
    {
      // The members below use Cycom without a null check, so the application property must hold a
      // CycleComputer before this view model is created.
      this.Cycom = Xamarin.Forms.Application.Current.Properties[PropertiesKey.ConfigurationTargetCycleComputer] as CycleComputer;
      // SetTopAreaInfo is async void, so the constructor returns before the first battery read
      // finishes. The connection handler is already attached by then; the battery handler is
      // attached only after that read.
      SetTopAreaInfo();
    }

    /// <summary>
    /// 現在のサイクルコンピューターの情報が出る。
    /// </summary>
    public void Appearing()
    {
      ModelName = this.Cycom.Value.Model;
      SystemVersion = this.Cycom.Value.FirmwareVersion;
      SerialNumber = this.Cycom.Value.SerialNumber;
      // An empty or null value is replaced by a single space.
      if (string.IsNullOrEmpty(ModelName)) ModelName = " ";
      if (string.IsNullOrEmpty(SystemVersion)) SystemVersion = " ";
      if (string.IsNullOrEmpty(SerialNumber)) SerialNumber = " ";
    }

    /// <summary>
    /// イベントハンドラを解除する。
    /// </summary>
    public void Disppearing()
    {
      // Removes the two handlers attached in SetTopAreaInfo.
      Cycom.BatteryStatusNotification.BatteryStatusNotificated -= this.OnBatteryChanged;
      Cycom.ChangeConnectionStateEvent -= this.ChangeConnectionStateCycleComputer;
    }

    /// <summary>
    /// トップエリアの情報を取得。
    /// </summary>
    private async void SetTopAreaInfo()
    {
      DeviceID = this.Cycom.DeviceID;
      SetConnectionStatusInfo();
      Cycom.ChangeConnectionStateEvent += ChangeConnectionStateCycleComputer;
      // The initial battery reading is shown first. Later changes then arrive through
      // OnBatteryChanged once the notification is subscribed.
      SetBatteryStatusInfo(await this.Cycom.BatteryStatusNotification.ReadBatteryStatusAsync());
      Cycom.BatteryStatusNotification.BatteryStatusNotificated += this.OnBatteryChanged;
    }

    /// <summary>
    /// BLE接続ステータスの表示を行う。
    /// </summary>
    private void SetConnectionStatusInfo()
    {
      // Three display states result. Connected shows the connected icon with no spinner. Not
      // connected but IsConnect true shows Searching with the spinner. Otherwise the screen shows
      // Disconnected with no spinner.
      if (this.Cycom.GetConnectionStatus() == DEVICE_STATUS.CONNECTED)
      {
        DeviceStatusImage = "p0511_icon.png";
        DeviceStatus = AppResources.Connected;
        IsVisibleIndicator = false;
      }
      else
      {
        DeviceStatusImage = "p0513_icon.png";
        DeviceStatus = Cycom.IsConnect ? AppResources.Searching : AppResources.Disconnected;
        IsVisibleIndicator = Cycom.IsConnect;
        // When not connected, the battery display is reset from a new BatteryData instead of
        // keeping the last reading.
        SetBatteryStatusInfo(new BatteryData());
      }
    }

    /// <summary>
    /// 接続ステータスの変更。
    /// </summary>
    public void ChangeConnectionStateCycleComputer(object sender, CycleComputerEventArgs e)
    {
      // The event arguments are ignored; the status is read again from the device.
      SetConnectionStatusInfo();
    }

    /// <summary>
    /// バッテリー残量表示を行う。
    /// </summary>
    private void SetBatteryStatusInfo(BatteryData batteryData)
    {
      // Battery notifications may arrive off the UI thread, so the bound properties are set on the
      // main thread.
      Xamarin.Forms.Device.BeginInvokeOnMainThread(()=> {
        Battery = batteryData.BatteryLevel;
        IsCharge = batteryData.Charging;
      });
    }

    /// <summary>
    /// 充電状態の変更
    /// </summary>
    public void OnBatteryChanged(object sender, BatteryNotifiedEventArgs e)
    {
      SetBatteryStatusInfo(e.BatteryData);
    }
  }
}
