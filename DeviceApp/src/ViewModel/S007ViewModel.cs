/*
 * Drives a maintenance screen for a left and a right pedalling sensor that shows one side at a
 * time. The constructor reads each present sensor's maintenance info once and shows the left side
 * if it exists, otherwise the right, filling the display properties through UpdateValue. The tap
 * commands switch sides only when both sensors exist, and UpdateContent redraws the shown side
 * from the stored info. IsLeftTapped and IsRightTapped record the shown side, with at most one of
 * them true, and the background colours follow them. The copy command puts both sides' raw data on
 * the clipboard, whichever side is shown.
 */
using System;
using System.Windows.Input;
using Plugin.Clipboard;
using DeviceApp.Resource;
using CacheDataProvider;
using DeviceApp.Model.PMS;
using DeviceApp.Common;
using DeviceApp.View;
using DeviceApp.View.Controls;
using DeviceApp.Model.Common;

namespace DeviceApp.ViewModel
{
    public class S007ViewModel : System.ComponentModel.INotifyPropertyChanged
    {
        CacheDataProvider.Table.PedallingMonitorSensor PMS { get; }
        PedallingMonitorSensor LeftPMS { get; }
        PedallingMonitorSensor RightPMS { get; }
        MaintenanceInfo LeftInfo { get; }
        MaintenanceInfo RightInfo { get; }
        /// <summary>
        /// Once a DFU check finds no maintenance info, the flag stays true and that sensor is not
        /// queried again.
        /// </summary>
        bool IsLeftDFUModeFlag { get; set; } = false;
        bool IsRightDFUModeFlag { get; set; } = false;

        /// <summary>
        /// These are ARGB hex strings: color020 marks the shown side, color003 the other side when
        /// both exist, and transparent a side with no sensor.
        /// </summary>
        string color003 { get; } = "#fff0f0f0";
        string color020 { get; } = "#4dd81040";
        string transparent { get; } = "#00ffffff";

        string leftBgColor;
        /// <summary>
        /// Like the other display properties, this setter raises PropertyChanged only when the
        /// value differs, so assigning the same value again does not refresh the view.
        /// </summary>
        public string LeftBgColor
        {
            get => leftBgColor;
            set
            {
                if (leftBgColor != value)
                {
                    leftBgColor = value;
                    OnRaisePropertyChanged("LeftBgColor");
                }
            }
        }

        string rightBgColor;
        public string RightBgColor
        {
            get => rightBgColor;
            set
            {
                if (rightBgColor != value)
                {
                    rightBgColor = value;
                    OnRaisePropertyChanged("RightBgColor");
                }
            }
        }

        string textArea;
        public string TextArea
        {
            get { return textArea; }
            set
            {
                if (textArea != value)
                {
                    textArea = value;
                    OnRaisePropertyChanged("TextArea");
                }
            }
        }

        string textAreaColor;
        public string TextAreaColor
        {
            get { return textAreaColor; }
            set
            {
                if (textAreaColor != value)
                {
                    textAreaColor = value;
                    OnRaisePropertyChanged("TextAreaColor");
                }
            }
        }

        string dateTime;
        public string DateTime
        {
            get { return dateTime; }
            set
            {
                if (dateTime != value)
                {
                    dateTime = value;
                    OnRaisePropertyChanged("DateTime");
                }
            }
        }

        string batteryStatus;
        public string BatteryStatus
        {
            get { return batteryStatus; }
            set
            {
                if (batteryStatus != value)
                {
                    batteryStatus = value;
                    OnRaisePropertyChanged("BatteryStatus");
                }
            }
        }

        string batteryStateColor;
        public string BatteryStateColor
        {
            get { return batteryStateColor; }
            set
            {
                if (batteryStateColor != value)
                {
                    batteryStateColor = value;
                    OnRaisePropertyChanged("BatteryStateColor");
                }
            }
        }

        CustomLabel.FONT_STYLE batteryStateStyle;
        public CustomLabel.FONT_STYLE BatteryStateStyle
        {
            get { return batteryStateStyle; }
            set
            {
                if (batteryStateStyle != value)
                {
                    batteryStateStyle = value;
                    OnRaisePropertyChanged("BatteryStateStyle");
                }
            }
        }

        string batteryRunTime;
        public string BatteryRunTime
        {
            get { return batteryRunTime; }
            set
            {
                if (batteryRunTime != value)
                {
                    batteryRunTime = value;
                    OnRaisePropertyChanged("BatteryRunTime");
                }
            }
        }

        string isCalibrate;
        public string IsCalibrate
        {
            get { return isCalibrate; }
            set
            {
                if (isCalibrate != value)
                {
                    isCalibrate = value;
                    OnRaisePropertyChanged("IsCalibrate");
                }
            }
        }

        string isCalibratedColor;
        public string IsCalibratedColor
        {
            get { return isCalibratedColor; }
            set
            {
                if (isCalibratedColor != value)
                {
                    isCalibratedColor = value;
                    OnRaisePropertyChanged("IsCalibratedColor");
                }
            }
        }

        CustomLabel.FONT_STYLE isCalibratedStyle;
        public CustomLabel.FONT_STYLE IsCalibratedStyle
        {
            get { return isCalibratedStyle; }
            set
            {
                if (isCalibratedStyle != value)
                {
                    isCalibratedStyle = value;
                    OnRaisePropertyChanged("IsCalibratedStyle");
                }
            }
        }

        string totalTime;
        public string TotalTime
        {
            get { return totalTime; }
            set
            {
                if (totalTime != value)
                {
                    totalTime = value;
                    OnRaisePropertyChanged("TotalTime");
                }
            }
        }

        /// <summary>
        /// Exactly one of these is true when at least one sensor exists, and both are false when
        /// neither does.
        /// </summary>
        bool IsLeftTapped { get; set; }
        bool IsRightTapped { get; set; }
        string Text002Color { get; set; } = "#ff505050";
        string Red { get; set; } = "#ffff0000";

        // コマンド定義
        public ICommand DeviceLeftCommand { set; get; }
        public ICommand DeviceRightCommand { set; get; }
        public ICommand InfoCopyCommand { set; get; }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Listeners get the exact string passed here, so it must match the bound property's name.
        /// </summary>
        protected void OnRaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        public S007ViewModel(PedallingMonitorSensor leftPMS, PedallingMonitorSensor rightPMS)
        {
            // The as cast yields null when the stored value is not that table type; the dictionary
            // indexer throws KeyNotFoundException if the key is absent.
            PMS = Xamarin.Forms.Application.Current.Properties[PropertiesKey.ConfigurationTargetPMS] as CacheDataProvider.Table.PedallingMonitorSensor;
            LeftPMS = leftPMS;
            RightPMS = rightPMS;

            // With both sensors the left is shown first, with the left at color020 and the right
            // at color003. With only the right, the right gets color020 and the left stays
            // transparent.
            if (LeftPMS != null)
            {   // 左が選択されている状態
                LeftBgColor = color020;
                RightBgColor = RightPMS != null ? color003 : transparent;
            }
            else
            {   // 右が選択されている状態
                LeftBgColor = transparent;
                RightBgColor = RightPMS != null ? color020 : transparent;
            }

            if (LeftPMS != null)
            {   // 左が選択されている状態
                IsLeftTapped = true;
                IsRightTapped = false;
            }
            else
            {
                IsLeftTapped = false;
                IsRightTapped = RightPMS != null;
            }

            // 左センサのメンテナンス情報を読み込む
            if (LeftPMS != null)
            {
                LeftInfo = LeftPMS.GetMaintenanceInfo();
                UpdateValue(LeftInfo, IsLeftDFUMode(LeftPMS));
            }

            // 右センサのメンテナンス情報を読み込む
            if (RightPMS != null)
            {
                // The right info is read even when the left is shown, so a later switch to the
                // right and the copy command can use it without another read.
                RightInfo = RightPMS.GetMaintenanceInfo();

                // The right side is drawn here only when there is no left sensor.
                if (LeftPMS == null)
                {
                    UpdateValue(RightInfo, IsRightDFUMode(RightPMS));
                }
            }

            // 左右とも表示情報が無い場合は空文字をセット(プロパティ変更通知を確実に起こさせるため)
            CheckNullString();

            // コマンド定義
            DeviceLeftCommand = new Xamarin.Forms.Command(() => DeviceLeft_Tapped());
            DeviceRightCommand = new Xamarin.Forms.Command(() => DeviceRight_Tapped());
            InfoCopyCommand = new Xamarin.Forms.Command(() => InfoCopy_Tapped());
        }

        void DeviceLeft_Tapped()
        {
            // Acts only when the right side is shown and both sensors exist. Swapping color003 and
            // color020 on each side moves the highlight, e.g. left color003 and right color020
            // become left color020 and right color003.
            if (IsLeftTapped == false && IsRightTapped == true && LeftPMS != null && RightPMS != null)
            {
                LeftBgColor = LeftBgColor == color003 ? color020 : color003;
                RightBgColor = RightBgColor == color003 ? color020 : color003;

                UpdateLeft();

                IsLeftTapped = !IsLeftTapped;
                IsRightTapped = !IsRightTapped;
            }
        }

        /// <summary>
        /// Redraws from the LeftInfo read in the constructor; only the DFU check may query the
        /// sensor again.
        /// </summary>
        void UpdateLeft()
        {
            UpdateValue(LeftInfo, IsLeftDFUMode(LeftPMS));
            CheckNullString();
        }

        void DeviceRight_Tapped()
        {
            // Mirrors DeviceLeft_Tapped and acts only when the left side is shown and both sensors
            // exist.
            if (IsLeftTapped == true && IsRightTapped == false && LeftPMS != null && RightPMS != null)
            {
                LeftBgColor = LeftBgColor == color003 ? color020 : color003;
                RightBgColor = RightBgColor == color003 ? color020 : color003;

                UpdateRight();

                IsLeftTapped = !IsLeftTapped;
                IsRightTapped = !IsRightTapped;
            }
        }

        void UpdateRight()
        {
            UpdateValue(RightInfo, IsRightDFUMode(RightPMS));
            CheckNullString();
        }

        /// <summary>
        /// The text starts with the local time, written with month and day without leading zeros
        /// and a 24-hour clock, then a blank line, then each present side's raw data.
        /// </summary>
        void InfoCopy_Tapped()
        {
            // 表示中の情報をクリップボードにコピー
            string strText = $"{System.DateTime.Now.ToString("yyyy/M/d HH:mm")}{System.Environment.NewLine}{System.Environment.NewLine}";

            if (LeftInfo != null)
            {
                strText += LeftInfo.RawData.ToString();
            }

            if (RightInfo != null)
            {
                if (LeftInfo != null)
                {
                    // A blank line separates the two sides only when both are present.
                    strText += System.Environment.NewLine + System.Environment.NewLine;
                }

                strText += RightInfo.RawData.ToString();
            }

            CrossClipboard.Current.SetText(strText);
        }

        /// <summary>
        /// A null info blanks every field and colours them grey, except that in DFU mode the DFU
        /// text shows in red.
        /// </summary>
        void UpdateValue(MaintenanceInfo info, bool isDFUMode)
        {
            if (info == null)
            {   // 未取得時は空文字を表示しておく
                TextArea = isDFUMode ? AppResources.S007DFUMode : "";
                TextAreaColor = isDFUMode ? Red : Text002Color;
                DateTime = "";
                BatteryStatus = "";
                BatteryStateColor = Text002Color;
                BatteryStateStyle = CustomLabel.FONT_STYLE.Regular;
                BatteryRunTime = "";
                IsCalibrate = "";
                IsCalibratedColor = Text002Color;
                IsCalibratedStyle = CustomLabel.FONT_STYLE.Regular;
                TotalTime = "";

                return;
            }

            TextArea = GetMessage(info, isDFUMode);
            DateTime = string.Format("{0} {1}", AppResources.S007GetDateTime, MetricsConverter.ConvertDateTime(info.UpdateDateTime));
            // The enum member name is shown as is.
            BatteryStatus = info.BatteryState.ToString();
            // Only CRITICAL and LOW are highlighted. The summary colour below compares against
            // Red, so these assignments must come first.
            if (info.BatteryState == BATTERY_STATUS.CRITICAL || info.BatteryState == BATTERY_STATUS.LOW)
            {
                BatteryStateColor = Red;
                BatteryStateStyle = CustomLabel.FONT_STYLE.Bold;
            }
            else
            {
                BatteryStateColor = Text002Color;
                BatteryStateStyle = CustomLabel.FONT_STYLE.Regular;
            }
            // Divides by 3600 and shows one decimal, e.g. 5400 gives "1.5 hour".
            float fValue = info.BatteryRunningTime / 3600f;
            BatteryRunTime = fValue.ToString("F1") + " hour";

            // power meterで片方の取得値ならキャリブレーションステータス非対応を表示
            if (LeftPMS != null && RightPMS == null && LeftPMS.PMSModel == PMS_MODEL.PW530)
            {
                // This uses the same condition as GetMessage, so a lone left PW530 neither shows a
                // calibration state nor gets a calibration message.
                IsCalibrate = AppResources.NotSupported;
                IsCalibratedColor = Text002Color;
                IsCalibratedStyle = CustomLabel.FONT_STYLE.Regular;
            }
            else
            {
                if (isDFUMode)
                {
                    // In DFU mode the calibration text is empty, and CheckNullString later turns
                    // it into " ", but its colour and style still follow MagnetCalibrated.
                    IsCalibrate = string.Empty;
                }
                else if (info.MagnetCalibrated)
                {
                    IsCalibrate = AppResources.S007MagnetCalibrated;
                }
                else
                {
                    IsCalibrate = AppResources.S007NotMagnetCalibrated;
                }
                IsCalibratedColor = info.MagnetCalibrated ? Text002Color : Red;
                IsCalibratedStyle = info.MagnetCalibrated ? CustomLabel.FONT_STYLE.Regular : CustomLabel.FONT_STYLE.Bold;
            }

            fValue = info.TotalRunningTime / 3600f;
            // Uses the same scaling as the battery run time.
            TotalTime = fValue.ToString("F1") + " hour";

            // Any red field or DFU mode turns the summary red; for example, a LOW battery alone
            // makes it red.
            if (BatteryStateColor == Red || IsCalibratedColor == Red || isDFUMode)
            {
                TextAreaColor = Red;
            }
            else
            {
                TextAreaColor = Text002Color;
            }
        }

        /// <summary>
        /// Builds the summary from up to two lines, battery first and then calibration, joined by
        /// newlines. DFU mode returns only the DFU text, and when neither problem applies the
        /// no-problem text is returned.
        /// </summary>
        string GetMessage(MaintenanceInfo info, bool isDFUMode)
        {
            string strMessage = "";

            // DFU Modeの場合は無視
            if (isDFUMode)
            {
                strMessage = AppResources.S007DFUMode;
                return strMessage;
            }

            if (info?.BatteryState != null)
            {
                switch (info.BatteryState)
                {
                    case BATTERY_STATUS.CRITICAL:
                    case BATTERY_STATUS.LOW:
                        if (strMessage.Length > 0)
                        {
                            strMessage += System.Environment.NewLine;
                        }
                        strMessage += AppResources.S007MessageBattery;
                        break;
                    default:
                        break;
                }
            }

            // power meterで片方の取得値ならキャリブレーションメッセージは表示しない
            if (LeftPMS == null || RightPMS != null || LeftPMS.PMSModel != PMS_MODEL.PW530)
            {
                // Info is never null when UpdateValue calls this, because UpdateValue returns
                // early on null.
                if (info != null && info.MagnetCalibrated == false)
                {
                    if (strMessage.Length > 0)
                    {
                        strMessage += System.Environment.NewLine;
                    }
                    strMessage += AppResources.S007MessageCalibration;
                }
            }

            // どちらにも存在しない場合は問題無し
            if (strMessage.Length == 0)
            {
                strMessage += AppResources.S007MessageNoProblem;
            }

            return strMessage;
        }

        /// <summary>
        /// The sensor is only queried while the flag is false and its status is CONNECTED. If
        /// GetMaintenanceInfo(true) returns null, the side is treated as in DFU mode from then on.
        /// </summary>
        bool IsLeftDFUMode(PedallingMonitorSensor sensor)
        {
            // 左センサのメンテナンス情報を読み込む
            if (IsLeftDFUModeFlag == false && sensor.GetConnectionStatus() == DEVICE_STATUS.CONNECTED)
            {
                // メンテナンス情報がNullではないかを判定し、NullならスキャンしているデバイスがDFUModeだと判断
                IsLeftDFUModeFlag = (sensor.GetMaintenanceInfo(true) == null);
            }

            return IsLeftDFUModeFlag;
        }

        /// <summary>
        /// Follows the same rule as IsLeftDFUMode, with its own flag for the right sensor.
        /// </summary>
        bool IsRightDFUMode(PedallingMonitorSensor sensor)
        {
            // 右センサのメンテナンス情報を読み込む
            if (IsRightDFUModeFlag == false && sensor.GetConnectionStatus() == DEVICE_STATUS.CONNECTED)
            {
                // メンテナンス情報がNullではないかを判定し、NullならスキャンしているデバイスがDFUModeだと判断
                IsRightDFUModeFlag = (sensor.GetMaintenanceInfo(true) == null);
            }

            return IsRightDFUModeFlag;
        }

        /// <summary>
        /// Redraws the side that is shown; with no sensors neither flag is true and nothing
        /// happens.
        /// </summary>
        public void UpdateContent()
        {
            if (IsLeftTapped)
            {
                UpdateLeft();
            }
            else if (IsRightTapped)
            {
                UpdateRight();
            }
        }

        /// <summary>
        /// Setters skip equal values, so leaving " " here makes the next "" from UpdateValue a real
        /// change that raises a notification. Only the text fields are covered; colours and styles
        /// are not.
        /// </summary>
        void CheckNullString()
        {
            if (string.IsNullOrEmpty(TextArea))
            {
                TextArea = " ";
            }

            if (string.IsNullOrEmpty(DateTime))
            {
                DateTime = " ";
            }

            if (string.IsNullOrEmpty(BatteryStatus))
            {
                BatteryStatus = " ";
            }

            if (string.IsNullOrEmpty(BatteryRunTime))
            {
                BatteryRunTime = " ";
            }

            if (string.IsNullOrEmpty(IsCalibrate))
            {
                IsCalibrate = " ";
            }

            if (string.IsNullOrEmpty(TotalTime))
            {
                TotalTime = " ";
            }
        }
    }
}
