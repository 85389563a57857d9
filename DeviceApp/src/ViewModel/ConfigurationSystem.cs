/*
 * Backs five configuration screens with view models that bind to a page and pass user edits on to
 * a cycle computer or an account service. C055, C056 and C057 each read the CycleComputer stored
 * in Application.Current.Properties under PropertiesKey.ConfigurationTargetCycleComputer and
 * create one config object from it. That object is the state every display property and tap
 * handler in the class shares. Refresh does nothing until OnAttachView has set the active flag,
 * and it stops again after OnDetachView. Each confirmed edit is written into the config's Value
 * first, and only then is SyncToCycleComputerAsync awaited. C058 shows and refreshes the account
 * nickname and handles logout, while C059 only opens two other pages.
 */
using CacheDataProvider;
using DeviceApp.Common;
using DeviceApp.Model.CycleComputer;
using DeviceApp.Model.CycleComputer.Config.System;
using DeviceApp.Model.SyvoTor;
using DeviceApp.Resource;
using DeviceApp.View;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace DeviceApp.ViewModel
{
    #region C055 平均設定

    /// <summary>
    /// Shows the three average settings as enum text and lets each one be changed through a picker
    /// whose choices come from the AVERAGE_TYPE values listed by EnumUtility.
    /// </summary>
    public class C055ViewModel : NotifyPropertyChangedBase
    {
        #region Property

        /// <summary>
        /// Set by OnAttachView and cleared by OnDetachView. Refresh returns early while it is
        /// false, so config values are copied into the bindings only while a view is attached.
        /// </summary>
        private bool isActive = false;
        /// <summary>
        /// Created once in the constructor and shared by Refresh and the three tap handlers. Its
        /// Value holds the settings the handlers edit before each SyncToCycleComputerAsync call.
        /// </summary>
        private AverageConfig averageConfig;

        private string averagePower;
        /// <summary>
        /// Display text of the power average type. The setter raises PropertyChanged only when the
        /// text differs, and the cadence and speed properties below work the same way.
        /// </summary>
        public string AveragePower
        {
            get
            {
                return averagePower;
            }
            set
            {
                if (averagePower != value)
                {
                    averagePower = value;
                    OnPropertyChanged(nameof(AveragePower));
                }
            }
        }

        private string averageCadence;
        public string AverageCadence
        {
            get
            {
                return averageCadence;
            }
            set
            {
                if (averageCadence != value)
                {
                    averageCadence = value;
                    OnPropertyChanged(nameof(AverageCadence));
                }
            }
        }

        private string averageSpeed;
        public string AverageSpeed
        {
            get
            {
                return averageSpeed;
            }
            set
            {
                if (averageSpeed != value)
                {
                    averageSpeed = value;
                    OnPropertyChanged(nameof(AverageSpeed));
                }
            }
        }

        #endregion

        #region Command

        public ICommand AveragePowerCommand { get; }
        public ICommand AverageCadenceCommand { get; }
        public ICommand AverageSpeedCommand { get; }

        #endregion

        #region List definition

        /// <summary>
        /// Picker entries in enum order. The handlers use a position in this list directly as an
        /// AVERAGE_TYPE value, so the entry at position n must be the text of the value whose
        /// number is n.
        /// </summary>
        private IList<string> AverageTypePickerList;

        #endregion

        /// <summary>
        /// Reads the target cycle computer from the application properties, then builds the config,
        /// the list and the commands. The display properties stay null until OnAttachView triggers
        /// Refresh.
        /// </summary>
        public C055ViewModel()
        {
            var cycleComputer = Application.Current.Properties[PropertiesKey.ConfigurationTargetCycleComputer] as CycleComputer;
            averageConfig = cycleComputer.CreateAverageConfig();

            //  Picker list definition.
            AverageTypePickerList = EnumUtility.AsEnumerable<AVERAGE_TYPE>().ToTextList();

            //  Command assignment
            AveragePowerCommand = new Command(() => AveragePower_Tapped());
            AverageCadenceCommand = new Command(() => AverageCadence_Tapped());
            AverageSpeedCommand = new Command(() => AverageSpeed_Tapped());
        }

        /// <summary>
        /// Needed before anything is shown, because Refresh ignores every call while isActive is
        /// false.
        /// </summary>
        public void OnAttachView()
        {
            isActive = true;
            Refresh();
        }

        /// <summary>
        /// Only clears the flag. The config and the values already shown are kept for the next
        /// attach.
        /// </summary>
        public void OnDetachView()
        {
            isActive = false;
        }

        private void Refresh()
        {
            if (isActive == false)
                return;

            // Each enum value becomes display text through ToText, the same conversion the tap
            // handlers use after a selection, so both paths show identical text.
            AveragePower = averageConfig.Value.AveragePower.ToText();
            AverageCadence = averageConfig.Value.AverageCadence.ToText();
            AverageSpeed = averageConfig.Value.AverageSpeed.ToText();
        }

        /// <summary>
        /// Opens a picker for the power average type and, when the result has Update set, stores
        /// the choice, updates the display and syncs.
        /// </summary>
        private async void AveragePower_Tapped()
        {
            // The enum's number doubles as the initial picker position. For example, a stored
            // value of 2 preselects the third entry.
            var selectedIndex = (int)averageConfig.Value.AveragePower;

            // The callback receives the popup's result. It reads only arg.Update and
            // arg.SelectedIndex, the chosen list position.
            await ShowPickerPopupAsync(
                AppResources.AveragePower,
                AverageTypePickerList,
                selectedIndex,
                async (sender, arg) => {
                    // When Update is false nothing is written and no sync happens, so the config
                    // and the display keep their previous values.
                    if (arg.Update)
                    {
                        // The config is changed before the display text and before the sync, so
                        // the value that is synced matches what is shown.
                        averageConfig.Value.AveragePower = (AVERAGE_TYPE)arg.SelectedIndex;

                        //アプリ 情報画面AveragePower更新
                        AveragePower = ((AVERAGE_TYPE)arg.SelectedIndex).ToText();
                        //app機器登録情報更新
                        await averageConfig.SyncToCycleComputerAsync();
                    }
                }
            );
        }
        /// <summary>
        /// Same flow as AveragePower_Tapped, applied to the cadence setting.
        /// </summary>
        private async void AverageCadence_Tapped()
        {
            var selectedIndex = (int)averageConfig.Value.AverageCadence;

            await ShowPickerPopupAsync(
                AppResources.AverageCadence,
                AverageTypePickerList,
                selectedIndex,
                async (sender, arg) => {
                    if (arg.Update)
                    {
                        averageConfig.Value.AverageCadence = (AVERAGE_TYPE)arg.SelectedIndex;

                        //アプリ 情報画面AverageCadence更新
                        AverageCadence = ((AVERAGE_TYPE)arg.SelectedIndex).ToText();
                        //app機器登録情報更新
                        await averageConfig.SyncToCycleComputerAsync();
                    }
                }
            );
        }
        /// <summary>
        /// Same flow again for the speed setting. The three handlers differ only in the title and
        /// in the field they read and write.
        /// </summary>
        private async void AverageSpeed_Tapped()
        {
            var selectedIndex = (int)averageConfig.Value.AverageSpeed;

            await ShowPickerPopupAsync(
                AppResources.AverageSpeed,
                AverageTypePickerList,
                selectedIndex,
                async (sender, arg) => {
                    if (arg.Update)
                    {
                        averageConfig.Value.AverageSpeed = (AVERAGE_TYPE)arg.SelectedIndex;

                        //アプリ 情報画面AverageSpeed更新
                        AverageSpeed = ((AVERAGE_TYPE)arg.SelectedIndex).ToText();
                        //app機器登録情報更新
                        await averageConfig.SyncToCycleComputerAsync();
                    }
                }
            );
        }
    }

    #endregion

    #region C056 Live Segment設定

    /// <summary>
    /// Binds three switches to the live segment settings. Any change to a switch property writes
    /// that setting into the config and syncs it.
    /// </summary>
    public class C056ViewModel : NotifyPropertyChangedBase
    {
        #region Property

        /// <summary>
        /// Plays the same role as in C055ViewModel: Refresh only runs between OnAttachView and
        /// OnDetachView.
        /// </summary>
        private bool isActive = false;
        private LiveSegmentConfig liveSegment;

        private bool isLiveSegment;
        /// <summary>
        /// Unlike the C055 properties, this setter also starts a sync through LiveSegment_Toggled
        /// whenever the value differs. Any assignment to the property sends an update, not only one
        /// coming from the view.
        /// </summary>
        public bool IsLiveSegment
        {
            get
            {
                return isLiveSegment;
            }

            set
            {
                if (isLiveSegment != value)
                {
                    isLiveSegment = value;
                    OnPropertyChanged(nameof(IsLiveSegment));
                    // Called after PropertyChanged and not awaited, because LiveSegment_Toggled is
                    // async void. The setter therefore returns before the sync finishes.
                    LiveSegment_Toggled(value);
                }
            }
        }

        private bool isAutoPage;
        public bool IsAutoPage
        {
            get
            {
                return isAutoPage;
            }

            set
            {
                if (isAutoPage != value)
                {
                    isAutoPage = value;
                    OnPropertyChanged(nameof(IsAutoPage));
                    AutoPage_Toggled(value);
                }
            }
        }

        private bool isSegmentAlert;
        public bool IsSegmentAlert
        {
            get
            {
                return isSegmentAlert;
            }

            set
            {
                if (isSegmentAlert != value)
                {
                    isSegmentAlert = value;
                    OnPropertyChanged(nameof(IsSegmentAlert));
                    SegmentAlert_Toggled(value);
                }
            }
        }

        #endregion

        /// <summary>
        /// Sets the backing fields directly instead of going through the properties. This way,
        /// loading the initial values neither calls the toggle handlers nor starts a sync.
        /// </summary>
        public C056ViewModel()
        {
            var cycleComputer = Application.Current.Properties[PropertiesKey.ConfigurationTargetCycleComputer] as CycleComputer;
            liveSegment = cycleComputer.CreateLiveSegmentConfig();

            isLiveSegment = liveSegment.Value.Validation;
            isAutoPage = liveSegment.Value.AutoPage;
            isSegmentAlert = liveSegment.Value.Alert;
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
            if (isActive == false)
                return;
            // These assignments go through the setters. If a config value has changed since
            // construction, its toggle handler fires, writes the same value back and syncs again.
            // Values equal to the fields cause nothing.
            IsLiveSegment = liveSegment.Value.Validation;
            IsAutoPage = liveSegment.Value.AutoPage;
            IsSegmentAlert = liveSegment.Value.Alert;
        }

        /// <summary>
        /// Updates the local Validation flag first, then awaits the sync. The two handlers below
        /// follow the same two steps for AutoPage and Alert.
        /// </summary>
        private async void LiveSegment_Toggled(bool b)
        {
            //  ローカル情報更新
            liveSegment.Value.Validation = b;
            //app機器登録情報更新
            await liveSegment.SyncToCycleComputerAsync();
        }

        private async void AutoPage_Toggled(bool b)
        {
            //  ローカル情報更新
            liveSegment.Value.AutoPage = b;
            //app機器登録情報更新
            await liveSegment.SyncToCycleComputerAsync();
        }

        private async void SegmentAlert_Toggled(bool b)
        {
            //  ローカル情報更新
            liveSegment.Value.Alert = b;
            //app機器登録情報更新
            await liveSegment.SyncToCycleComputerAsync();
        }
    }

    #endregion

    #region C057 MMP設定

    /// <summary>
    /// C057画面用ViewModel
    /// </summary>
    public class C057ViewModel : NotifyPropertyChangedBase
    {
        #region Private定義

        /// <summary>
        /// Same attach flag as in the other view models; Refresh is skipped while it is false.
        /// </summary>
        private bool isActive = false;
        /// <summary>
        /// Created from the target cycle computer in the constructor. Its Value holds the seven
        /// numeric MMP settings that are shown and edited here.
        /// </summary>
        private MMPConfig mmpConfig;

        #endregion

        #region Property

        /// <summary>
        /// Text shown for MMPTenSec. Refresh fills it from the number, and the tap handler fills it
        /// from the picker text. The other six properties work the same way.
        /// </summary>
        private string mmpTenSec;
        public string MMPTenSec
        {
            get
            {
                return mmpTenSec;
            }
            set
            {
                if (mmpTenSec != value)
                {
                    mmpTenSec = value;
                    OnPropertyChanged(nameof(MMPTenSec));
                }
            }
        }

        private string mmpThirtySec;
        public string MMPThirtySec
        {
            get
            {
                return mmpThirtySec;
            }
            set
            {
                if (mmpThirtySec != value)
                {
                    mmpThirtySec = value;
                    OnPropertyChanged(nameof(MMPThirtySec));
                }
            }
        }

        private string mmpOneMin;
        public string MMPOneMin
        {
            get
            {
                return mmpOneMin;
            }
            set
            {
                if (mmpOneMin != value)
                {
                    mmpOneMin = value;
                    OnPropertyChanged(nameof(MMPOneMin));
                }
            }
        }

        private string mmpThreeMin;
        public string MMPThreeMin
        {
            get
            {
                return mmpThreeMin;
            }
            set
            {
                if (mmpThreeMin != value)
                {
                    mmpThreeMin = value;
                    OnPropertyChanged(nameof(MMPThreeMin));
                }
            }
        }

        private string mmpFiveMin;
        public string MMPFiveMin
        {
            get
            {
                return mmpFiveMin;
            }
            set
            {
                if (mmpFiveMin != value)
                {
                    mmpFiveMin = value;
                    OnPropertyChanged(nameof(MMPFiveMin));
                }
            }
        }

        private string mmpTenMin;
        public string MMPTenMin
        {
            get
            {
                return mmpTenMin;
            }
            set
            {
                if (mmpTenMin != value)
                {
                    mmpTenMin = value;
                    OnPropertyChanged(nameof(MMPTenMin));
                }
            }
        }

        private string mmpTwentyMin;
        public string MMPTwentyMin
        {
            get
            {
                return mmpTwentyMin;
            }
            set
            {
                if (mmpTwentyMin != value)
                {
                    mmpTwentyMin = value;
                    OnPropertyChanged(nameof(MMPTwentyMin));
                }
            }
        }

        #endregion

        #region Command

        /// <summary>
        /// One command per MMP field, each bound in the constructor to its own tap handler.
        /// </summary>
        public ICommand MMPTenSecCommand { get; }
        public ICommand MMPThirtySecCommand { get; }
        public ICommand MMPOneMinCommand { get; }
        public ICommand MMPThreeMinCommand { get; }
        public ICommand MMPFiveMinCommand { get; }
        public ICommand MMPTenMinCommand { get; }
        public ICommand MMPTwentyMinCommand { get; }

        #endregion

        #region List定義

        /// <summary>
        /// 入力項目単位リスト
        /// </summary>
        private readonly IList<string> pickerList;

        /// <summary>
        /// 入力項目単位付リスト
        /// </summary>
        private readonly IList<string> pickerListWithUnit;
        #endregion

        #region Privete定義
        /// <summary>
        /// Message text built from resources around the range 1 ～ 3000 and the watt unit, the same
        /// bounds that are passed to MakeRange in the constructor.
        /// </summary>
        private readonly string errMsg = AppResources.RangeOfTheValidValues + System.Environment.NewLine + "1 ～ 3000" + AppResources.WattUnit;

        #endregion

        #region コンストラクタ

        /// <summary>
        /// Builds the config, the seven commands and the two picker lists. pickerList holds the
        /// plain number texts, which are parsed back and searched with IndexOf. pickerListWithUnit
        /// holds the entries the popup shows.
        /// </summary>
        public C057ViewModel()
        {
            var cycleComputer = Application.Current.Properties[PropertiesKey.ConfigurationTargetCycleComputer] as CycleComputer;
            mmpConfig = cycleComputer.CreateMMPConfig();

            //  Command assignment
            MMPTenSecCommand = new Command(() => MMPTenSec_Tapped());
            MMPThirtySecCommand = new Command(() => MMPThirtySec_Tapped());
            MMPOneMinCommand = new Command(() => MMPOneMin_Tapped());
            MMPThreeMinCommand = new Command(() => MMPThreeMin_Tapped());
            MMPFiveMinCommand = new Command(() => MMPFiveMin_Tapped());
            MMPTenMinCommand = new Command(() => MMPTenMin_Tapped());
            MMPTwentyMinCommand = new Command(() => MMPTwentyMin_Tapped());

            (pickerList, pickerListWithUnit) = View.NumberPickerListMaker.MakeRange(1, 3000, AppResources.WattUnit);
        }
        #endregion

        #region メソッド

        /// <summary>
        /// Marks the model active and fills the seven display properties at once.
        /// </summary>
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
            if (isActive == false)
                return;

            // ToString gives the plain number text, which is also what pickerList.IndexOf has to
            // find in the tap handlers to preselect the current entry.
            MMPTenSec = mmpConfig.Value.MMPTenSec.ToString();
            MMPThirtySec = mmpConfig.Value.MMPThirtySec.ToString();
            MMPOneMin = mmpConfig.Value.MMPOneMin.ToString();
            MMPThreeMin = mmpConfig.Value.MMPThreeMin.ToString();
            MMPFiveMin = mmpConfig.Value.MMPFiveMin.ToString();
            MMPTenMin = mmpConfig.Value.MMPTenMin.ToString();
            MMPTwentyMin = mmpConfig.Value.MMPTwentyMin.ToString();
        }

        #region 各フィールドイベント
        /// <summary>
        /// Shows the unit list, preselecting the position of the current text in pickerList.
        /// IndexOf returns -1 when the text is not found, for instance before Refresh has run.
        /// </summary>
        private async void MMPTenSec_Tapped()
        {
            await ShowPickerPopupAsync(
                AppResources.MMPs10,
                pickerListWithUnit,
                pickerList.IndexOf(MMPTenSec),
                async (sender, arg) => {
                    if (arg.Update)
                    {
                        // The index refers to the list the popup showed but is read from
                        // pickerList, so both lists must keep the same order and length. For
                        // example, if the chosen entry's plain text is 250, selectedValue is
                        // "250".
                        string selectedValue = pickerList[arg.SelectedIndex];

                        // The parsed number goes into the config while the unparsed text goes to
                        // the display, so both carry the same value. Int32.Parse requires every
                        // pickerList entry to be plain integer text.
                        mmpConfig.Value.MMPTenSec = Int32.Parse(selectedValue);
                        MMPTenSec = selectedValue;
                        // Stamps the update time in local time just before the sync, so the stamp
                        // is already set when the config is synced.
                        mmpConfig.LastUpdateDate = DateTime.Now;
                        await mmpConfig.SyncToCycleComputerAsync();
                    }
                }
            );
        }
        /// <summary>
        /// Same sequence as MMPTenSec_Tapped, applied to MMPThirtySec. The handlers that follow
        /// repeat it for the remaining fields and differ only in the title and the field.
        /// </summary>
        private async void MMPThirtySec_Tapped()
        {
            await ShowPickerPopupAsync(
                AppResources.MMPs30,
                pickerListWithUnit,
                pickerList.IndexOf(MMPThirtySec),
                async (sender, arg) => {
                    if (arg.Update)
                    {
                        string selectedValue = pickerList[arg.SelectedIndex];

                        mmpConfig.Value.MMPThirtySec = Int32.Parse(selectedValue);
                        MMPThirtySec = selectedValue;
                        mmpConfig.LastUpdateDate = DateTime.Now;
                        await mmpConfig.SyncToCycleComputerAsync();
                    }
                }
            );
        }
        private async void MMPOneMin_Tapped()
        {
            await ShowPickerPopupAsync(
                AppResources.MMP1,
                pickerListWithUnit,
                pickerList.IndexOf(MMPOneMin),
                async (sender, arg) => {
                    if (arg.Update)
                    {
                        string selectedValue = pickerList[arg.SelectedIndex];

                        mmpConfig.Value.MMPOneMin = Int32.Parse(selectedValue);
                        MMPOneMin = selectedValue;
                        mmpConfig.LastUpdateDate = DateTime.Now;
                        await mmpConfig.SyncToCycleComputerAsync();
                    }
                }
            );
        }
        private async void MMPThreeMin_Tapped()
        {
            await ShowPickerPopupAsync(
                AppResources.MMP3,
                pickerListWithUnit,
                pickerList.IndexOf(MMPThreeMin),
                async (sender, arg) => {
                    if (arg.Update)
                    {
                        string selectedValue = pickerList[arg.SelectedIndex];

                        mmpConfig.Value.MMPThreeMin = Int32.Parse(selectedValue);
                        MMPThreeMin = selectedValue;
                        mmpConfig.LastUpdateDate = DateTime.Now;
                        await mmpConfig.SyncToCycleComputerAsync();
                    }
                }
            );
        }
        private async void MMPFiveMin_Tapped()
        {
            await ShowPickerPopupAsync(
                AppResources.MMP5,
                pickerListWithUnit,
                pickerList.IndexOf(MMPFiveMin),
                async (sender, arg) => {
                    if (arg.Update)
                    {
                        string selectedValue = pickerList[arg.SelectedIndex];

                        mmpConfig.Value.MMPFiveMin = Int32.Parse(selectedValue);
                        MMPFiveMin = selectedValue;
                        mmpConfig.LastUpdateDate = DateTime.Now;
                        await mmpConfig.SyncToCycleComputerAsync();
                    }
                }
            );
        }
        private async void MMPTenMin_Tapped()
        {
            await ShowPickerPopupAsync(
                AppResources.MMP10,
                pickerListWithUnit,
                pickerList.IndexOf(MMPTenMin),
                async (sender, arg) => {
                    if (arg.Update)
                    {
                        string selectedValue = pickerList[arg.SelectedIndex];

                        mmpConfig.Value.MMPTenMin = Int32.Parse(selectedValue);
                        MMPTenMin = selectedValue;
                        mmpConfig.LastUpdateDate = DateTime.Now;
                        await mmpConfig.SyncToCycleComputerAsync();
                    }
                }
            );
        }
        private async void MMPTwentyMin_Tapped()
        {
            await ShowPickerPopupAsync(
                AppResources.MMP20,
                pickerListWithUnit,
                pickerList.IndexOf(MMPTwentyMin),
                async (sender, arg) => {
                    if (arg.Update)
                    {
                        string selectedValue = pickerList[arg.SelectedIndex];

                        mmpConfig.Value.MMPTwentyMin = Int32.Parse(selectedValue);
                        MMPTwentyMin = selectedValue;
                        mmpConfig.LastUpdateDate = DateTime.Now;
                        await mmpConfig.SyncToCycleComputerAsync();
                    }
                }
            );
        }
        #endregion
        #endregion
    }

    #endregion

    #region C058 SyvoTorアカウント表示

    /// <summary>
    /// SyvoTorアカウント表示 の表示用ViewModel.
    /// </summary>
    public class C058ViewModel : NotifyPropertyChangedBase
    {
        #region 表示用プロパティ定義

        /// <summary>
        /// ニックネーム
        /// </summary>
        private string name;
        /// <summary>
        /// Nickname shown on the page. It is set from the fetched user data, or from the account's
        /// stored nickName when that fetch returns null.
        /// </summary>
        public string Name
        {
            get
            {
                return this.name;
            }

            set
            {
                if (this.name != value)
                {
                    this.name = value;
                    OnPropertyChanged(nameof(this.Name));
                }
            }
        }

        /// <summary>
        /// Navigation stack used to pop this page after a successful logout or when no account is
        /// found on attach.
        /// </summary>
        private INavigation Navigation;

        #endregion

        #region コマンド定義

        //  ログアウト
        public ICommand LogOutCommand { get; }

        #endregion

        #region コンストラクタ

        /// <summary>
        /// Keeps the navigation for the later pops and binds the logout command.
        /// </summary>
        public C058ViewModel(INavigation navigation)
        {
            Navigation = navigation;

            //  Command
            LogOutCommand = new Command(() => LogOut_Tapped());
        }

        #endregion

        /// <summary>
        /// Asks for confirmation, then logs out inside
        /// PopupUtility.ExecuteAsyncTaskWithActiveIndicatiorAsync and leaves the page when logout
        /// succeeds.
        /// </summary>
        private async void LogOut_Tapped()
        {
            // DisplayAlert with accept and cancel buttons returns true only when the accept
            // button, labelled with the logout text, is pressed.
            var choice = await Application.Current.MainPage.DisplayAlert(String.Empty, AppResources.AskSyvoTorLogout, AppResources.SyvoTorLogout, AppResources.Cancel);

            if(choice)
            {
                await View.Popup.PopupUtility.ExecuteAsyncTaskWithActiveIndicatiorAsync(async() =>
                {
                    // The account is fetched again at this point rather than kept from
                    // OnAttachViewAsync, so the logout uses whatever the accessor holds now.
                    var account = App.GetSyvoTorAccessor().GetAccount(false);
                    // LogoutAsync reports success as a bool. On true the page is popped; otherwise
                    // an alert with a fixed English message is shown and the page stays.
                    if (await App.GetSyvoTorAccessor().LogoutAsync(account))
                    {
                        await NavigationU.SafePopAsync(Navigation, typeof(C058), null);
                    }
                    else
                    {
                        await Application.Current.MainPage.DisplayAlert("", "Logout failure.", AppResources.OK);
                    }
                });
            }
        }

        /// <summary>
        /// Refreshes the nickname through GetUsersAsync when an account exists, and pops the page
        /// when GetAccount returns null.
        /// </summary>
        public async Task OnAttachViewAsync()
        {
            var account = App.GetSyvoTorAccessor().GetAccount(false);
            if(account != null)
            {
                // When users is non-null, the fetched nickname is both shown and copied into the
                // account, which is then handed back to the accessor through UpdateAccount.
                var users = await SyvoTorViewModel.GetUsersAsync(true, true);
                if(users != null)
                {
                    Name = users.Nickname;
                    account.nickName = users.Nickname;
                    App.GetSyvoTorAccessor().UpdateAccount(account);
                }
                else
                {
                    // A null result from GetUsersAsync falls back to the nickname the account
                    // already carries, so the page still shows a name.
                    Name = account.nickName;
                }
            }
            else
            {
                // SyvoTor未ログイン時は画面遷移
                await NavigationU.SafePopAsync(Navigation, typeof(C058), null);
            }
        }
    }

    #endregion

    #region C059 管理者設定

    /// <summary>
    /// Holds two commands, each pushing another page onto the navigation passed to the constructor.
    /// </summary>
    public class C059ViewModel : NotifyPropertyChangedBase
    {
        #region コマンド系

        /// <summary>
        /// デフォルトレイアウトボタンイベント
        /// </summary>
        public ICommand DefaultLayoutCommand { get; }

        /// <summary>
        /// 設定値呼び出しボタンイベント
        /// </summary>
        public ICommand CurrentSettingCommand { get; }

        #endregion

        /// <summary>
        /// The navigation argument is captured by both command lambdas rather than being kept in a
        /// field.
        /// </summary>
        public C059ViewModel(INavigation navigation)
        {
            //  Command assignment
            DefaultLayoutCommand = new Command(async() =>
            {
                // Pushes a new C029 through NavigationU.SafePushAsync each time the command runs.
                await NavigationU.SafePushAsync(navigation, new C029());
            });
            CurrentSettingCommand = new Command(async() =>
            {
                // Pushes a new C025, created with false as its constructor argument.
                await NavigationU.SafePushAsync(navigation, new C025(false));
            });
        }
    }
    #endregion
}
