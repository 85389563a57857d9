/*
 * Shows the sensors set up on the current bike of the cycle computer held in the app properties,
 * and keeps their state refreshed while the page is visible. Appearing and resuming rebuild the
 * list through InitializeSensorStatus and then start a timer; each tick rereads every listed
 * sensor on the main thread. Disappearing and sleeping clear the visibility flag and stop that
 * timer. The flags isAppearing, isInitialized and isUpdating are shared between these paths to
 * gate the timer, list taps and overlapping refreshes. Tapping an item opens a detail page chosen
 * by its sensor type.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Input;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using DeviceApp.Common;
using DeviceApp.Model.CycleComputer;
using DeviceApp.Model.CycleComputer.Config;
using DeviceApp.Model.CycleComputer.Config.Bikes;
using DeviceApp.ViewModel.Types;

namespace DeviceApp.View
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class C040 : ControlAppContentPage
	{
		private bool searching = false;
		private readonly CycleComputer cycleComputer;
		private readonly BikeSensors bikeSensors;
		private System.Timers.Timer timer;
		/// <summary>
		/// Set true in OnAppearing and OnResume and false in OnDisappearing and OnSleep. StartTimer
		/// creates a timer only while it is true, and StopTimer removes one only while it is false.
		/// </summary>
		private bool isAppearing;
		/// <summary>
		/// Set only at the end of InitializeSensorStatus and cleared on disappear, sleep and
		/// disconnect. Taps on the list are therefore ignored while the list is being rebuilt.
		/// </summary>
		private bool isInitialized;
		private bool isUpdating;

		// メニュー表示用リスト
		public ObservableCollection<C040SensorListData> SensorListData
		{
			get { return this.sensorListData; }
			// A null assignment is ignored. Each accepted assignment replaces the whole collection
			// and raises a single change notification.
			private set { if (value != null) { this.sensorListData = value; this.OnPropertyChanged("SensorListData"); } }
		}
		public ObservableCollection<C040SensorListData> sensorListData =
			new ObservableCollection<C040SensorListData>();

		// センサー追加ボタンをタップしたときに呼ばれるコマンド
		public ICommand AddSensorCommand { get; }

		// センサー検索中かどうか
		public bool SearchingIndicator
		{
			get { return this.searching; }
			private set { if (searching != value) { searching = value; this.OnPropertyChanged("SearchingIndicator"); } }
		}

		// グレーアウトするかどうか
		public bool IsGrayOut
		{
			get { return this.isGrayOut; }
			private set { if (isGrayOut != value) { isGrayOut = value; this.OnPropertyChanged("IsGrayOut"); } }
		}
		/// <summary>
		/// Starts true, so the list stays grayed out until InitializeSensorStatus or a connection
		/// event sets it from IsConnect.
		/// </summary>
		private bool isGrayOut = true;

		/// <summary>
		/// Evaluated on every read, so it always reflects the status the cycle computer reports at
		/// that moment.
		/// </summary>
		public bool IsConnect => cycleComputer.GetConnectionStatus() == CacheDataProvider.DEVICE_STATUS.CONNECTED;

		// コンストラクター

		public C040()
		{
			this.InitializeComponent();

			// カレントプロパティからCycleComputerインスタンスを取得し、コマンドを生成
			this.cycleComputer = App.Current.Properties[PropertiesKey.ConfigurationTargetCycleComputer] as CycleComputer;
			// Built once from the bike that is current at construction, and reused by every later
			// InitializeSensorStatus.
			this.bikeSensors = this.cycleComputer.CreateCurrentBike().CreateBikeSensors();
			this.AddSensorCommand = new Command(async () =>
			{
				await NavigationU.SafePushAsync(this.Navigation, new C023());
			});

			// The page is its own binding context, so the XAML binds directly to these properties.
			this.BindingContext = this;
		}

		// イベントハンドラー

		protected override async void OnAppearing()
		{
			base.OnAppearing();

			this.isAppearing = true;

			App.RegisterLifeCycle(this);

			// Paired with the removal in OnDisappearing. OnSleep leaves the subscription in place,
			// so OnResume does not add it again.
			cycleComputer.ChangeConnectionStateEvent += this.ChangeConnectionStateCycleComputer;

			await InitializeSensorStatus();

			// Must run after the list is rebuilt, because StartTimer sizes its interval from the
			// sensor count. With an empty list, no timer starts.
			StartTimer();
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();

			this.isAppearing = false;
			this.isInitialized = false;

			App.UnregisterLifeCycle(this);

			cycleComputer.ChangeConnectionStateEvent -= this.ChangeConnectionStateCycleComputer;

			StopTimer();
		}

		public override async void OnResume()
		{
			base.OnResume();

			this.isAppearing = true;

			// 接続完了後のキャッシュ取得タイミングを遅延させるため遅延呼出処理
			await Task.Delay(2000);

			await InitializeSensorStatus();

			StartTimer();
		}

		public override void OnSleep()
		{
			base.OnSleep();

			this.isAppearing = false;
			this.isInitialized = false;

			StopTimer();
		}

		private void StartTimer()
		{
			// Locking the page serializes timer creation and teardown between StartTimer and
			// StopTimer.
			lock (this)
			{
				if (this.timer == null && this.isAppearing && this.IsConnect)
				{
					int sensorCount = this.SensorListData?.Count ?? 0;
					if (sensorCount > 0)
					{
						Logger.D("Start sensor elapsed timer");
						// The interval grows with the list. For example, 3 sensors give 3 * 800 +
						// 1500 = 3900 ms.
						this.timer = new Timer(sensorCount * 800 + 1500);
						this.timer.Elapsed += Timer_Elapsed;
						this.timer.Start();
					}
				}
			}
		}

		private void StopTimer()
		{
			lock (this)
			{
				// Because of the isAppearing check, the timer is only torn down once the page is
				// no longer visible.
				if (this.timer != null && !this.isAppearing)
				{
					Logger.D("Stop sensor elapsed timer");
					this.timer.Stop();
					this.timer.Elapsed -= Timer_Elapsed;
					this.timer.Dispose();
					this.timer = null;
				}
			}
		}

		private async Task InitializeSensorStatus()
		{
			// 最初に一旦クリア
			this.SensorListData = new ObservableCollection<C040SensorListData>();
			this.IsGrayOut = true;
			this.SearchingIndicator = true;

			IReadOnlyList<ISensorConfigable> configables = null;

			// キャッシュ初期化直後はConfigが取得できないことがあるので、取得できるまでループさせる
			while (configables == null)
			{
				// Each attempt runs GetSensorConfigables under the cycle computer's semaphore. The
				// loop retries without limit until a non-null list comes back.
				configables = await this.cycleComputer.UsingSemaphore<IReadOnlyList<ISensorConfigable>>(() => bikeSensors.GetSensorConfigables(), 2000);
			}

			// 外部モニターが入っている場合はランプ種別を取得する
			if (configables.Any((c) => c.Value.SensorType == CacheDataProvider.SENSOR_TYPE.LIGHT))
			{
				// The cast assumes the LIGHT entry is always a BikeLightsSensor; any
				// other type throws here.
				var lightsSensor = (BikeLightsSensor)configables.FirstOrDefault((c) => c.Value.SensorType == CacheDataProvider.SENSOR_TYPE.LIGHT);
				// If no light detail sensors are registered, the LIGHT entry is dropped from the
				// list. Otherwise its state is read before the list is built.
				if (!(await lightsSensor.GetRegisteredLightDetailsSensors()).Any())
				{
					configables = configables.Where((c) => !(c.Value.SensorType == CacheDataProvider.SENSOR_TYPE.LIGHT)).ToList();
				}
				else
				{
					await lightsSensor.ReadAndRegisterAsync();
				}
			}

			// Creates one list item per remaining configable.
			this.SensorListData = new ObservableCollection<C040SensorListData>(configables.Select((c) => new C040SensorListData(c)));
			this.SearchingIndicator = false;
			this.IsGrayOut = !IsConnect;

			// Only from this point are taps on the list handled.
			this.isInitialized = true;
		}

		private async Task UpdateSensorStatus()
		{
			Logger.I("Start update sensor status");
			this.SearchingIndicator = true;

			// Iterates over a copy of the current collection, so replacing SensorListData during
			// the awaits does not disturb the loop.
			var sensorList = this.SensorListData;
			if (sensorList != null)
			{
				foreach (var sensor in sensorList.ToList())
				{
					// Reads the sensors one at a time, each under the semaphore.
					await cycleComputer.UsingSemaphore<bool>(() => sensor.ReadAndRegisterAsync());
				}
			}

			this.SearchingIndicator = false;
			this.IsGrayOut = !IsConnect;
		}

		// サイコン接続通知イベントハンドラー
		private async void ChangeConnectionStateCycleComputer(object sender, CycleComputerEventArgs e)
		{
			// A disconnect grays the list out and blocks taps. A connect rebuilds the list from
			// scratch.
			IsGrayOut = !IsConnect;
			if (IsGrayOut)
			{
				this.isInitialized = false;
				StopTimer();
			}
			else
			{
				await InitializeSensorStatus();
			}
		}

		/// <summary>
		/// Raised on a thread-pool thread; the refresh runs on the main thread, and a tick is
		/// skipped while the previous refresh is still running.
		/// </summary>
		private void Timer_Elapsed(object sender, ElapsedEventArgs e)
		{
			Device.BeginInvokeOnMainThread(async () =>
			{
				if (this.isUpdating)
				{
					return;
				}
				this.isUpdating = true;
				try
				{
					await UpdateSensorStatus();
				}
				finally
				{
					this.isUpdating = false;
				}
			});
		}

		// センサー一覧タップイベントハンドラー
		private async void List_ItemTapped(object sender, ItemTappedEventArgs e)
		{
			// 初期化前のタップは何もしない
			if (!this.isInitialized)
			{
				return;
			}

			// Sensor types not listed in the switch are ignored. Each cast expects the
			// configable's class to match its sensor type; otherwise it throws
			// InvalidCastException.
			if (e.Item is C040SensorListData item)
			{
				switch (item.SensorType)
				{
					case CacheDataProvider.SENSOR_TYPE.PMS_R:
					case CacheDataProvider.SENSOR_TYPE.PMS_L:
						await NavigationU.SafePushAsync(this.Navigation, new C041PmsDetailMenu((BikePedallingMonitorSensor)(item.Configable)));
						break;
					case CacheDataProvider.SENSOR_TYPE.SPEED:
					case CacheDataProvider.SENSOR_TYPE.HEARTRATE:
					case CacheDataProvider.SENSOR_TYPE.POWER_METER:
					case CacheDataProvider.SENSOR_TYPE.SPEED_AND_CADENCE:
					case CacheDataProvider.SENSOR_TYPE.CADENCE:
						await NavigationU.SafePushAsync(this.Navigation, new C041AntBleDetailMenu((BikeAntPlusSensor)item.Configable));
						break;
					case CacheDataProvider.SENSOR_TYPE.SHIFTER:
					case CacheDataProvider.SENSOR_TYPE.DI2:
						await NavigationU.SafePushAsync(this.Navigation, new C041Di2ShifterDetailMenu((BikeShifterSensor)item.Configable));
						break;
					case CacheDataProvider.SENSOR_TYPE.SMART_TRAINER:
						await NavigationU.SafePushAsync(this.Navigation, new C041SmartTrainerDetailMenu((BikeSmartTrainerSensor)(item.Configable)));
						break;
					case CacheDataProvider.SENSOR_TYPE.LIGHT:
						await NavigationU.SafePushAsync(this.Navigation, new C041AllLightMenu((BikeLightsSensor)item.Configable));
						break;
				}
			}
		}
	}
}
