using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DeviceApp.Common;
using DeviceApp.Resource;
using DeviceApp.Model.CycleComputer;
using DeviceApp.Model.CycleComputer.Config.Bikes;
using DeviceApp.Model.CycleComputer.Config.System;
using DeviceApp.View.Popup;
using DeviceApp.ViewModel;
using System;
using System.Linq;
using Rg.Plugins.Popup.Services;
using DeviceApp.ViewModel.Types;
using System.Collections.Generic;
using CacheDataProvider;
using CacheDataProvider.Table;

namespace DeviceApp.View
{
	/// <summary>
    /// 設定メインページ
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class C002 : ControlAppContentPage
    {
        /// <summary>
        ///単位情報固定値
        /// </summary>
        private SystemConfig1 system1Config;

        /// <summary>
        ////車種情報データ（サイクルコンピュータ用(編集用)）
        /// </summary>
        private Bike CurrentBike;

        /// <summary>
        /// サイクルコンピュータ設定クラス
        /// </summary>
        private readonly CycleComputer CycleComputer;

        /// <summary>
        /// 車種情報
        /// </summary>
        private AllBikesConfig AllBikes;

        /// <summary>
        /// 各画面自動遷移設定データ
        /// </summary>
        private TrainingConfig TrainingConfig;

        /// <summary>
        /// コース系表示共通設定データ
        /// </summary>
        private CourseConfig CourseConfig;

        /// <summary>
        /// 車種選択ピッカーのリスト
        /// </summary>
        private IList<string> BikePickerList;

        /// <summary>
        /// カウントダウン時間表示のリスト
        /// </summary>
        private readonly IList<string> CountDownTimePickerList;

        /// <summary>
        /// インテナンスによる初期化フラグ
        /// </summary>
        private bool IsInitialized;

        //SIか
        private bool isSI;
        private string distanceUnit;
        private int distanceMax;
        private string TotalDistanceFormat;
        private bool isSecond;

#if C002_OTHER_VERSION // another version's format fields: C002.BikeSelection.cs holds this version's
        /// <summary>
        /// Index {0} is never used in this format. The picker text only shows the name ({1}), while
        /// the number argument is still passed so the text lines up with the bike position.
        /// </summary>
        private static readonly String BikeNameString = AppResources.Dm07_Param1 + @" : {1}";
        private static readonly String TirePerimeterFormat = @"{0} " + AppResources.MilliUnit;
        private static readonly String TotalTimeFormat     = @"{0} " + AppResources.Hour;
#endif

        /// <summary>
        /// サイクルコンピュータの状態変更によって呼ばれる処理.
        /// </summary>
        private void ChangeConnectionStateCycleComputer(object sender, CycleComputerEventArgs e)
        {
            // Controls that need a live link are enabled only in the CONNECTED state. Any other state
            // greys them out.
            SetGrayOut(e.State == DEVICE_STATUS.CONNECTED);
        }

        private void SetGrayOut(bool isCycleComputerConnected)
        {
            // Connection events can arrive off the UI thread, so control state is changed on the
            // main thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                WiFi.IsGrayOut = !isCycleComputerConnected;
                sNorthUp.IsGrayOut = !isCycleComputerConnected;
                BikeTotalDistance.IsGrayOut = !isCycleComputerConnected;
                BikeTotalTime.IsGrayOut = !isCycleComputerConnected;
            });
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public C002()
        {
            InitializeComponent();
            // The target device must already be stored in the application properties under this
            // key. If it is missing, the next line fails with a null reference.
            CycleComputer = Application.Current.Properties[PropertiesKey.ConfigurationTargetCycleComputer] 
                                as CycleComputer;

            AllBikes = CycleComputer.CreateAllBikesConfig();
            SetUnit();

            // メニュー表示用のカバー画面を消す
            NavigationPage.SetHasBackButton(this, false);

            // 閉じるボタン
            ToolbarItem closeButton = new ToolbarItem()
            {
                Text = AppResources.Close,
                Priority = 1
            };
            closeButton.Clicked += async (s, e) =>
            {
                await NavigationU.SafePopModalAsync(Navigation, typeof(C002));
            };
            // Inserted at index 0 so that RegisteredJumpToDefinition can remove this exact item
            // with RemoveAt(0).
            this.ToolbarItems.Insert(0, closeButton);

            // ピッカーのリストを生成
            BikePickerList = AllBikes.GetAllBikeNames().Select((name, i) => string.Format(BikeNameString, i + 1, name)).ToList();
            CountDownTimePickerList = CountDownTimePickerList = CacheDataDefineExtends.ToTextList(EnumUtility.AsEnumerable<COUNTDOWN_TIME>());

            //車種自動選択
            sAutoSelect.IsToggled = AllBikes.Value.AutoSelect;

            //自動画面切り替え
            TrainingConfig = CycleComputer.CreateTrainingConfig();
            sAutoPage.IsToggled = TrainingConfig.Value.AutoPage;

            //コース表示設定設定
            CourseConfig = CycleComputer.CreateCourseConfig();
            sNavigation.IsToggled        = CourseConfig.Value.Navigation;
            sCueAlert.IsToggled          = CourseConfig.Value.CueAlert;
            sCourseOutAlert.IsToggled    = CourseConfig.Value.CourseOutAlert;
            sAutoCornerScale.IsToggled   = CourseConfig.Value.AutoCornerScale;
            sNorthUp.IsToggled           = CourseConfig.Value.NorthUp;
            sAutoCuePoint.IsToggled      = CourseConfig.Value.AutoCuePoint != THREE_STATE.OFF;

            sensor.Tapped += OnClickedSensor;
            sltool.Tapped += OnClickedTool;
            GPS.Tapped += OnClickedGPS;
            sldisplay.Tapped += OnClickedDisplay;
            slsound.Tapped += OnClickedSound;
            slgear.Tapped += OnClickedGear;
            slalert.Tapped += OnClickedAlert;
            WiFi.Tapped += OnClickedWiFi;
            slcyclo.Tapped += OnClickedSyvoTor;
            slsystem.Tapped += OnClickedSystem;
            sldevice.Tapped += OnClickedDevice;
            sllog.Tapped += OnClickedLog;
            slrider.Tapped += OnClickedRider;
            slaverage.Tapped += OnClickedAverage;
            sllivesegment.Tapped += OnClickedLiveSegment;

            TirePerimeter.Tapped += OnTappedTirePerimeter;
            BikeName.Tapped += OnTappedBikeName;
            BikeTotalDistance.Tapped += OnTappedBikeTotalDistance;
            BikeTotalTime.Tapped += OnTappedBikeTotalTime;
            SelectBike.Tapped += OnTappedSelectBike;
            CountDownTime.Tapped += OnTappedCountDownTime;

            SetGrayOut(CycleComputer.GetConnectionStatus() == DEVICE_STATUS.CONNECTED);
        }

        /// <summary>
        /// スペシャルチュートリアルから渡ってくるボタンタグと、ボタンのディクショナリ
        /// </summary>
        protected override void RegisteredJumpToDefinition()
        {
            Definitions.JumpToDictionary = new Dictionary<string, Element>()
            {                                
                {AppResources.C002AutoSelect, sAutoSelect },                             //車種自動選択
                {AppResources.C002BikeSelect, SelectBike },                              //使用車種選択
                {AppResources.WheelCircumference, TirePerimeter },                       //タイヤ周長
                {AppResources.C002BikeName, BikeName },                                  //自転車名
                {AppResources.C002BikeTotalDistance, BikeTotalDistance },                //自転車走行距離
                {AppResources.C002BikeTotalTime, BikeTotalTime },                        //自転車走行時間
                {AppResources.TotalDistance, TotalDistance },                            //トータル走行距離
                {AppResources.TotalTime, TotalTime },                                    //トータル走行時間
                {AppResources.C002AutoChangePage, sAutoPage },                           //各画面自動切り替え
                {AppResources.C002CountDownTime, CountDownTime },                        //煽りカウントダウン時間
                {AppResources.C002TurnGuide, sNavigation },                              //コース表示(地図表示ON/OFF)
                {AppResources.C002CuePointAlert, sCueAlert },                            //コース表示(キューポイント表示ON/OFF)
                {AppResources.C002CourseOutAlert, sCourseOutAlert },                     //コース表示(コースアウト警告ON/OFF)
                {AppResources.C002AutoCornerScale, sAutoCornerScale },                   //自動ズーム
                {AppResources.NorthUp, sNorthUp },                                       //ノースアップ
                {AppResources.AutoCuePoint, sAutoCuePoint }                              //キューポイント自動生成
            };

            Definitions.ScrollViewForJumpTo = scrollView;

            // When the page is opened as a jump target it gets a normal back button and drops the
            // close button added in the constructor.
            NavigationPage.SetHasBackButton(this, true);

            this.ToolbarItems.RemoveAt(0);
        }

        /// <summary>
        /// 表示時初期処理
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Subscribed on appearing and removed in OnDisappearing, so a hidden page does not
            // receive state changes and is not kept alive by the event.
            CycleComputer.ChangeConnectionStateEvent += ChangeConnectionStateCycleComputer;
            // Units are read again on every appearance because the unit setting may have changed
            // on another page.
            SetUnit();
            await Refresh();
            // Set only after the first full Refresh has completed.
            IsInitialized = true;
        }

        /// <summary>
        /// 値を更新
        /// </summary>
        private async Task Refresh()
        {
            //最新の車種情報をする
            AllBikes = CycleComputer.CreateAllBikesConfig();
            // This is overwritten again a few lines below. The displayed name and circumference
            // come from the second instance.
            CurrentBike = CycleComputer.CreateCurrentBike();

            // 車種書き換え後のピッカー用リストを生成
            BikePickerList = AllBikes.GetAllBikeNames().Select((name, i) => string.Format(BikeNameString, i + 1, name)).ToList();

            //車種自動選択SW
            var autoSelect = AllBikes.Value.AutoSelect;
            sAutoSelect.IsToggled = autoSelect;

            //最新車種の車輪周長
            CurrentBike = CycleComputer.CreateCurrentBike();
            var bikeName = CurrentBike.Value.BikeName;
            var tirePerimeter = CurrentBike.Value.TirePerimeter;

            //カレント自転車名と車輪周長を表示
            BikeName.Value = bikeName;
            TirePerimeter.Value = string.Format(TirePerimeterFormat, tirePerimeter);

            //GPS
            var config = CurrentBike.CreateGPSConfig();
            GPS.Value = config.Value.Validation ? AppResources.ON2: AppResources.OFF;

            //各表示モード自動切り替え
            TrainingConfig = CycleComputer.CreateTrainingConfig();
            var autoPage = TrainingConfig.Value.AutoPage;
            var countDownTimeType = (int)TrainingConfig.Value.CountDownTimeType;
            sAutoPage.IsToggled = autoPage;
            CountDownTime.Value = countDownTimeType.ToString();

            //WiFi接続情報
            var wifiConfig = CycleComputer.CreateWifiConfig();
            WiFi.Value = wifiConfig.Value.Validation ? AppResources.ON2 : AppResources.OFF;

            //コース系表示共通設定
            CourseConfig = CycleComputer.CreateCourseConfig();
            var navigation = CourseConfig.Value.Navigation;
            var cueAlert = CourseConfig.Value.CueAlert;
            var courseOutAlert = CourseConfig.Value.CourseOutAlert;
            var autoCornerScale = CourseConfig.Value.AutoCornerScale;
            var northUp = CourseConfig.Value.NorthUp;
            var autoCuePoint = CourseConfig.Value.AutoCuePoint != THREE_STATE.OFF;
            sNavigation.IsToggled = navigation;
            sCueAlert.IsToggled = cueAlert;
            sCourseOutAlert.IsToggled = courseOutAlert;
            sAutoCornerScale.IsToggled = autoCornerScale;
            sNorthUp.IsToggled = northUp;
            sAutoCuePoint.IsToggled = autoCuePoint;

            //走行情報
            BikeDrivingInfo info = CurrentBike.CreateBikeDrivingInfo();
            // The driving info is pulled from the device before it is shown. A failed sync greys
            // out the edit rows even while the link reports CONNECTED.
            bool isSynced = await info.SyncFromCycleComputerAsync();
            SetGrayOut(isSynced && CycleComputer.GetConnectionStatus() == DEVICE_STATUS.CONNECTED);
            int bikeDistance = info.Value.Distance;
            // Stored distance is in kilometres and is converted for display only when the unit is
            // not SI.
            BikeTotalDistance.Value = (isSI ? bikeDistance : KilometerToMile(bikeDistance)).ToString();
            BikeTotalDistance.SubValue = distanceUnit;
            BikeTotalTime.Value = info.Value.Time.ToString();

            // 選択車種
            int totalDistance = AllBikes.GetTotalDistance();
            int totalTime = AllBikes.GetTotalTime();

            //台数が０台である場合はIndexOutOfBoundsExceptionが発生するため対策
            if (BikePickerList.Count != 0)
            {
                // CurrentBikeID is 1-based while the picker list is 0-based, so ID 1 maps to index
                // 0. The ID must not exceed the number of bikes, or indexing throws even when the
                // list is non-empty.
                SelectBike.Value = BikePickerList[AllBikes.Value.CurrentBikeID - 1];
            }

            if (!isSI)
            {
                totalDistance = KilometerToMile(totalDistance);
            }

            //トータル走行距離
            TotalDistance.Value = string.Format(TotalDistanceFormat, totalDistance);

            //トータル走行時間
            TotalTime.Value = string.Format(TotalTimeFormat, totalTime);
        }

        /// <summary>
        /// 非表示時の処理
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            CycleComputer.ChangeConnectionStateEvent -= ChangeConnectionStateCycleComputer;
        }

        /// <summary>
        /// キロをマイルに変換
        /// </summary>
        /// <param name="km"></param>
        /// <returns></returns>
        private int KilometerToMile(int km)
        {
            // Device distances are whole kilometres, rounded half away from zero. For example, 100
            // km × 0.621371 = 62.1371, which shows as 62 mi.
            return (int)Math.Round(km * 0.621371, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// マイルをキロに変換
        /// </summary>
        /// <param name="mile"></param>
        /// <returns></returns>
        private int MileToKilometer(int mile)
        {
            // This is the inverse of KilometerToMile, so a round trip can drift by one. For
            // example, 62 mi / 0.621371 = 99.779, stored as 100 km; 63 mi gives 101.39, stored as
            // 101 km.
            return (int)Math.Round(mile / 0.621371, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// 単位を設定
        /// </summary>
        private void SetUnit()
        {
            system1Config = CycleComputer.CreateSystemConfig1();
            isSI = system1Config.Value.UnitType == UNIT_TYPE.SI;
            distanceUnit = isSI ? AppResources.KilometerUnit : AppResources.MileUnit;
            //時間は未指定
            TotalDistanceFormat = "{0} " + distanceUnit;
            // The distance limit follows the unit. 999999 km works out to about 621371 mi at
            // 0.621371 mi per km, so both ranges cover the same stored span.
            distanceMax = isSI ? 999999 : 621371;
        }

        protected override void SyncEvent(object sender, Tuple<CycleComputer.Sync, Bike> e)
        {
            base.SyncEvent(sender, e);
            // Only the end of a sync triggers a reload, which is posted to the UI thread because
            // the event may arrive from another thread.
            if (e.Item1 == CycleComputer.Sync.End)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Refresh();
                });
            }
        }

        /// <summary>
        /// タイヤ周長をタップしたときの処理
        /// </summary>
        /// <param name="s"></param>
        /// <param name="e"></param>
        private async void OnTappedTirePerimeter(object s, EventArgs e)
        {
            String sendMessage = AppResources.WheelCircumference + GetType().Name;
            // Subscribing happens before the popup is pushed, so a result sent while the popup
            // closes is not lost. The message key adds the page type name, which keeps it apart
            // from other pages that use the same resource text.
            MessagingCenter.Subscribe<NumberPicker4Plus1ViewModel, NumberPicker4Plus1.NumberPicker4Plus1Result>(this, sendMessage, async (sender, arg) =>
            {
                if (arg.Update)
                {
                    float result = arg.Value;

                    CurrentBike.Value.TirePerimeter = result;
                    await CurrentBike.SyncToCycleComputerAsync();

                    //最後に表示更新
                    TirePerimeter.Value = string.Format(TirePerimeterFormat, result);
                }
                // The subscription is removed on every reply, whether or not it was an update.
                // Each tap therefore handles exactly one result, and repeated taps do not stack
                // handlers.
                MessagingCenter.Unsubscribe<NumberPicker4Plus1ViewModel, NumberPicker4Plus1.NumberPicker4Plus1Result>(this, sendMessage); //これがないと画面が何回でも動く
            }, null);
            // Wheel circumference is limited to 1 to 3000 mm in the picker.
            NumberPicker4Plus1 counter = new NumberPicker4Plus1(AppResources.WheelCircumference, TirePerimeter.Value, AppResources.MilliUnit, sendMessage,1f,3000f);
            await PopupNavigation.Instance.PushAsync(counter);
        }

        /// <summary>
        /// 自転車名をタップしたときの処理
        /// </summary>
        /// <param name="s"></param>
        /// <param name="e"></param>
        private async void OnTappedBikeName(object s, EventArgs e)
        {
            var param = new EditorPopup.TextParam.Builder().
                Title(AppResources.C002BikeName).
                Message(AppResources.C002BikeName + GetType().Name).
                Value(BikeName.Value).
                MinLength(0).
                MaxLength(128).
                Build();
            // Here the popup is pushed before the subscription is made, which is the reverse of
            // the numeric pickers on this page.
            await PopupNavigation.Instance.PushAsync(new EditorPopup(param));
            MessagingCenter.Subscribe<EditorPopupViewModel, EditorPopupResult>(this
                                                                 , AppResources.C002BikeName + GetType().Name
                                                                 , async (sender, arg) =>
                                                                   {
                                                                       if (arg.Update)
                                                                       {
                                                                           CurrentBike.Value.BikeName = arg.EditText;
                                                                           await CurrentBike.SyncToCycleComputerAsync();
                                                                           //最後に表示更新
                                                                           BikeName.Value = CurrentBike.Value.BikeName;
                                                                           //車種名称フィールドも紐付け更新する場合は↓
                                                                           //0だとIndexOutOfBoundsExceptionが発生するため対策
                                                                           if (BikePickerList.Count != 0)
                                                                           {
                                                                               // Only a BikeMultipleConfig has a BikeID. The cast
                                                                               // throws if the current bike's value is of another
                                                                               // type.
                                                                               var bikeId = ((BikeMultipleConfig)CurrentBike.Value).BikeID;
                                                                               var newText = string.Format(BikeNameString, bikeId, CurrentBike.Value.BikeName);
                                                                               // The cached picker entry is rewritten in place, so
                                                                               // the picker shows the new name without a full
                                                                               // Refresh.
                                                                               BikePickerList[bikeId - 1] = newText;
                                                                               SelectBike.Value = newText;
                                                                           }
                                                                       }
                                                                       MessagingCenter.Unsubscribe<EditorPopupViewModel, EditorPopupResult>(
                                                                                                    this, AppResources.C002BikeName + GetType().Name);
                                                                   }
                                                                   , null);
        }

        /// <summary>
        /// 自転車総走行距離をタップしたときの処理
        /// </summary>
        /// <param name="s"></param>
        /// <param name="e"></param>
        private async void OnTappedBikeTotalDistance(object s, EventArgs e)
        {
            String sendMessage = AppResources.C002BikeTotalDistance + GetType().Name;
            BikeDrivingInfo info = CurrentBike.CreateBikeDrivingInfo();
            MessagingCenter.Subscribe<NumberPicker6ViewModel, NumberPicker6.NumberPicker6Result>(this, sendMessage, async (sender, arg) =>
            {
                if (arg.Update)
                {
                    int result = arg.Value;

                    //算出項目表示更新
                    BikeTotalDistance.Value = result.ToString();

                    //マイルであればキロに変換
                    if (!isSI)
                    {
                        // The popup edits the value in the displayed unit, but the device stores
                        // kilometres. The display is set from the raw miles first, and only the
                        // stored value is converted.
                        result = MileToKilometer(result);
                    }

                    // The edit goes into a BikeDrivingInfo created when the tap happened. A sync
                    // that finishes in between is not reflected in this object before it is
                    // written back.
                    info.Value.Distance = result;
                    await info.SyncToCycleComputerAsync();

                    //最後に表示更新
                    int totalDistance = AllBikes.GetTotalDistance();
                    //トータル走行距離
                    if (!isSI)
                    {
                        totalDistance = KilometerToMile(totalDistance);
                    }
                    TotalDistance.Value = string.Format(TotalDistanceFormat, totalDistance);
                }
                MessagingCenter.Unsubscribe<NumberPicker6ViewModel, NumberPicker6.NumberPicker6Result>(this, sendMessage); //これがないと画面が何回でも動く
            }, null);
            NumberPicker6 counter = new NumberPicker6(AppResources.C002BikeTotalDistance,BikeTotalDistance.Value
                            ,distanceUnit,sendMessage, 0 , distanceMax);
            await PopupNavigation.Instance.PushAsync(counter);
        }

        /// <summary>
        /// 自転車総走行時間をタップしたときの処理
        /// </summary>
        /// <param name="s"></param>
        /// <param name="e"></param>
        private async void OnTappedBikeTotalTime(object s, EventArgs e)
        {
            String sendMessage = AppResources.C002BikeTotalTime + GetType().Name;
            BikeDrivingInfo info = CurrentBike.CreateBikeDrivingInfo();
            MessagingCenter.Subscribe<NumberPicker6ViewModel, NumberPicker6.NumberPicker6Result>(this, sendMessage, async (sender, arg) =>
            {
                if (arg.Update)
                {
                    int result = arg.Value;

                    info.Value.Time = result;
                    await info.SyncToCycleComputerAsync();

                    //最後に表示更新
                    BikeTotalTime.Value = result.ToString();
                    int totalTime = AllBikes.GetTotalTime();
                    //トータル走行時間
                    TotalTime.Value = string.Format(TotalTimeFormat, totalTime);
                }
                MessagingCenter.Unsubscribe<NumberPicker6ViewModel, NumberPicker6.NumberPicker6Result>(this, sendMessage); //これがないと画面が何回でも動く
            }, null);
            // Riding time is edited as whole hours from 0 to 999999 and is stored without
            // conversion.
            NumberPicker6 counter = new NumberPicker6(AppResources.C002BikeTotalTime,BikeTotalTime.Value
                            ,AppResources.Hour,sendMessage,0, 999999);
            await PopupNavigation.Instance.PushAsync(counter);
        }

        /// <summary>
        /// 使用車種をタップしたときの処理
        /// </summary>
        /// <param name="s"></param>
        /// <param name="e"></param>
        private async void OnTappedSelectBike(object s, EventArgs e)
        {
            // With no bikes the tap is ignored. The index below would otherwise be -1 or out of
            // range.
            if (BikePickerList.Count != 0)
            {
                MessagingCenter.Subscribe<PickerPopupViewModel, PickerPopupResult>(this, AppResources.C002BikeSelect, async (sender, arg) =>
                {
                    // The picker reports a 0-based index and bike IDs are 1-based, so the third
                    // entry (index 2) becomes bike ID 3. Picking the bike that is already current
                    // does nothing; only the unsubscribe below runs.
                    var changedBikeId = arg.SelectedIndex + 1;
                    if (arg.Update && AllBikes.Value.CurrentBikeID != changedBikeId)
                    {
#if C002_OTHER_VERSION // another version's bike switch: C002.BikeSelection.cs's ChangeSelectBikeAsync is this version's
                        await PopupUtility.ExecuteAsyncTaskWithActiveIndicatiorAsync(async () =>
                        {
                            if (CycleComputerConnectionStatePresenter != null)
                            {
                                // Leaving the connection-state presenter is blocked while the bike
                                // switch talks to the device. It is re-enabled after Refresh
                                // has been started, or when any awaited step throws.
                                CycleComputerConnectionStatePresenter.CanEscape = false;
                            }
                            try
                            {
                            // The new current ID is written to the device before the boot command
                            // and restart of sync. The two steps after it depend on the device
                            // already having the new bike selected.
                            AllBikes.Value.CurrentBikeID = changedBikeId;
                            await AllBikes.SyncToCycleComputerAsync();
                            //開始コマンドでオートスリープ防止
                            await CycleComputer.SyncBootAsync();

                            EventManager eventManater = new EventManager(CycleComputer.CreateControlSetting());
                            // This expects the app properties to hold a Tuple<bool, bool> under
                            // this key. If the entry is missing or of another type, boms is null
                            // and the next line throws inside the activity indicator task.
                            Tuple<bool, bool> boms = ((Application)Application.Current).Properties[PropertiesKey.CurrentBleOperationStatus] as Tuple<bool, bool>;
                            await eventManater.PushCloseAsync(true, boms.Item1);

                            await CycleComputer.StartSyncAsync();

                            //最後に表示更新
                            Refresh();
                            }
                            finally
                            {
                                if (CycleComputerConnectionStatePresenter != null)
                                {
                                    CycleComputerConnectionStatePresenter.CanEscape = true;
                                }
                            }
                        });
#else
                        await PopupUtility.ExecuteAsyncTaskWithActiveIndicatiorAsync(() => ChangeSelectBikeAsync(changedBikeId, arg));
#endif
                    }
                    MessagingCenter.Unsubscribe<PickerPopupViewModel, PickerPopupResult>(this, AppResources.C002BikeSelect);
                }, null);

                // The current bike, 1-based, is preselected at its 0-based position.
                int index = AllBikes.Value.CurrentBikeID - 1;
                await PopupNavigation.Instance.PushAsync(new WidePickerPopup(AppResources.C002BikeSelect, BikePickerList, index));
            }
        }
    }
}
