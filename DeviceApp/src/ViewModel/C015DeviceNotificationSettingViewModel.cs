/*
 * Backs the notification settings page for the cycle computer stored in the application
 * properties. Switch values are loaded from the incoming-notification config straight into backing
 * fields, with no side effects. After that, each property setter that sees a real change writes
 * the matching config fields and syncs the config to the device, then raises its change notice.
 * The display-time row opens a picker over the display-time enum without its first member. The
 * Next command hands control back to the wizard, and Refresh reloads the config and rereads every
 * value.
 */
using DeviceApp.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Windows.Input;

using Xamarin.Forms;

using CacheDataProvider;

using DeviceApp.Model;
using DeviceApp.Model.ANCS;
using DeviceApp.Model.CycleComputer;
using DeviceApp.Model.CycleComputer.Config.Device;

using DeviceApp.Properties;
using DeviceApp.Resource;
using DeviceApp.View;
using DeviceApp.View.Popup;
using DeviceApp.ViewModel.Types;

namespace DeviceApp.ViewModel
{
    /// <summary>
    /// C015画面ViewModel
    /// アプリケーション設定画面
    /// </summary>
    public class C015DeviceNotificationSettingViewModel : NotifyPropertyChangedBase
    {
        #region Field
        /// <summary>
        /// Shared by every toggle handler; Refresh replaces it, so later writes go to the freshly
        /// loaded config.
        /// </summary>
        private IncomingNotification incomingConfig;
        private bool isNotified;
        private bool isVisibleANCS;
        private bool isNotifiedOther;
        private bool isNotifiedIncoming;
        private bool isNotifiedMissed;
        private bool isNotifiedSchedule;
        private bool isNotifiedEMail;
        private string displayTime;
        private CycleComputer cycleComputer;
        private readonly INavigation Navigation;
        #endregion Field

        #region Property

        /// <summary>
        /// 通知の使用状態チェックボックス
        /// </summary>
        public bool IsNotified
        {
            get { return this.isNotified; }

            set
            {
                if (this.isNotified != value)
                {
                    this.isNotified = value;
                    // The handler is started before the change notice is raised, so the config
                    // write and sync begin first.
                    SetIsNotifiedToggled(value);
                    OnPropertyChanged(nameof(IsNotified));
                }
            }
        }

        public bool IsVisibleANCS
        {
            get { return this.isVisibleANCS; }

            set
            {
                if (this.isVisibleANCS != value)
                {
                    this.isVisibleANCS = value;
                    OnPropertyChanged(nameof(IsVisibleANCS));
                }
            }
        }

        /// <summary>
        /// その他通知の使用状態チェックボックス
        /// </summary>
        public bool IsNotifiedOther
        {
            get { return this.isNotifiedOther; }

            set
            {
                if (this.isNotifiedOther != value)
                {
                    this.isNotifiedOther = value;
                    SetIsNotifiedOtherToggled(value);
                    OnPropertyChanged(nameof(IsNotifiedOther));
                }
            }
        }

        /// <summary>
        /// 着信通知の使用状態チェックボックス
        /// </summary>
        public bool IsNotifiedIncoming
        {
            get { return this.isNotifiedIncoming; }

            set
            {
                if (this.isNotifiedIncoming != value)
                {
                    this.isNotifiedIncoming = value;
                    SetIsNotifiedIncomingCallToggled(value);
                    OnPropertyChanged(nameof(IsNotifiedIncoming));
                }
            }
        }

        /// <summary>
        /// 不着信通知の使用状態チェックボックス
        /// </summary>
        public bool IsNotifiedMissed
        {
            get { return this.isNotifiedMissed; }

            // 登録時、登録解除時処理
            set
            {
                if (this.isNotifiedMissed != value)
                {
                    this.isNotifiedMissed = value;
                    SetIsNotifiedMissedCallToggled(value);
                    OnPropertyChanged(nameof(IsNotifiedMissed));
                }
            }
        }

        /// <summary>
        /// スケジュール通知の使用状態チェックボックス
        /// </summary>
        public bool IsNotifiedSchedule
        {
            get { return this.isNotifiedSchedule; }

            set
            {
                if (this.isNotifiedSchedule != value)
                {
                    this.isNotifiedSchedule = value;
                    SetIsNotifiedScheduleToggled(value);
                    OnPropertyChanged(nameof(IsNotifiedSchedule));
                }
            }
        }

        /// <summary>
        /// E-Mail通知の使用状態チェックボックス
        /// </summary>
        public bool IsNotifiedEMail
        {
            get { return this.isNotifiedEMail; }

            set
            {
                if (this.isNotifiedEMail != value)
                {
                    this.isNotifiedEMail = value;
                    SetIsNotifiedEMailToggled(value);
                    OnPropertyChanged(nameof(IsNotifiedEMail));
                }
            }
        }

        /// <summary>
        /// 表示時間の表示文字列
        /// </summary>
        public string DisplayTime
        {
            get { return this.displayTime; }
            set
            {
                if (this.displayTime != value)
                {
                    this.displayTime = value;
                    OnPropertyChanged(nameof(DisplayTime));
                }
            }
        }

        /// <summary>
        /// 表示時間行のタップ時コマンド
        /// </summary>
        public ICommand DisplayTimeCommand { get; }

        /// <summary>
        /// ウィザード実行中かどうか
        /// </summary>
        public bool IsWizard => WizardManage.IsWizardRunning;

        /// <summary>
        /// 次へボタンのコマンド
        /// </summary>
        public ICommand NextCommand { get; }

        /// <summary>
        /// iOS13以降かどうか
        /// </summary>
        public bool IsOveriOS13 { get; }

        public string MessageForOveriOS13 { get; }

        public string ShareSystemNotificationsPath { get; }

        #endregion Property

        #region Constructor

        /// <summary>
        /// Drops the first enum member, so picker index n maps to enum index n + 1; picker index 0
        /// is the second member.
        /// </summary>
        private IList<ANCS_DISPLAY_TIME> DisplayTimeList = EnumUtility.AsEnumerable<ANCS_DISPLAY_TIME>().Skip(1).ToList();

        /// <summary>
        /// C015DeviceNotificationSettingViewModel コンストラクタ
        /// </summary>
        public C015DeviceNotificationSettingViewModel(INavigation navigation)
        {
            cycleComputer = Xamarin.Forms.Application.Current.Properties[PropertiesKey.ConfigurationTargetCycleComputer] as CycleComputer;
            incomingConfig = cycleComputer.CreateIncomingNotification();
            this.Navigation = navigation;

            //保存された内容を保持させる
            //　通知全体
            this.isNotified = incomingConfig.Value.Validation;
            // 着信通知フラグ
            this.isNotifiedIncoming = incomingConfig.Value.IncomingCall;
            this.isNotifiedOther = incomingConfig.Value.Other;
            this.isNotifiedEMail = incomingConfig.Value.Email;
            this.isNotifiedSchedule = incomingConfig.Value.Schedule;
            // 表示時間
            this.displayTime = (incomingConfig.Value.ANCSDisplayTime == ANCS_DISPLAY_TIME.NONE) ? 5.ToString() : ((int)incomingConfig.Value.ANCSDisplayTime).ToString();

            DisplayTimeCommand = new Command(OnTappedDisplayTime);

            // Taken from the same source as isNotified, so the display-time row starts visible
            // exactly when notifications are enabled.
            this.isVisibleANCS = incomingConfig.Value.Validation;

            // Wizard経由
            WizardManage.CompleteNotificationSetting = false;
            // CompleteNotificationSetting is reset on every construction and becomes true only
            // through this command.
            NextCommand = new Command(async () =>
            {
                // C001に戻る設定
                WizardManage.BackToG003 = true;
                WizardManage.CompleteNotificationSetting = true;
                await NavigationU.SafePopModalAsync(Navigation, typeof(C015));
                // ウィザード側から通知設定もあったことを伝える必要がある
                WizardManage.FakeCallG003OnAppearing();
            });

            // iOS13以降の場合表示変更
            if (Device.RuntimePlatform == Device.iOS && int.Parse(DependencyService.Get<IAppVersionAndBuild>().OSVersion.Split('.')[0]) >= 13)
            {
                // Reached only on iOS when the integer before the first dot of the OS version is
                // 13 or more, so "13.4" counts and "12.5" does not; int.Parse throws if that part
                // is not numeric.
                this.IsOveriOS13 = true;
                MessageForOveriOS13 = string.Format(AppResources.C015ANCSPermissionOnForiOS13, AppResources.ShareSystemNotifications);
                // Joins the device-information path, which includes this device's ID, with the
                // settings entries to open, one per line.
                ShareSystemNotificationsPath = string.Format(AppResources.C015DeviceInformationPath, cycleComputer.DeviceID, AppResources.C001DeviceInformation) + "\n" + AppResources.SystemNotifications + "\n" + AppResources.ShareSystemNotifications;
            }
        }
        #endregion Constructor

        #region Method

        /// <summary>
        /// プロパティ情報の更新
        /// </summary>
        public void Refresh()
        {
            // Replacing the config object here makes every later handler write into the reloaded
            // values.
            incomingConfig = cycleComputer.CreateIncomingNotification();

            // Setting the property can run the toggle handler and sync when the stored value
            // differs. The remaining fields are set directly, so no handler runs, and one
            // notification at the end has every binding read them again.
            IsNotified = incomingConfig.Value.Validation;
            this.isNotified = incomingConfig.Value.Validation;
            this.isNotifiedIncoming = incomingConfig.Value.IncomingCall;
            this.isNotifiedOther = incomingConfig.Value.Other;
            this.isNotifiedEMail = incomingConfig.Value.Email;
            this.isNotifiedSchedule = incomingConfig.Value.Schedule;
            // 表示時間
            this.displayTime = (incomingConfig.Value.ANCSDisplayTime == ANCS_DISPLAY_TIME.NONE) ? 5.ToString() : ((int)incomingConfig.Value.ANCSDisplayTime).ToString();
            this.isVisibleANCS = incomingConfig.Value.Validation;
            OnPropertyChanged(string.Empty);
        }

        #region Switch切り替え時

        /// <summary>
        /// 通知スイッチの切り替え時 
        /// </summary>
        private async void SetIsNotifiedToggled(bool value)
        {
            // 表示時間の表示/非表示を切り替える
            this.IsVisibleANCS = value;

            // Each toggle of the main switch sets a fresh Uuid before the sync.
            incomingConfig.Value.Uuid = Guid.NewGuid();
            incomingConfig.Value.Validation = value;
            await incomingConfig.SyncToCycleComputerAsync();

            // On Android, enabling also checks access to notifications. If the user declines the
            // prompt, IsNotified is set to false, which re-enters the setter and runs this handler
            // again with false. That second run syncs Validation as false and hides the
            // display-time row.
            if (incomingConfig.Value.Validation && Device.RuntimePlatform == Device.Android)
            {
                IANCSFork service = DependencyService.Get<IANCSFork>();
                if (!service.EnableAccessToNotification)
                {
                    if (await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("", AppResources.C015AndroidSetting, AppResources.Settings, AppResources.Cancel))
                    {
                        service.ToSetting();
                    }
                    else
                    {
                        IsNotified = false;

                    }
                }
            }
        }

        /// <summary>
        /// その他通知スイッチの切り替え時
        /// </summary>
        private async void SetIsNotifiedOtherToggled(bool value)
        {
            // One switch drives Other, Social and Email together; the E-mail switch writes Email
            // alone.
            incomingConfig.Value.Other = value;
            incomingConfig.Value.Social = value;
            incomingConfig.Value.Email = value;
            await incomingConfig.SyncToCycleComputerAsync();
        }

        /// <summary>
        /// 着信通知スイッチの切り替え時
        /// </summary>
        private async void SetIsNotifiedIncomingCallToggled(bool value)
        {
            // The incoming-call switch also sets missed calls, so both follow the same value.
            incomingConfig.Value.IncomingCall = value;
            incomingConfig.Value.MissedCall = value;
            await incomingConfig.SyncToCycleComputerAsync();
        }

        /// <summary>
        /// 不着信通知スイッチの切り替え時
        /// IsNotifiedMissedの値が変更された場合に呼び出し
        /// </summary>
        private async void SetIsNotifiedMissedCallToggled(bool value)
        {
            incomingConfig.Value.MissedCall = value;
            await incomingConfig.SyncToCycleComputerAsync();

            // ANCS(アンドロイド用)はここで設定することはない。
        }

        /// <summary>
        /// スケジュール通知スイッチの切り替え時
        /// </summary>
        private async void SetIsNotifiedScheduleToggled(bool value)
        {
            incomingConfig.Value.Schedule = value;
            await incomingConfig.SyncToCycleComputerAsync();
        }

        /// <summary>
        /// E-mail通知スイッチの切り替え時
        /// </summary>
        private async void SetIsNotifiedEMailToggled(bool value)
        {
            incomingConfig.Value.Email = value;
            await incomingConfig.SyncToCycleComputerAsync();
        }


        #endregion Switch切り替え時

        /// <summary>
        /// 表示時間行のタップ時の処理
        /// </summary>
        private async void OnTappedDisplayTime()
        {
            // A device whose protocol is older than the one that supports display time gets a
            // firmware-update prompt instead of the picker; OK opens C016, and the method returns
            // in both cases.
            if (cycleComputer.HasOlderdProtocolVersionThan(ProtocolVersionProperties.ANCSDisplayTimeAvailableProtocolVersion))
            {
                //　先にファームアップデートが必要
                if (await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(string.Empty, AppResources.C001FwUpdateRequired, AppResources.OK, AppResources.Cancel))
                {
                    await NavigationU.SafePushModalAsync(Navigation, new C016());
                }
                return;
            }

            // For NONE the picker opens at index 1. Otherwise the enum index is
            // shifted down by one to match the list without its first member.
            int idx = (incomingConfig.Value.ANCSDisplayTime == ANCS_DISPLAY_TIME.NONE) ? 1 : EnumUtility.IndexOf<ANCS_DISPLAY_TIME>(incomingConfig.Value.ANCSDisplayTime) - 1;
            await ShowPickerPopupAsync(AppResources.NotificationDisplayTime,
                DisplayTimeList.Select(d => d.ToText()).ToList(),
                idx,
                async (PickerPopupViewModel s, PickerPopupResult e) =>
                {
                    // When Update is not set, the picker result is ignored and the setting stays
                    // unchanged.
                    if (e.Update)
                    {
                        // 選択項目
                        var time = EnumUtility.FindFirstIndexOrDefault<ANCS_DISPLAY_TIME>(e.SelectedIndex + 1);
                        
                        // The selected index was shifted up by one to undo the Skip(1), so picker
                        // index 2 gives the member at enum index 3. That member's integer value
                        // becomes the displayed text and the stored time before the sync.
                        DisplayTime = ((int)time).ToString();
                        incomingConfig.Value.ANCSDisplayTime = time;
                        await incomingConfig.SyncToCycleComputerAsync();
                    }
                });
        }
        #endregion
    }
}
