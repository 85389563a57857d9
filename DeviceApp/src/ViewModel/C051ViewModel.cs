/*
 * Backs the notification and misc settings screen: a message-time picker, a data-capture switch
 * and a command that opens the date/time unit page. All state comes from one SystemConfig2,
 * created from the CycleComputer stored in application properties. Its Value is read on
 * construction and in Refresh, and is written back with SyncToCycleComputerAsync when the user
 * changes something. OnAttachView and OnDetachView gate Refresh through isActive. The picker keeps
 * two parallel lists built from MESSAGE_TIME in enum order: labelled text for display, and the
 * enum's integer values as strings, which is the form MessageTime holds so its position can be
 * found.
 */
using CacheDataProvider;
using DeviceApp.Common;
using DeviceApp.Model;
using DeviceApp.Model.CycleComputer;
using DeviceApp.Model.CycleComputer.Config.System;
using DeviceApp.Resource;
using DeviceApp.View;
using DeviceApp.ViewModel.Types;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DeviceApp.ViewModel
{
    /// <summary>
    /// 各種通知・その他設定画面のViewModelです。
    /// </summary>
    public class C051ViewModel : NotifyPropertyChangedBase
    {
        /// <summary>
        /// 日付時間の単位設定への画面遷移。
        /// </summary>
        public ICommand DateTimeUnitCommand { get; }


        /// <summary>
        /// [メッセージ通知時間]ピッカーの選択肢。
        /// </summary>
        private IList<string> messageTimePickerList;

        /// <summary>
        /// [メッセージ通知時間]ピッカーの選択肢。(秒表記はなし)
        /// </summary>
        private IList<string> messageTimePickerListWithoutUnit;

        /// <summary>
        /// サイコンを抽象化したモデル。
        /// </summary>
        private readonly CycleComputer cycleComputer;

        /// <summary>
        /// システム設定（汎用通知）
        /// </summary>
        private readonly SystemConfig2 systemConfig2;

        /// <summary>
        /// UIの状態がActiveかどうか。
        /// </summary>
        private bool isActive = false;

        /// <summary>
        /// [メッセージ通知時間]ピッカーの表示値。
        /// </summary>
        private string messageTime;
        /// <summary>
        /// Holds the enum's integer value as text so it matches an entry in
        /// messageTimePickerListWithoutUnit. Setting it only updates the display; the write to the
        /// device happens in the picker callback.
        /// </summary>
        public string MessageTime
        {
            get => messageTime;
            set
            {
                if (messageTime != value)
                {
                    messageTime = value;
                    OnPropertyChanged(nameof(MessageTime));
                }
            }
        }

        /// <summary>
        /// [メッセージ通知時間]をタップした際のコマンド。
        /// </summary>
        public ICommand MessageTimeCommand { get; }

        /// <summary>
        /// [データ検索]の表示値。
        /// </summary>
        private bool isCapture;
        public bool IsCapture
        {
            get => isCapture;
            set
            {
                if (isCapture != value)
                {
                    isCapture = value;
                    OnPropertyChanged(nameof(IsCapture));
                    Capture_Toggled(value);
                }
            }
        }

        public C051ViewModel(INavigation navigation)
        {
            cycleComputer = (Application.Current.Properties as IDictionary<string, object>)[PropertiesKey.ConfigurationTargetCycleComputer] as CycleComputer;
            systemConfig2 = cycleComputer.CreateSystemConfig2();

            messageTimePickerList = EnumUtility.AsEnumerable<CacheDataProvider.MESSAGE_TIME>().ToTextList();
            // Built in the same enum order as messageTimePickerList, so the same index in either
            // list refers to the same MESSAGE_TIME.
            messageTimePickerListWithoutUnit = EnumUtility.AsEnumerable<CacheDataProvider.MESSAGE_TIME>().Select(x => ((int)x).ToString()).ToList();

            // The backing fields are assigned directly, so loading does not fire Capture_Toggled
            // and resend the stored value.
            isCapture = systemConfig2.Value.Capture;
            messageTime = ((int)systemConfig2.Value.MessageTimeEnum).ToString();

            // Captures the INavigation passed to the constructor and uses it on each tap to push a
            // new C020 page.
            DateTimeUnitCommand = new Command(async () =>
            {
                await NavigationU.SafePushAsync(navigation, new C020());
            });

            MessageTimeCommand = new Command(async () =>
            {
                await MessageTime_Tapped();
            });
        }

        public void OnAttachView()
        {
            isActive = true;
            Refresh();
        }

        public void OnDetachView()
        {
            isActive = false;
        }

        private void Refresh()
        {
            if (!isActive)
            {
                return;
            }

            // MessageTime only changes the display. IsCapture goes through its setter, which
            // writes to the device only when the stored flag differs from the one shown.
            MessageTime = ((int)systemConfig2.Value.MessageTimeEnum).ToString();
            IsCapture = systemConfig2.Value.Capture;
        }

        /// <summary>
        /// [データ検索]を切り替えた際の通知。
        /// </summary>
        private async void Capture_Toggled(bool b)
        {
            // Called from the IsCapture setter without being awaited. The flag is put into Value
            // before the sync so that the write carries it.
            systemConfig2.Value.Capture = b;
            await systemConfig2.SyncToCycleComputerAsync();
        }

        /// <summary>
        /// [メッセージ通知時間]をタップした際の通知。
        /// </summary>
        private async Task MessageTime_Tapped()
        {
            // The initial selection is the current MessageTime's position among the unitless
            // values; IndexOf yields -1 if it is not among them. The callback runs when the popup
            // reports a result.
            await ShowPickerPopupAsync(
                 AppResources.MessageTime,
                 messageTimePickerList,
                 messageTimePickerListWithoutUnit.IndexOf(MessageTime),
                 async (sender, arg) =>
                 {
                     // Only a result with Update set changes anything; otherwise the stored value
                     // and the display stay as they were.
                     if (arg.Update)
                     {
                         // Maps the picker index back to a MESSAGE_TIME and stores it. It then
                         // awaits the sync before rebuilding MessageTime, so the display is taken
                         // from the value that was just sent.
                         systemConfig2.Value.MessageTimeEnum = arg.SelectedIndex.FindFirstIndexOrDefault<CacheDataProvider.MESSAGE_TIME>();
                         await systemConfig2.SyncToCycleComputerAsync();
                         MessageTime = ((int)systemConfig2.Value.MessageTimeEnum).ToString();
                         OnPropertyChanged(nameof(MessageTime_Tapped));
                     }
                 }
                 );

        }

    }
}
