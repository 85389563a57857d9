/*
 * Backs a cycle computer's logging settings screen: auto lap, sprint, message, sound, auto pause,
 * logging interval and reminder. The constructor reads the log config and the unit system from the
 * cycle computer stored in the application properties. It then builds the picker lists and copies
 * the switch states straight into backing fields. OnAttachView runs Refresh, which turns the
 * stored metric values into display strings, using yards, miles or mph when the unit type is not
 * SI. Switch setters and picker callbacks write the chosen value into logConfig.Value and push it
 * with SyncToCycleComputerAsync. Switch writes are skipped until isInitialized is set after the
 * first Refresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using System.Windows.Input;
using Rg.Plugins.Popup.Services;
using DeviceApp.View;

using DeviceApp.Common;
using DeviceApp.Resource;
using DeviceApp.Model.CycleComputer;

namespace DeviceApp.ViewModel
{
    /// <summary>
    /// Exposes each setting as a string or bool property that raises change notification only when
    /// the value differs. Assigning an unchanged value therefore neither notifies the view nor runs
    /// the matching _Toggled handler.
    /// </summary>
    public class C053ViewModel : NotifyPropertyChangedBase
    {
        /// <summary>
        /// OnAttachView～OnDetachViewまでの間のフラグ
        /// </summary>
        /// <remarks>初期化タスクの実行中にPageが閉じられる場合の不必要な初期化を回避するため</remarks>
        private bool isActive = false;

        /// <summary>
        /// 全項目初期化済みフラグ
        /// </summary>
        private bool isInitialized = false;

        /// <summary>
        /// SIフラグ
        /// </summary>
        private readonly bool isSI;

        /// <summary>
        /// ログ設定 *SI
        /// </summary>
        private DeviceApp.Model.CycleComputer.Config.System.LogConfig logConfig;

        /// <summary>
        /// スプリントモードのOKキャンセルフラグ
        /// </summary>
        private bool isCanceledSprint = false;

        /// <summary>
        /// Auto Lap Trigger Area 単位
        /// </summary>
        public string TriggerAreaLocationUnit
        {
            get { return triggerAreaLocationUnit; }
            set
            {
                // The equality check keeps a repeated assignment from raising PropertyChanged; the
                // other properties follow the same pattern.
                if (value != triggerAreaLocationUnit)
                {
                    triggerAreaLocationUnit = value;
                    OnPropertyChanged("TriggerAreaLocationUnit");
                }
            }
        }
        /// <summary>
        /// Auto Lap Trigger リスト
        /// </summary>
        private readonly IList<string> AutoLapTypePickerList;
        /// <summary>
        /// Auto Lap Trigger Area リスト *mm/yd
        /// </summary>
        private readonly IList<string> TriggerAreaLocationPickerListWithUnit;
        /// <summary>
        /// Auto Lap Trigger Area リスト
        /// </summary>
        private readonly IList<string> TriggerAreaLocationPickerListWithoutUnit;
        /// <summary>
        /// Auto-Lap Interval リスト *km/mile
        /// </summary>
        private readonly IList<string> IntervalDistancePickerListWithUnit;
        /// <summary>
        /// Auto-Lap Interval リスト
        /// </summary>
        private readonly IList<string> IntervalDistancePickerListWithoutUnit;
        /// <summary>
        /// Auto-Lap Interval 時間用 時間 リスト
        /// </summary>
        private readonly IList<string> HourPickerList;
        /// <summary>
        /// Auto-Lap Interval 時間用 分 リスト
        /// </summary>
        private readonly IList<string> MinPickerList;
        /// <summary>
        /// Auto-Lap Interval 時間用 秒 リスト
        /// </summary>
        private readonly IList<string> SecPickerList;
        /// <summary>
        /// Trigger Threshold リスト *km/h, mph
        /// </summary>
        private readonly IList<string> AutoPauseThresholdPickerListWithUnit;
        /// <summary>
        /// Trigger Threshold リスト
        /// </summary>
        private readonly IList<string> AutoPauseThresholdPickerListWithoutUnit;
        /// <summary>
        /// Logging Interval リスト
        /// </summary>
        private readonly IList<string> LoggingIntervalPickerList;
        /// <summary>
        /// Reminder Interval リスト
        /// </summary>
        private readonly IList<string> ReminderIntervalPickerList;
        /// <summary>
        /// Autoラップ時間最小
        /// </summary>
        private double AutoLapMinTotalSeconds
        {
            get
            {
                // 10 seconds. IntervalTime_TappedAsync passes this to the time picker as the lower
                // bound and also drops any chosen total below it.
                return new TimeSpan(0, 0, 10).TotalSeconds;
            }
        }
        /// <summary>
        /// Autoラップ時間最大
        /// </summary>
        private double AutoLapMaxTotalSeconds
        {
            get
            {
                // 23:59:50, that is 86390 seconds, the largest total the time picker callback
                // accepts.
                return new TimeSpan(23, 59, 50).TotalSeconds;
            }
        }

        /// <summary>
        /// Unit label for the interval distance: kilometres under SI, miles otherwise. It is set
        /// once in the constructor.
        /// </summary>
        public string IntervalDistanceUnit
        {
            get { return intervalDistanceUnit; }
            set
            {
                if (value != intervalDistanceUnit)
                {
                    intervalDistanceUnit = value;
                    OnPropertyChanged("IntervalDistanceUnit");
                }
            }
        }

        /// <summary>
        /// Unit label for the auto pause threshold: km/h under SI, mph otherwise.
        /// </summary>
        public string AutoPauseThresholdUnit
        {
            get { return autoPauseThresholdUnit; }
            set
            {
                if (value != autoPauseThresholdUnit)
                {
                    autoPauseThresholdUnit = value;
                    OnPropertyChanged("AutoPauseThresholdUnit");
                }
            }
        }

        /// <summary>
        /// These labels are set in the constructor before the picker lists are built, because
        /// MakeRange receives them to make the entries that carry a unit.
        /// </summary>
        private string triggerAreaLocationUnit;
        private string intervalDistanceUnit;
        private string autoPauseThresholdUnit;

        /// <summary>
        /// A new value notifies the view first and then calls AutoLap_Toggled. That handler writes
        /// to the device only once isInitialized is set.
        /// </summary>
        public bool AutoLap
        {
            get { return autoLap; }
            set
            {
                if (autoLap != value)
                {
                    autoLap = value;
                    OnPropertyChanged("AutoLap");
                    AutoLap_Toggled(value);
                }
            }
        }
        private bool autoLap;

        public string AutoLapType
        {
            get {
                return autoLapType;
            }
            set {
                if (autoLapType != value)
                {
                    autoLapType = value;
                    OnPropertyChanged("AutoLapType");
                }
            }
        }
        private string autoLapType;
        
        /// <summary>
        /// Turning this off is refused when IsLapTypePointAllOff finds the other two point switches
        /// off in logConfig. The field is then restored and PropertyChanged is still raised, so a
        /// bound switch snaps back to on. No write is made in that case.
        /// </summary>
        public bool AutoLapPoint
        {
            get {
                return autoLapPoint;
            }
            set {
                if (autoLapPoint != value)
                {
                    autoLapPoint = value;
                    if (IsLapTypePointAllOff(PointType.Lap, value))
                    {
                        autoLapPoint = !value;
                        OnPropertyChanged("AutoLapPoint");
                        return;
                    }
                    OnPropertyChanged("AutoLapPoint");
                    AutoLapPoint_Toggled(value);
                }
            }
        }
        private bool autoLapPoint;

        /// <summary>
        /// Uses the same guard as AutoLapPoint, checked with PointType.Logging, which tests
        /// AutoLapPoint and AutoLapUserPoint.
        /// </summary>
        public bool AutoLapStartPoint
        {
            get {
                return autoLapStartPoint;
            }
            set {
                if (autoLapStartPoint != value)
                {
                    autoLapStartPoint = value;
                    if (IsLapTypePointAllOff(PointType.Logging, value))
                    {
                        autoLapStartPoint = !value;
                        OnPropertyChanged("AutoLapStartPoint");
                        return;
                    }
                    OnPropertyChanged("AutoLapStartPoint");
                    AutoLapStartPoint_Toggled(value);
                }
            }
        }
        private bool autoLapStartPoint;

        /// <summary>
        /// Uses the same guard, checked with PointType.User, which tests AutoLapPoint and
        /// AutoLapStartPoint.
        /// </summary>
        public bool AutoLapUserPoint
        {
            get {
                return autoLapUserPoint;
            }
            set {
                if (autoLapUserPoint != value)
                {
                    autoLapUserPoint = value;
                    if (IsLapTypePointAllOff(PointType.User, value))
                    {
                        autoLapUserPoint = !value;
                        OnPropertyChanged("AutoLapUserPoint");
                        return;
                    }
                    OnPropertyChanged("AutoLapUserPoint");
                    AutoLapUserPoint_Toggled(value);
                }
            }
        }
        private bool autoLapUserPoint;

        /// <summary>
        /// Display text without a unit. The numeric value is kept in triggerAreaLocationValue.
        /// </summary>
        public string TriggerAreaLocation
        {
            get { return triggerAreaLocation; }
            set
            {
                if (triggerAreaLocation != value)
                {
                    triggerAreaLocation = value;
                    OnPropertyChanged("TriggerAreaLocation");
                }
            }
        }
        // 表示単位の値
        private int triggerAreaLocationValue;
        private string triggerAreaLocation;

        /// <summary>
        /// Display text in F1 form, for example "6.2", so it can be matched against the unitless
        /// picker list.
        /// </summary>
        public string IntervalDistance
        {
            get { return intervalDistance; }
            set {
                if (intervalDistance != value)
                {
                    intervalDistance = value;
                    OnPropertyChanged("IntervalDistance");
                }
            }
        }
        // 表示単位の値
        private double intervalDistanceValue;
        private string intervalDistance;

        /// <summary>
        /// Shown in h:mm:ss form. IntervalTime_TappedAsync splits this text on ':' to find the
        /// three picker indices.
        /// </summary>
        public string IntervalTime
        {
            get { return intervalTime; }
            set {
                if (intervalTime != value)
                {
                    intervalTime = value;
                    OnPropertyChanged("IntervalTime");
                }
            }
        }
        private string intervalTime;

        /// <summary>
        /// Custom TimeSpan format: hours without padding, then minutes and seconds with two digits
        /// and escaped colons. For example, 125 seconds becomes "0:02:05".
        /// </summary>
        private readonly string IntervalTimeString = @"h\:mm\:ss";

        /// <summary>
        /// A change runs Sprint_Toggled, which may ask for confirmation and can set this property
        /// back.
        /// </summary>
        public bool Sprint {
            get { return sprint; }
            set {
                if (sprint != value)
                {
                    sprint = value;
                    OnPropertyChanged("Sprint");
                    Sprint_Toggled(value);
                }
            }
        }
        private bool sprint;

        public bool Message
        {
            get { return message; }
            set
            {
                if (message != value)
                {
                    message = value;
                    OnPropertyChanged("Message");
                    Message_Toggled(value);
                }
            }
        }
        private bool message;

        public bool Sound
        {
            get { return sound; }
            set
            {
                if (sound != value)
                {
                    sound = value;
                    OnPropertyChanged("Sound");
                    Sound_Toggled(value);
                }
            }
        }
        private bool sound;

        /// <summary>
        /// Besides notifying, a change goes through AutoPause_Toggled, which also shows or hides
        /// the threshold row.
        /// </summary>
        public bool AutoPause
        {
            get { return autoPause; }
            set
            {
                if (autoPause != value)
                {
                    autoPause = value;
                    OnPropertyChanged("AutoPause");
                    AutoPause_Toggled(value);
                }
            }
        }
        private bool autoPause;

        /// <summary>
        /// Holds the threshold as F1 text in the display unit. TriggerThreshold_TappedAsync looks
        /// this text up in AutoPauseThresholdPickerListWithoutUnit, so text in any other format
        /// gives index -1.
        /// </summary>
        public string AutoPauseThreshold
        {
            get { return autoPauseThreshold; }
            set
            {
                if (autoPauseThreshold != value)
                {
                    autoPauseThreshold = value;
                    OnPropertyChanged("AutoPauseThreshold");
                }
            }
        }
        private string autoPauseThreshold;

        /// <summary>
        /// Holds either the localised Auto text or the number of seconds. The unit label is kept
        /// apart in LoggingIntervalUnit.
        /// </summary>
        public string LoggingInterval
        {
            get { return loggingInterval; }
            set {
                if (loggingInterval != value)
                {
                    loggingInterval = value;
                    OnPropertyChanged("LoggingInterval");
                }
            }
        }
        private string loggingInterval;

        /// <summary>
        /// ログ記録間隔のほうは表記が不揃いなので単位を別途用意しておく
        /// </summary>
        public string LoggingIntervalUnit
        {
            get { return loggingIntervalUnit; }
            set
            {
                if (loggingIntervalUnit != value)
                {
                    loggingIntervalUnit = value;
                    OnPropertyChanged("LoggingIntervalUnit");
                }
            }
        }
        private string loggingIntervalUnit;

        /// <summary>
        /// ログ記録間隔リスト
        /// </summary>
        private readonly IList<string> LoggingIntervalPickerListWithoutUnit = new List<string>() { AppResources.Auto, "1", "3", "5", "10" };

        /// <summary>
        /// A change runs Reminder_Toggled, which also shows or hides the interval row.
        /// </summary>
        public bool Reminder
        {
            get { return reminder; }
            set
            {
                if (reminder != value)
                {
                    reminder = value;
                    OnPropertyChanged("Reminder");
                    Reminder_Toggled(value);
                }
            }
        }
        private bool reminder;

        /// <summary>
        /// Holds "1" for the 60 second setting, which is shown in minutes, and the number of
        /// seconds otherwise. This matches the entries of ReminderIntervalPickerListWithoutUnit.
        /// </summary>
        public string ReminderInterval
        {
            get { return reminderInterval; }
            set
            {
                if (reminderInterval != value)
                {
                    reminderInterval = value;
                    OnPropertyChanged("ReminderInterval");
                }
            }
        }
        private string reminderInterval;

        /// <summary>
        /// リマインダー間隔のほうは表記が不揃いなので単位を別途用意しておく
        /// </summary>
        public string ReminderIntervalUnit
        {
            get { return reminderIntervalUnit; }
            set
            {
                if (reminderIntervalUnit != value)
                {
                    reminderIntervalUnit = value;
                    OnPropertyChanged("ReminderIntervalUnit");
                }
            }
        }
        private string reminderIntervalUnit;

        /// <summary>
        /// リマインダー間隔リスト
        /// </summary>
        private readonly IList<string> ReminderIntervalPickerListWithoutUnit = new List<string>() { "10", "30", "1" };

        /// <summary>
        /// トリガータイプ Point
        /// </summary>
        public bool LapTypePoint
        {
            // SetAutoLapType sets exactly one of LapTypePoint, LapTypeDistance and LapTypeTime to
            // true. AutoLap_Toggled sets only the flag of the stored type to the switch state.
            get { return lapTypePoint; }
            set {
                if (lapTypePoint != value)
                {
                    lapTypePoint = value;
                    OnPropertyChanged("LapTypePoint");
                }
            }
        }
        private bool lapTypePoint;

        /// <summary>
        /// トリガータイプ Distance
        /// </summary>
        public bool LapTypeDistance
        {
            get { return lapTypeDistance; }
            set {
                if (lapTypeDistance != value)
                {
                    lapTypeDistance = value;
                    OnPropertyChanged("LapTypeDistance");
                }
            }
        }
        private bool lapTypeDistance;

        /// <summary>
        /// トリガータイプ Time
        /// </summary>
        public bool LapTypeTime
        {
            get { return lapTypeTime; }
            set {
                if (lapTypeTime != value)
                {
                    lapTypeTime = value;
                    OnPropertyChanged("LapTypeTime");
                }
            }
        }
        private bool lapTypeTime;

        /// <summary>
        /// Auto-Pause Threshold表示設定
        /// </summary>
        public bool AutoPauseVisible
        {
            // Follows logConfig.Value.AutoPause. It is set in the constructor and on each
            // AutoPause toggle after initialization.
            get { return autoPauseVisible; }
            set {
                if (autoPauseVisible != value)
                {
                    autoPauseVisible = value;
                    OnPropertyChanged("AutoPauseVisible");
                }
            }
        }
        private bool autoPauseVisible;

        /// <summary>
        /// リマインダー間隔表示設定
        /// </summary>
        public bool ReminderIntervalVisible
        {
            // Follows logConfig.Value.Reminder in the same way as AutoPauseVisible.
            get { return reminderIntervalVisible; }
            set {
                if (reminderIntervalVisible != value)
                {
                    reminderIntervalVisible = value;
                    OnPropertyChanged("ReminderIntervalVisible");
                }
            }
        }
        private bool reminderIntervalVisible;

        /// <summary>
        /// Auto Lap Trigger コマンド
        /// </summary>
        public ICommand AutoLapTriggerCommand { get; }
        /// <summary>
        /// Auto Lap Trigger Area リストコマンド
        /// </summary>
        public ICommand TriggerAreaLocationCommand { get; }
        /// <summary>
        /// 自動ラップ距離コマンド
        /// </summary>
        public ICommand IntervalDistanceCommand { get; }
        /// <summary>
        /// 自動ラップ時間コマンド
        /// </summary>
        public ICommand IntervalTimeCommand { get; }
        /// <summary>
        /// Auto-Pause Threshold リストコマンド
        /// </summary>
        public ICommand TriggerThresholdCommand { get; }
        /// <summary>
        /// ログ記録間隔リストコマンド
        /// </summary>
        public ICommand LoggingIntervalCommand { get; }
        /// <summary>
        /// リマインダー間隔リストコマンド
        /// </summary>
        public ICommand ReminderIntervalCommand { get; }
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public C053ViewModel()
        {
            // A CycleComputer must be stored under PropertiesKey.ConfigurationTargetCycleComputer
            // before the page is created. The as cast yields null for any other type, and the next
            // line dereferences the result.
            var systemConfig = Xamarin.Forms.Application.Current.Properties[PropertiesKey.ConfigurationTargetCycleComputer] as CycleComputer;
            // ログ設定の取得
            logConfig = systemConfig.CreateLogConfig();
            // システム設定1での単位設定を取得
            var config = systemConfig.CreateSystemConfig1();
            // The unit system is read once here. Every conversion in this instance branches on
            // isSI.
            isSI = config.Value.UnitType == CacheDataProvider.UNIT_TYPE.SI;
            // 各表示単位を取得
            if (isSI)
            {
                TriggerAreaLocationUnit = AppResources.MeterUnit;
                IntervalDistanceUnit = AppResources.KilometerUnit;
                AutoPauseThresholdUnit = AppResources.KilometerPerHourUnit;
            }
            else
            {
                TriggerAreaLocationUnit = AppResources.YardUnit;
                IntervalDistanceUnit = AppResources.MileUnit;
                AutoPauseThresholdUnit = AppResources.MilePerHourUnit;
            }

            // Lap Type
            if (logConfig.Value.AutoLap)
            {
                // Lap type flags are set only when auto lap is on, so with auto lap off all three
                // stay false.
                SetAutoLapType(logConfig.Value.AutoLapType);
            }

            AutoPauseVisible = logConfig.Value.AutoPause;
            ReminderIntervalVisible = logConfig.Value.Reminder;

            // Auto Lap Trigger
            AutoLapTypePickerList = CacheDataDefineExtends.ToTextList(EnumUtility.AsEnumerable<CacheDataProvider.AUTO_LAP_TYPE>());

            // Auto Lap Trigger Area
            var (withoutUnit, withUnit) = NumberPickerListMaker.MakeRange((decimal)10, (decimal)100, TriggerAreaLocationUnit, "F0");
            // MakeRange returns a pair of lists, one without and one with the unit text. The tap
            // handlers look up indices in the unitless list and show the other list, so both must
            // stay in the same order.
            TriggerAreaLocationPickerListWithoutUnit = withoutUnit;
            TriggerAreaLocationPickerListWithUnit = withUnit;
            // Auto-Lap Interval
            (withoutUnit, withUnit) = NumberPickerListMaker.MakeRange((decimal)0.1, (decimal)100.0, IntervalDistanceUnit, "F1");
            IntervalDistancePickerListWithoutUnit = withoutUnit;
            IntervalDistancePickerListWithUnit = withUnit;
            // Auto-Lap Interval 時間用
            HourPickerList = NumberPickerListMaker.MakeRange((decimal)0, (decimal)23, "", "F0").Item1;
            // The minute and second lists use a two-digit format string so their entries match the
            // mm and ss parts of IntervalTime.
            MinPickerList = NumberPickerListMaker.MakeRange((decimal)0, (decimal)59, "", "D2").Item1;
            SecPickerList = NumberPickerListMaker.MakeRange((decimal)0, (decimal)59, "", "D2").Item1;
            // Trigger Threshold
            if (!isSI)
            {
                // The non-SI threshold range of 0.6 to 18.6 mph is listed in F1, the same format
                // ConvertToMph produces, so converted values can be found in it.
                var (woUnit, wUnit) = NumberPickerListMaker.MakeRange((decimal)0.6, (decimal)18.6, AutoPauseThresholdUnit, "F1");
                AutoPauseThresholdPickerListWithoutUnit = woUnit;
                AutoPauseThresholdPickerListWithUnit = wUnit;
            }
            else
            {
                var (woUnit, wUnit) = NumberPickerListMaker.MakeRange((decimal)1.0, (decimal)30.0, AutoPauseThresholdUnit, "F1");
                AutoPauseThresholdPickerListWithoutUnit = woUnit;
                AutoPauseThresholdPickerListWithUnit = wUnit;
            }
            // Logging Interval
            LoggingIntervalPickerList = CacheDataDefineExtends.ToTextList(EnumUtility.AsEnumerable<CacheDataProvider.LOG_INTERVAL>());

            // Reminder Interval
            ReminderIntervalPickerList = CacheDataDefineExtends.ToTextList(EnumUtility.AsEnumerable<CacheDataProvider.REMINDER_INTERVAL>());

            #region バインド
            // 各トグルボタン
            autoLap = logConfig.Value.AutoLap;
            // Backing fields are set directly rather than through the properties, so no _Toggled
            // handler runs. Refresh later assigns the same values, which then raise no change.
            autoLapPoint = logConfig.Value.AutoLapPoint;
            autoLapStartPoint = logConfig.Value.AutoLapStartPoint;
            autoLapUserPoint = logConfig.Value.AutoLapUserPoint;
            sprint = logConfig.Value.Sprint;
            message = logConfig.Value.Message;
            sound = logConfig.Value.Sound;
            autoPause = logConfig.Value.AutoPause;
            reminder = logConfig.Value.Reminder;
            #endregion

            // コマンドの作成
            AutoLapTriggerCommand = new Command(async () => await AutoLapTrigger_TappedAsync());
            // Each command wraps an async tap handler that shows a popup. The work continues in
            // the callbacks after the popup completes.
            TriggerAreaLocationCommand = new Command(async () => await TriggerAreaLocation_TappedAsync());
            IntervalDistanceCommand = new Command(async () => await IntervalDistance_TappedAsync());
            IntervalTimeCommand = new Command(async () => await IntervalTime_TappedAsync());
            TriggerThresholdCommand = new Command(async () => await TriggerThreshold_TappedAsync());
            LoggingIntervalCommand = new Command(async () => await LoggingInterval_TappedAsync());
            ReminderIntervalCommand = new Command(async () => await ReminderInterval_TappedAsync());
        }

        /// <summary>
        /// isActive must be true before Refresh runs, since Refresh returns at once otherwise.
        /// isInitialized is set after it, so the setters Refresh calls do not push values back to
        /// the device.
        /// </summary>
        public void OnAttachView()
        {
            isActive = true;
            Refresh();
            isInitialized = true;
        }
        /// <summary>
        /// Clears isActive so a later Refresh does nothing. isInitialized stays true.
        /// </summary>
        public void OnDetachView() {
            isActive = false;
        }

        /// <summary>
        /// 表示項目更新
        /// </summary>
        private void Refresh()
        {
            if (!isActive)
            {
                return;
            }

            // Lap Type
            AutoLap = logConfig.Value.AutoLap;

            // The enum is turned into its display text. The picker shows the same text list.
            AutoLapType = logConfig.Value.AutoLapType.ToText();
            AutoLapPoint = logConfig.Value.AutoLapPoint;
            AutoLapStartPoint = logConfig.Value.AutoLapStartPoint;
            AutoLapUserPoint = logConfig.Value.AutoLapUserPoint;

            // Auto Lap Trigger Area
            triggerAreaLocationValue = logConfig.Value.TriggerAreaLocation;
            // Non-SI shows yards. For example, 30 m becomes 30 × 1.09361 = 32.8, which rounds to
            // 33.
            if (!isSI)
            {	// [mile]の場合は[m]→[yard]に変換
                triggerAreaLocationValue = ConvertToYard(triggerAreaLocationValue);
            }
            TriggerAreaLocation = triggerAreaLocationValue.ToString();
            // Auto-Lap Interval
            // 一旦表示用にF1にして変換
            var srcStr = logConfig.Value.IntervalDistance.ToString("F1");
            // Formatting to F1 and parsing back rounds the stored kilometres to one decimal before
            // any conversion. For example, 10.04 becomes 10.0.
            intervalDistanceValue = double.Parse(srcStr);
            if (!isSI)
            {
                // Example: 10.0 km × 0.621371 = 6.21371, returned as 6.2 miles.
                intervalDistanceValue = ConvertToMile(double.Parse(srcStr));
            }
            IntervalDistance = intervalDistanceValue.ToString("F1");
            // IntervalTime is stored in seconds. For example, 3600 is shown as "1:00:00".
            IntervalTime = GetInvervalTime(logConfig.Value.IntervalTime);
            // 各トグルボタン
            Sprint = logConfig.Value.Sprint;
            Message = logConfig.Value.Message;
            Sound = logConfig.Value.Sound;
            AutoPause = logConfig.Value.AutoPause;
            // Trigger Threshold
            var pauseThrehold = logConfig.Value.AutoPauseThreshold.ToString("F1");
            if (!isSI)
            {
                // Example: 5.0 km/h gives 3.106855, formatted as "3.1".
                pauseThrehold = ConvertToMph(double.Parse(pauseThrehold));
            }
            AutoPauseThreshold = pauseThrehold.ToString();

            // The Auto setting has no seconds to show, so the unit label is cleared.
            if (logConfig.Value.LogIntervalEnum == CacheDataProvider.LOG_INTERVAL.SEC_AUTO)
            {
                LoggingInterval = AppResources.Auto;
                LoggingIntervalUnit = string.Empty; // 単位無し
            }
            else
            {
                LoggingInterval = logConfig.Value.LogInterval.ToString();
                LoggingIntervalUnit = AppResources.Seconds; // 単位付与
            }
            Reminder = logConfig.Value.Reminder;
            // Reminder Interval
            if (logConfig.Value.ReminderIntervalEnum == CacheDataProvider.REMINDER_INTERVAL.SEC_60)
            {
                // 60 seconds is shown as 1 with a minute unit, matching the "1" entry of the
                // unitless list.
                ReminderInterval = "1";
                ReminderIntervalUnit = AppResources.Minute; // 単位付与
            }
            else
            {
                ReminderInterval = logConfig.Value.ReminderInterval.ToString();
                ReminderIntervalUnit = AppResources.Seconds; // 単位付与
            }
        }


        #region update config

        /// <summary>
        /// Does nothing before the first Refresh completes. It first sets the visible flag of the
        /// currently stored lap type to the switch state. It then stores the switch and syncs. The
        /// flags of the other types are left as they were.
        /// </summary>
        private async void AutoLap_Toggled(bool b)
        {
            if (isInitialized)
            {
                switch (logConfig.Value.AutoLapType)
                {
                    case CacheDataProvider.AUTO_LAP_TYPE.POINT:
                        LapTypePoint = b;
                        break;
                    case CacheDataProvider.AUTO_LAP_TYPE.DISTANCE:
                        LapTypeDistance = b;
                        break;
                    case CacheDataProvider.AUTO_LAP_TYPE.TIME:
                        LapTypeTime = b;
                        break;
                }
                logConfig.Value.AutoLap = b;

                await UpdateLogConfig();
            }
        }
        /// <summary>
        /// Reached only after IsLapTypePointAllOff has allowed the change in the setter.
        /// </summary>
        private async void AutoLapPoint_Toggled(bool b)
        {
            if (isInitialized)
            {
                logConfig.Value.AutoLapPoint = b;
                await UpdateLogConfig();
            }
        }
        private async void AutoLapStartPoint_Toggled(bool b)
        {
            if (isInitialized)
            {
                logConfig.Value.AutoLapStartPoint = b;
                await UpdateLogConfig();
            }
        }
        private async void AutoLapUserPoint_Toggled(bool b)
        {
            if (isInitialized)
            {
                logConfig.Value.AutoLapUserPoint = b;
                await UpdateLogConfig();
            }
        }
        /// <summary>
        /// Turning sprint on asks for confirmation first; turning it off writes at once. On cancel,
        /// isCanceledSprint is set before Sprint is reset, because that assignment re-enters this
        /// method with the opposite value. The flag makes that nested call clear the flag and
        /// return without writing.
        /// </summary>
        private async void Sprint_Toggled(bool isToggled)
        {
            if (!isInitialized)
            {
                return;
            }

            // スプリントモードのメッセージ表示でキャンセルを押していた場合は何もしない
            if (isCanceledSprint)
            {
                isCanceledSprint = false;
                return;
            }

            // スプリントモードONのみメッセージ表示
            if (isToggled)
            {
                var answer = await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("", AppResources.SprintModeCaution, AppResources.OK, AppResources.Cancel);
                if(!answer)
                {
                    // キャンセル
                    isCanceledSprint = true;
                    // Re-enters the setter, which raises PropertyChanged so the switch returns to
                    // off.
                    Sprint = !isToggled;
                    return;
                }
            }
            logConfig.Value.Sprint = isToggled;
            await UpdateLogConfig();
        }
        private async void Message_Toggled(bool b)
        {
            if (isInitialized)
            {
                logConfig.Value.Message = b;
                await UpdateLogConfig();
            }
        }
        private async void Sound_Toggled(bool b)
        {
            if (isInitialized)
            {
                logConfig.Value.Sound = b;
                await UpdateLogConfig();
            }
        }
        /// <summary>
        /// Shows or hides the threshold row before storing and syncing.
        /// </summary>
        private async void AutoPause_Toggled(bool b)
        {
            if (isInitialized)
            {
                AutoPauseVisible = b;
                logConfig.Value.AutoPause = b;
                await UpdateLogConfig();
            }
        }
        private async void Reminder_Toggled(bool b)
        {
            if (isInitialized)
            {
                // Shows or hides the reminder interval row in step with the switch.
                ReminderIntervalVisible = b;
                logConfig.Value.Reminder = b;
                await UpdateLogConfig();
            }
        }

        /// <summary>
        /// コンフィグ更新
        /// </summary>
        /// <returns></returns>
        private async System.Threading.Tasks.Task UpdateLogConfig()
        {
            // Sends the log config to the cycle computer. Each toggle handler awaits this after
            // changing one value.
            await logConfig.SyncToCycleComputerAsync();
        }
        #endregion update config

        /// <summary>
        /// インターバル時間 時/分/秒指定
        /// </summary>
        private string GetInvervalTime(int sec)
        {
            // Converts seconds to h:mm:ss. The allowed range of 10 to 86390 seconds stays under
            // one day, so the h field holds the full hours.
            var timeSpan = new TimeSpan(0, 0, sec);
            return timeSpan.ToString(IntervalTimeString);
        }

        /// <summary>
        /// Lap Type
        /// </summary>
        /// <param name="type"></param>
        private void SetAutoLapType(CacheDataProvider.AUTO_LAP_TYPE type)
        {
            // DISTANCE and TIME set their own flag. Any other value, including POINT, falls to the
            // point flag, so exactly one flag ends up true.
            switch (type)
            {
                case CacheDataProvider.AUTO_LAP_TYPE.DISTANCE:
                    LapTypeDistance = true;
                    LapTypePoint = LapTypeTime = false;
                    break;
                case CacheDataProvider.AUTO_LAP_TYPE.TIME:
                    LapTypeTime = true;
                    LapTypePoint = LapTypeDistance = false;
                    break;
                default:
                    LapTypePoint = true;
                    LapTypeDistance = LapTypeTime = false;
                    break;
            }
        }

        #region ピッカーコマンド

        private async System.Threading.Tasks.Task AutoLapTrigger_TappedAsync()
        {
            // Preselects the stored type by its enum index. The picker lists the enum text in enum
            // order, so the chosen index maps back through FindFirstOrDefault.
            await this.ShowPickerPopupAsync(
                title: AppResources.AutoLapTrigger,
                pickerSource: AutoLapTypePickerList,
                initialSelectedIndex: logConfig.Value.AutoLapType.IndexOf(),
                completedCallback: async (sender, arg) =>
                {
                    if (arg.Update)
                    {
                        // MIX時点でAutoLapTypeはポイント、距離、時間の3パターンしか存在しない
                        logConfig.Value.AutoLapType = EnumUtility.FindFirstOrDefault<CacheDataProvider.AUTO_LAP_TYPE>(arg.SelectedIndex);
                        // The display text and flags are updated only after the sync call returns.
                        await logConfig.SyncToCycleComputerAsync();
                        AutoLapType = logConfig.Value.AutoLapType.ToText();
                        SetAutoLapType(logConfig.Value.AutoLapType);
                    }
                }
            );
        }
        private async System.Threading.Tasks.Task TriggerAreaLocation_TappedAsync()
        {
            // 10m～100m
            var minValue = triggerAreaLocationValue;
            // The value is clamped to 10..100 so IndexOf finds an entry for the preselection. A
            // value outside that range would give -1.
            if (triggerAreaLocationValue < 10)
            {
                minValue = 10;
            }
            else if (triggerAreaLocationValue > 100)
            {
                minValue = 100;
            }
            // 10yd～100yd
            await this.ShowPickerPopupAsync(
                title: AppResources.GPSSensitivity,
                pickerSource: TriggerAreaLocationPickerListWithUnit,
                initialSelectedIndex: TriggerAreaLocationPickerListWithoutUnit.IndexOf(minValue.ToString()),
                completedCallback: async (sender, arg) =>
                {
                    if (arg.Update)
                    {
                        // Assumes entry 0 is 10 and each entry adds one, so index 25 means 35.
                        // Under non-SI that is yards, which are then converted: 35 / 1.09361 =
                        // 32.0, rounded to 32 m.
                        triggerAreaLocationValue = arg.SelectedIndex + 10;
                        if (!isSI)
                        {	// [mile]の場合は[yard]→[m]に変換
                            triggerAreaLocationValue = ConverToMeter(triggerAreaLocationValue);
                        }
                        logConfig.Value.TriggerAreaLocation = triggerAreaLocationValue;
                        await logConfig.SyncToCycleComputerAsync();
                        // The display takes the unitless entry text, which is in the display unit.
                        TriggerAreaLocation = TriggerAreaLocationPickerListWithoutUnit[arg.SelectedIndex];
                    }
                }
            );
        }
        private async System.Threading.Tasks.Task IntervalDistance_TappedAsync()
        {
            var minValue = intervalDistanceValue;
            // The value is clamped to 0.1..100.0 so its F1 text exists in the unitless list.
            if (intervalDistanceValue < 0.1)
            {
                minValue = 0.1;
            }
            else if (intervalDistanceValue > 100.0)
            {
                minValue = 100.0;
            }
            await this.ShowPickerPopupAsync(
                title: AppResources.AutoLapDistance,
                pickerSource: IntervalDistancePickerListWithUnit,
                initialSelectedIndex: IntervalDistancePickerListWithoutUnit.IndexOf(minValue.ToString("F1")),
                completedCallback: async (sender, arg) =>
                {
                    if (arg.Update)
                    {
                        // The value is parsed from the list text rather than computed from the
                        // index, so it keeps the list's one-decimal form.
                        var src = IntervalDistancePickerListWithoutUnit[arg.SelectedIndex];
                        intervalDistanceValue = double.Parse(src);
                        double targetValue = intervalDistanceValue;
                        if (!isSI)
                        {	// [mile]の場合は[mile]→[km]に変換
                            // Example: 6.2 mi / 0.621371 = 9.978, stored as 10.0 km.
                            targetValue = ConvertToKilometer(intervalDistanceValue);
                        }
                        logConfig.Value.IntervalDistance = targetValue;
                        await logConfig.SyncToCycleComputerAsync();

                        IntervalDistance = IntervalDistancePickerListWithoutUnit[arg.SelectedIndex];
                    }
                }
            );
        }
        private async System.Threading.Tasks.Task IntervalTime_TappedAsync()
        {
            // ":"で分割 hh:mm:ss
            var tmpStr = IntervalTime.Split(':');
            // 10秒～23:59:50まで
            await this.ShowTimePickerPopupAsync(
                title: AppResources.AutoLapInterval,
                HourPickerList,
                MinPickerList,
                SecPickerList,
                HourPickerList.IndexOf(tmpStr[0]), MinPickerList.IndexOf(tmpStr[1]), SecPickerList.IndexOf(tmpStr[2]),
                AutoLapMinTotalSeconds, AutoLapMaxTotalSeconds,
                completedCallback: async (sender, arg) =>
                {
                    // The hour, minute and second indices are used directly as values, so each
                    // list must start at 0 with a step of 1.
                    if (arg.Update)
                    {
                        var totalSec = new TimeSpan(arg.HourSelectedIndex, arg.MinSelectedIndex, arg.SecSelectedIndex).TotalSeconds;
                        // Totals outside 10 seconds to 23:59:50 are dropped without storing. For
                        // example, 0:00:05 gives 5, and nothing changes.
                        if (totalSec >= AutoLapMinTotalSeconds && totalSec <= AutoLapMaxTotalSeconds)
                        {
                            logConfig.Value.IntervalTime = (int)totalSec;
                            await logConfig.SyncToCycleComputerAsync();
                            // 設定値で表示を更新
                            IntervalTime = GetInvervalTime(logConfig.Value.IntervalTime);
                        }
                    }
                }
            );
        }
        private async System.Threading.Tasks.Task TriggerThreshold_TappedAsync()
        {
            // Preselects by matching the displayed text, so AutoPauseThreshold must hold the same
            // F1 string as a list entry.
            await this.ShowPickerPopupAsync(
                title: AppResources.TriggerThreshold,
                pickerSource: AutoPauseThresholdPickerListWithUnit,
                initialSelectedIndex: AutoPauseThresholdPickerListWithoutUnit.IndexOf(AutoPauseThreshold),
                completedCallback: async (sender, arg) =>
                {
                    if (arg.Update)
                    {
                        var src = AutoPauseThresholdPickerListWithoutUnit[arg.SelectedIndex];
                        if (!isSI)
                        {	// [mile]の場合は[mph]→[km/h]に変換
                            // Example: 3.1 mph / 0.621371 = 4.989, giving "5.0", which is stored
                            // as 5.0 km/h.
                            src = ConvertToKmhPerHour(double.Parse(src));
                        }
                        logConfig.Value.AutoPauseThreshold = double.Parse(src);
                        await logConfig.SyncToCycleComputerAsync();

                        // The display keeps the chosen entry in the display unit, not the
                        // converted value.
                        AutoPauseThreshold = AutoPauseThresholdPickerListWithoutUnit[arg.SelectedIndex];
                    }
                }
            );
        }
        private async System.Threading.Tasks.Task LoggingInterval_TappedAsync()
        {
            // The picker shows the enum text list, but the preselection is searched in
            // LoggingIntervalPickerListWithoutUnit. The index is only right while both lists have
            // the same order.
            await this.ShowPickerPopupAsync(
                title: AppResources.LoggingInterval,
                pickerSource: LoggingIntervalPickerList,
                initialSelectedIndex: LoggingIntervalPickerListWithoutUnit.IndexOf(LoggingInterval),
                completedCallback: async (sender, arg) =>
                {
                    if (arg.Update)
                    {
                        // Unlike the other pickers, this one updates the display before the sync
                        // call.
                        logConfig.Value.LogIntervalEnum = EnumUtility.FindFirstIndexOrDefault<CacheDataProvider.LOG_INTERVAL>(arg.SelectedIndex);

                        if (logConfig.Value.LogIntervalEnum == CacheDataProvider.LOG_INTERVAL.SEC_AUTO)
                        {
                            LoggingInterval = AppResources.Auto;
                            LoggingIntervalUnit = string.Empty; // 単位無し
                        }
                        else
                        {
                            LoggingInterval = logConfig.Value.LogInterval.ToString();
                            LoggingIntervalUnit = AppResources.Seconds; // 単位付与

                        }

                        await logConfig.SyncToCycleComputerAsync();
                    }
                }
            );
        }
        private async System.Threading.Tasks.Task ReminderInterval_TappedAsync()
        {
            // The preselection uses the unitless list 10, 30, 1, where 1 stands for the minute
            // entry.
            await this.ShowPickerPopupAsync(
                title: AppResources.ReminderInterval,
                pickerSource: ReminderIntervalPickerList,
                initialSelectedIndex: ReminderIntervalPickerListWithoutUnit.IndexOf(ReminderInterval),
                completedCallback: async (sender, arg) =>
                {
                    if (arg.Update)
                    {
                        // SEC_60 is shown as 1 minute; other values show their seconds.
                        logConfig.Value.ReminderIntervalEnum = EnumUtility.FindFirstIndexOrDefault<CacheDataProvider.REMINDER_INTERVAL>(arg.SelectedIndex);
                        if (logConfig.Value.ReminderIntervalEnum == CacheDataProvider.REMINDER_INTERVAL.SEC_60)
                        {
                            ReminderInterval = "1";
                            ReminderIntervalUnit = AppResources.Minute; // 単位付与
                        }
                        else
                        {
                            ReminderInterval = logConfig.Value.ReminderInterval.ToString();
                            ReminderIntervalUnit = AppResources.Seconds; // 単位付与
                        }

                        await logConfig.SyncToCycleComputerAsync();
                    }
                }
            );
        }
        #endregion ピッカーコマンド

        /// <summary>
        /// ポイント全種類のOFFはNG
        /// </summary>
        private bool IsLapTypePointAllOff(PointType type, bool value)
        {
            // Turning a switch on is always allowed. For turning one off, the other two switches
            // are read from logConfig, not from the backing fields. If both are off, true is
            // returned and the caller reverts the change. Example: with only AutoLapPoint on,
            // switching it off gives true.
            if (value)
            {
                return false;
            }

            switch (type)
            {
                case PointType.Lap:
                    if (logConfig.Value.AutoLapStartPoint || logConfig.Value.AutoLapUserPoint)
                    {
                        return false;
                    }
                    break;
                case PointType.Logging:
                    if (logConfig.Value.AutoLapPoint || logConfig.Value.AutoLapUserPoint)
                    {
                        return false;
                    }
                    break;
                case PointType.User:
                    if (logConfig.Value.AutoLapPoint || logConfig.Value.AutoLapStartPoint)
                    {
                        return false;
                    }
                    break;
            }
            return true;
        }

        /// <summary>
        /// ポイントトグル種類
        /// </summary>
        private enum PointType
        {
            Lap,
            /// <summary>
            /// In IsLapTypePointAllOff, Logging stands for the AutoLapStartPoint switch.
            /// </summary>
            Logging,
            User
        }

        /// <summary>
        /// m→ydへ変換
        /// </summary>
        private int ConvertToYard(int meter)
        {
            // A midpoint rounds away from zero. For example, 100 m gives 109.361, which becomes
            // 109 yd.
            return (int)Math.Round(meter * 1.09361, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// yd→mへ変換
        /// </summary>
        private int ConverToMeter(int yard)
        {
            // Example: 100 yd / 1.09361 = 91.44, which becomes 91 m.
            return (int)Math.Round(yard / 1.09361, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// km→mileへ変換
        /// </summary>
        private double ConvertToMile(double km)
        {
            // Rounded to one decimal through F1 text so the result matches the picker entries.
            return double.Parse((km * 0.621371).ToString("F1"));
        }

        /// <summary>
        /// mile→kmへ変換
        /// </summary>
        private double ConvertToKilometer(double mile)
        {
            // Rounded in the same way as ConvertToMile, so 6.2 miles gives 10.0.
            return double.Parse((mile / 0.621371).ToString("F1"));
        }

        /// <summary>
        /// mph→km/hへ変換
        /// </summary>
        private string ConvertToKmhPerHour(double mph)
        {
            // Returns F1 text that is ready to parse. For example, 18.6 mph gives 29.934, returned
            // as "29.9".
            return (mph / 0.621371).ToString("F1");
        }

        /// <summary>
        /// km/h→mphへ変換
        /// </summary>
        private string ConvertToMph(double kmh)
        {
            // Example: 12.0 km/h gives 7.456, returned as "7.5".
            return (kmh * 0.621371).ToString("F1");
        }
    }
}
