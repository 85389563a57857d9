/*
 * Drives a screen that lists the sensors already registered on the cycle computer alongside
 * sensors found by a live search, and lets the user check and add new ones. OnAttachView sets
 * isActive and calls Refresh, which checks the connection, watches connection changes, loads
 * registered sensors and then starts the search. OnDetachView clears both lists, stops the search
 * and unhooks the connection handler. Discovery callbacks insert sensors into UnregisteredList in
 * sort order, and taps toggle IsChecked within the ANT channel and light limits; both take a lock
 * on this instance. Adding stops the search, may switch off ANT+ power resend, adds every checked
 * sensor, then leaves the page or refreshes with a retry prompt.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using CacheDataProvider;
using DeviceApp.Model;
using DeviceApp.Model.CycleComputer;
using DeviceApp.Model.CycleComputer.Config;
using DeviceApp.Model.CycleComputer.Config.Bikes;
using DeviceApp.Resource;
using DeviceApp.View;
using DeviceApp.View.Popup;
using DeviceApp.ViewModel.Types;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using ERROR_CODE = DeviceApp.Model.BLE.CycleComputer.ERROR_CODE;

namespace DeviceApp.ViewModel
{
	public class C023ViewModel : NotifyPropertyChangedBase
	{
		/// <summary>
		/// The setter ignores null, so the bound list is never null; replacing it raises
		/// PropertyChanged for the whole collection.
		/// </summary>
		private ObservableCollection<C023DiscoveredSensorData> registeredList = new ObservableCollection<C023DiscoveredSensorData>();
		public ObservableCollection<C023DiscoveredSensorData> RegisteredList
		{
			get { return this.registeredList; }
			private set
			{
				if (value == null)
				{
					return;
				}
				this.registeredList = value;
				this.OnPropertyChanged();
			}
		}

		private ObservableCollection<C023DiscoveredSensorData> unregisteredList = new ObservableCollection<C023DiscoveredSensorData>();
		public ObservableCollection<C023DiscoveredSensorData> UnregisteredList
		{
			get { return this.unregisteredList; }
			private set
			{
				if (value == null)
				{
					return;
				}
				this.unregisteredList = value;
				this.OnPropertyChanged();
			}
		}

		private bool isActive;
		/// <summary>
		/// Light detail sensors from the last Refresh. They are shown in RegisteredList and counted
		/// against MAX_LIGHTS; the list is replaced only when a light configuration is registered.
		/// </summary>
		private IList<BikeLightDetailsSensor> RegisteredLightDetailsSensorList = new List<BikeLightDetailsSensor>();
		private readonly CycleComputer cycleComputer;
		private readonly BikeSensors bikeSensors;
		private readonly INavigation Navigation;
		private readonly ControlAppContentPage View;

		private bool addSensorEnabled;
		public bool AddSensorEnabled
		{
			get { return this.addSensorEnabled; }
			set
			{
				if (this.addSensorEnabled != value)
				{
					this.addSensorEnabled = value;
					this.OnPropertyChanged();
				}
			}
		}

		public ICommand ListItemTappedCommand { get; }

		public ICommand AddSensorCommand { get; }

		/// <summary>
		/// Set after a failed add so the next Refresh asks the user before searching again.
		/// </summary>
		private bool IsSearchAgain;

		public C023ViewModel(ControlAppContentPage page)
		{
			this.View = page;
			// The target cycle computer must already be stored under this key; otherwise the cast
			// yields null and the next line throws.
			this.cycleComputer = Application.Current.Properties[PropertiesKey.ConfigurationTargetCycleComputer] as CycleComputer;
			this.bikeSensors = this.cycleComputer.CreateCurrentBike().CreateBikeSensors();
			this.Navigation = page.Navigation;

			this.ListItemTappedCommand = new Command(sender => this.OnListItem_Tapped(sender));
			this.AddSensorCommand = new Command(async () => await this.OnAddSensorBtn_Tapped());
		}

		/// <summary>
		/// isActive must be set first, because Refresh and StartSearchSensor do nothing while it is
		/// false.
		/// </summary>
		public Task OnAttachView()
		{
			this.isActive = true;
			return this.Refresh();
		}

		/// <summary>
		/// Clearing isActive first stops a Refresh that is still running from restarting the
		/// search.
		/// </summary>
		public async Task OnDetachView()
		{
			this.isActive = false;
			this.RegisteredList = new ObservableCollection<C023DiscoveredSensorData>();
			this.UnregisteredList = new ObservableCollection<C023DiscoveredSensorData>();
			await this.StopSearchSensor();
			this.cycleComputer.ChangeConnectionStateEvent -= this.ChangeConnectionStateCycleComputer;
		}

		private async Task Refresh()
		{
			if (!this.isActive)
			{
				return;
			}

			this.AddSensorEnabled = false;

			// 接続チェック処理
			if (this.cycleComputer.GetConnectionStatus() != DEVICE_STATUS.CONNECTED)
			{
				this.ShowDisconnectedAlert();
				return;
			}

			// サイクルコンピュータ接続監視開始
			this.cycleComputer.ChangeConnectionStateEvent -= this.ChangeConnectionStateCycleComputer;
			this.cycleComputer.ChangeConnectionStateEvent += this.ChangeConnectionStateCycleComputer;

			// センサー登録済み
			IReadOnlyList<ISensorConfigable> configables = await this.GetSensorConfigablesAsync();
			// 登録済みライト詳細センサー情報
			if (configables.Any(c => c.Value.SensorType == SENSOR_TYPE.LIGHT))
			{
				// The registered light entry is cast to BikeLightsSensor to read its individual
				// light detail sensors.
				IList<BikeLightDetailsSensor> bikeLightDetailsSensors =
					await ((BikeLightsSensor)configables.FirstOrDefault(c => c.Value.SensorType == SENSOR_TYPE.LIGHT)).GetRegisteredLightDetailsSensors();
				this.RegisteredLightDetailsSensorList = bikeLightDetailsSensors;
			}
			// センサー登録済み (ライト詳細センサー情報以外)
			configables = configables.Where(c => c.Value.SensorType != SENSOR_TYPE.LIGHT).ToList();
			// Non-light configurations plus each light detail sensor are wrapped for display, so
			// each registered light appears as its own row.
			this.RegisteredList =
				new ObservableCollection<C023DiscoveredSensorData>(configables.Concat(this.RegisteredLightDetailsSensorList).Select(c => new C023DiscoveredSensorData(c)));

			// センサー追加失敗後
			if (this.IsSearchAgain)
			{
				// Reset before the prompt so the retry question appears only once per failure.
				this.IsSearchAgain = false;

				// センサー検索再実行時に未登録センサー情報リストをクリアするか
				if (await Application.Current.MainPage.DisplayAlert(string.Empty,
						AppResources.C023AddSensorFailedPopup,
						AppResources.C023SearchAgain,
						AppResources.Cancel))
				{
					// 未登録センサー情報リストをクリア
					this.UnregisteredList = new ObservableCollection<C023DiscoveredSensorData>();
				} else
				{
					// サイクルコンピュータ設定機能ごとの画面に戻る
					// エントリウィザードから遷移した場合はウィザード画面（C024）へ戻る
					if (WizardManage.IsWizardRunning)
					{
						await NavigationU.SafePushAsync(this.Navigation, new C024());
					} else
					{
						await NavigationU.SafePopAsync(Navigation, typeof(C023));
					}
					// Returning here skips StartSearchSensor, since the page is being left.
					return;
				}
			}

			// センサー検索開始
			await this.StartSearchSensor();
		}
		/// <summary>
		/// サイクルコンピュータ設定値を取得
		/// </summary>
		private async Task<IReadOnlyList<ISensorConfigable>> GetSensorConfigablesAsync()
		{
			// During the wizard the settings are read from the device; otherwise the locally held
			// copy is used.
			if (WizardManage.IsWizardRunning)
			{
				// エントリーウィザード ・・・ サイクルコンピュータから取得
				return await this.bikeSensors.GetSensorConfigables();
			}
			else
			{
				// エントリーウィザード以外 ・・・ 内部に保持されている情報を取得
				return this.bikeSensors.GetRegisteredSensorConfigables();
			}
		}

		private async Task StartSearchSensor()
		{
			if (this.isActive)
			{
				// The handler is attached before the search starts so that no early discovery is
				// lost; StopSearchSensor detaches it.
				this.bikeSensors.DiscoveredSensorEvent += this.OnDiscoveredSensor;
				await this.bikeSensors.StartSearchSensorAsync();
			}
		}

		private async Task StopSearchSensor()
		{
			this.bikeSensors.DiscoveredSensorEvent -= this.OnDiscoveredSensor;
			await this.bikeSensors.StopSearchSensorAsync();
		}

		private void OnDiscoveredSensor(object sender, ISensorConfigable e)
		{
			// Serializes list changes with OnListItem_Tapped.
			lock (this)
			{
				var data = new C023DiscoveredSensorData(e);

				// A sensor whose type and device ID match a registered one is not offered again.
				if (this.RegisteredList.Any(x => (x.SensorType == data.SensorType) && (x.DeviceID == data.DeviceID)))
				{
					return;
				}

				// Inserts before the first entry with a larger SortedSensorType, so equal keys
				// keep discovery order. Example: keys [1, 3, 3] and a new 2 put it at index 1; a
				// new 3 finds no larger key and is appended.
				for (int i = 0; i < this.UnregisteredList.Count; i++)
				{
					var current = this.UnregisteredList[i];

					if (data.SortedSensorType < current.SortedSensorType)
					{
						this.UnregisteredList.Insert(i, data);
						// A new sensor starts checked only if IsContaisSameSensorType finds
						// nothing that forbids it.
						data.IsChecked = !this.IsContaisSameSensorType(data);
						this.AddSensorEnabled = this.UnregisteredList.Any(x => x.IsChecked);
						return;
					} 
				}

				this.UnregisteredList.Add(data);
				data.IsChecked = !this.IsContaisSameSensorType(data);
				this.AddSensorEnabled = this.UnregisteredList.Any(x => x.IsChecked);
			}
		}

		private void OnListItem_Tapped(object sender)
		{
			lock (this)
			{
				var data = sender as C023DiscoveredSensorData;
				// The toggle happens first; each check below reverts it when the new state is not
				// allowed.
				data.IsChecked = !data.IsChecked;

				// Checking is allowed if a free ANT channel exists or if the sensor can share a
				// channel already in use.
				if (data.IsChecked && !this.IsExistFreeAntChannel(data) && !this.IsExistExchangeableChannel(data))
				{
					PopupUtility.PushAndPop(AppResources.NoFreeChannel);
					data.IsChecked = false;
				}
				
				// The limit counts registered light details plus the other checked lights, so
				// checking this light would reach MAX_LIGHTS when the count is already at that
				// value.
				if(data.IsChecked && data.SensorType == SENSOR_TYPE.LIGHT && this.CountRegisteredLightsAndCheckedLights(data) >= CacheDataProvider.Define.MAX_LIGHTS)
				{
					PopupUtility.PushAndPop(string.Format(AppResources.UpToLightsMsg, CacheDataProvider.Define.MAX_LIGHTS));
					data.IsChecked = false;
				}

				List<SENSOR_TYPE> registeredSensorTypes =
					this.RegisteredList.Select(sensor => sensor.SensorType).Distinct().ToList();
				// パワー送信対応時に、パワーを外した時に空くチャンネルの計算では、パワーを使用している場合はActual powerが使用しているチャンネルとして
				// 認識されないため、手動で追加する。
				if (this.cycleComputer.CreateCurrentBike().CreateToolConfig().Value.ANTPlusPowerReSend 
					&& (!registeredSensorTypes.Contains(SENSOR_TYPE.POWER_METER)))
				{
					// With power resend on, the power channel is in use even without a registered
					// power meter, so it is counted by hand.
					registeredSensorTypes.Add(SENSOR_TYPE.POWER_METER);
				}

				// 未登録のセンサーに対する、登録されたチェックとして扱われているセンサーのリスト
				List<SENSOR_TYPE> checkedSensorTypes =
					this.UnregisteredList
						.Where(sensor => sensor.IsChecked)
						.Select(sensor => sensor.SensorType)
						.Distinct()
						.ToList();

				// 追加したセンサーをはずしたら、使用中のチャンネルを超えたセンサーが追加されているか
				if (!data.IsChecked &&
					data.SensorType == SENSOR_TYPE.SPEED_AND_CADENCE)
				{
					// Unchecking a combined speed-and-cadence sensor can leave the remaining
					// distinct types over MAX_ANT_CHANNELS. In that case the toggle is flipped
					// back, so the sensor stays checked.
					if ((registeredSensorTypes
							.Concat(checkedSensorTypes)
							.Distinct().Count()) > CacheDataProvider.Define.MAX_ANT_CHANNELS)
					{
						PopupUtility.PushAndPop(AppResources.NoFreeChannel);
						data.IsChecked = !data.IsChecked;
					}
				}
				// speed cadence通信の場合はスピードケイデンスでカウント
				else if (data.IsChecked &&
						 data.SensorType.IsSameType(SENSOR_TYPE.SPEED_AND_CADENCE) &&
				         (registeredSensorTypes.Contains(SENSOR_TYPE.SPEED_AND_CADENCE) || checkedSensorTypes.Contains(SENSOR_TYPE.SPEED_AND_CADENCE)))
				{
					// When a combined speed-and-cadence sensor is registered or checked, that type
					// is excluded from the count because its family shares one channel.
					if ((registeredSensorTypes
							.Concat(checkedSensorTypes)
							.Distinct()
							.Where(type => type != SENSOR_TYPE.SPEED_AND_CADENCE)
							.Count()) > CacheDataProvider.Define.MAX_ANT_CHANNELS)
					{
						PopupUtility.PushAndPop(AppResources.NoFreeChannel);
						data.IsChecked = !data.IsChecked;
					}
				}

				// Recomputed after all reversions so the button matches the final check states.
				this.AddSensorEnabled = this.UnregisteredList.Any(s => s.IsChecked);

				if (data.IsChecked)
				{
					// Only one sensor per type family stays checked; UncheckSameSensorType leaves
					// lights alone.
					this.UncheckSameSensorType(data);
				}
			}
		}
		private async Task OnAddSensorBtn_Tapped()
		{
			// The processing popup covers the whole operation, and every exit path below removes
			// it.
			var settingPopup = new ProcessingPopup(AppResources.SettingPopup);
			await PopupNavigation.Instance.PushAsync(settingPopup, true);
			await this.StopSearchSensor();
			// Only the first checked power meter is examined, because of the break. If power
			// resend is on, the user must agree to turn it off, and the change must sync to the
			// device; cancelling or a sync error ends the method without adding anything.
			foreach (C023DiscoveredSensorData data in this.UnregisteredList.Where(d => d.IsChecked))
			{
				if (data.SensorType == SENSOR_TYPE.POWER_METER)
				{
					var toolConfig = this.cycleComputer.CreateCurrentBike().CreateToolConfig();
					if (toolConfig.Value.ANTPlusPowerReSend)
					{
						if (await this.View.DisplayAlert(string.Empty, AppResources.ToastInvalidPowerQuestion,
							AppResources.OK,
							AppResources.Cancel))
						{
							toolConfig.Value.ANTPlusPowerReSend = false;
							ERROR_CODE error = await toolConfig.SyncToCycleComputerAsync();
							if (error != ERROR_CODE.NO_ERROR)
							{
								await PopupNavigation.Instance.RemovePageAsync(settingPopup, true);
								PopupUtility.PushAndRemovePage(AppResources.AntPlusPowerOutput + " " + AppResources.Failure, false);
								return;
							}
						} else
						{
							await PopupNavigation.Instance.RemovePageAsync(settingPopup, true);
							return;
						}	
					}
					break;
				}
			}

			// All checked sensors are added concurrently; the method continues once every AddAsync
			// has finished.
			ERROR_CODE[] result = await Task.WhenAll(this.UnregisteredList
					.Where(d => d.IsChecked)
					.Select(d => d.SensorInfo.AddAsync())
				);
			await PopupNavigation.Instance.RemovePageAsync(settingPopup, true);
			
			// Any single result other than NO_ERROR counts as failure and leads to the retry path
			// through Refresh.
			if(result.All(x => x == ERROR_CODE.NO_ERROR))
			{
				// サイクルコンピュータ設定機能ごとの画面に戻る
				// エントリウィザードから遷移した場合はウィザード画面（C024）へ戻る
				if (WizardManage.IsWizardRunning)
				{
					await NavigationU.SafePushAsync(this.Navigation, new C024());
				}
				else
				{
					await NavigationU.SafePopAsync(this.Navigation, typeof(C023));
				}
			}
			else
			{
				this.IsSearchAgain = true;
				await this.Refresh();
			}
		}
		
		/// <summary>
		/// Entries without SensorInfo are neither acted on nor changed, and lights may have several
		/// checked at once.
		/// </summary>
		private void UncheckSameSensorType(C023DiscoveredSensorData data)
		{
			if (data.SensorInfo == null)
			{
				return;
			}

			if (data.SensorType == SENSOR_TYPE.LIGHT)
			{
				return;
			}

			foreach (C023DiscoveredSensorData s in this.UnregisteredList.Where(s => s != data && s.SensorInfo != null).Where(s => s.SensorType.IsSameType(data.SensorType)))
			{
				s.IsChecked = false;
			}
		}

		/// <summary>
		/// Returns true when the sensor must not be pre-checked: a registered sensor of the same
		/// family, no free channel, the light limit reached, or another checked sensor of the same
		/// family.
		/// </summary>
		private bool IsContaisSameSensorType(C023DiscoveredSensorData data)
		{
			if (data.SensorInfo == null)
			{
				return false;
			}
			// 登録済みセンサリストには同じタイプのセンサーが含まれていた
			if (this.RegisteredList.Any(s => s.SensorType.IsSameType(data.SensorType)))
			{
				return true;
			}
			// 登録済みセンサ―情報にすでにチェックしてあるで4チャンネルを超えてしまうときはチェックさせない
			if (!this.IsExistFreeAntChannel(data))
			{
				return true;
			}
			// センサのタイプがライトの場合、すでに登録済みのライト詳細センサーの個数と
			// いま検索中のセンサー情報リストでチェックしてあるライトのセンサーの個数の合計が
			// 最大ライト数以上だったらそのセンサーは追加できないため
			// チェックをいれてはいけないので true
			if (data.SensorType == SENSOR_TYPE.LIGHT)
			{
				if (this.CountRegisteredLightsAndCheckedLights(data) >= CacheDataProvider.Define.MAX_LIGHTS)
				{
					return true;
				}
				return false;
			}
			// 同タイプのセンサがすでにチェック済みの場合は追加できないため、true を返す
			return this.UnregisteredList.Any(s => (s != data) && (s.SensorInfo != null) && s.SensorType.IsSameType(data.SensorType) && s.IsChecked);
		}

		private int CountRegisteredLightsAndCheckedLights(C023DiscoveredSensorData data)
		{
			int registeredLightsCount = this.RegisteredLightDetailsSensorList.Count;
			// The sensor itself is excluded, so the result is the count without it.
			int checkedLightsCount = this.UnregisteredList.Where(s => s != data && s.SensorType == SENSOR_TYPE.LIGHT).Count(s => s.IsChecked);
			return registeredLightsCount + checkedLightsCount;
		}

		/// <summary>
		/// Free channels are MAX_ANT_CHANNELS minus the distinct registered types, minus the other
		/// checked types whose family has no registered member, minus one for power resend without
		/// a registered power meter. One channel is added back if speed and cadence are both
		/// registered and a combined sensor is checked. Example: two registered types, one other
		/// checked type outside their families and resend on leave MAX_ANT_CHANNELS - 4, which is
		/// free only if above zero.
		/// </summary>
		private bool IsExistFreeAntChannel(C023DiscoveredSensorData data)
		{
			// 現在のANTチャンネルの最大数
			int antChannelCount = CacheDataProvider.Define.MAX_ANT_CHANNELS;

			// パワー送信が有効かどうか
			bool isPowerSendUnit = this.cycleComputer.CreateCurrentBike().CreateToolConfig().Value.ANTPlusPowerReSend;

			// スピードとケイデンスが両方登録済みかのチェック
			bool isPowerAndCSC = false;
			
			// スピードケイデンスを触ったかのチェック
			bool addSAndC = false;

			List<SENSOR_TYPE> registeredSensorTypes =
				this.RegisteredList.Select(s => s.SensorType).Distinct().ToList();

			if (registeredSensorTypes.Contains(SENSOR_TYPE.SPEED) &&
				registeredSensorTypes.Contains(SENSOR_TYPE.CADENCE))
			{
				isPowerAndCSC = true;
			}

			// 登録予定のセンサを含んだ、登録済みのチェックがついたセンサのリスト
			List<SENSOR_TYPE> checkedSensorTypes =
				this.UnregisteredList
					.Where(s => s != data && s.IsChecked)
					.Select(s => s.SensorType)
					.Distinct()
					.ToList();

			// 登録予定のセンサと登録先のセンサが、連動するセンサグループ
			// 連動が発生しないセンサはプラス１，連動するセンサにはグループとしてプラス１
			checkedSensorTypes = checkedSensorTypes.Where(type =>
			{
				// スピードケイデンスを触ったかどうか
				if (type == SENSOR_TYPE.SPEED_AND_CADENCE)
				{
					// This is set before the family filter, so a checked combined sensor counts
					// even when it is then dropped from the list.
					addSAndC = true;
				}

				foreach (SENSOR_TYPE t in type.ToSameTypes())
				{
					if (registeredSensorTypes.Contains(t))
					{
						return false;
					}
				}

				return true;
			}).ToList();
						
			antChannelCount = antChannelCount - registeredSensorTypes.Count - checkedSensorTypes.Count();
			if (isPowerSendUnit && !registeredSensorTypes.Contains(SENSOR_TYPE.POWER_METER))
			{
				antChannelCount -= 1;
			}

			if (isPowerAndCSC && addSAndC)
			{
				antChannelCount++;
			}

			return antChannelCount > 0;
		}

		/// <summary>
		/// True when this sensor could reuse an occupied channel: a registered or other checked
		/// sensor of the same family, a power meter while power resend already holds a channel, or
		/// a light when another light is checked.
		/// </summary>
		private bool IsExistExchangeableChannel(C023DiscoveredSensorData data)
		{
			// 登録済みのデータと、対象以外でチェックが入っている未登録のデータ
			List<SENSOR_TYPE> registeredSensorTypes =
				this.RegisteredList.Select(s => s.SensorType).ToList();
			List<SENSOR_TYPE> unregisteredSensorTypes =
				this.UnregisteredList
					.Where(s => s != data && s.IsChecked)
					.Select(s => s.SensorType).ToList();

			bool isPowerSendUnit = this.cycleComputer.CreateCurrentBike().CreateToolConfig().Value.ANTPlusPowerReSend;

			// センサーのタイプが登録済みのセンサーに含まれていれば追加できるため true を返す
			foreach (SENSOR_TYPE t in data.SensorType.ToSameTypes())
			{
				if (registeredSensorTypes.Contains(t) || unregisteredSensorTypes.Contains(t))
				{
					return true;
				}
			}

			// パワーセンサーで、かつパワー送信が有効なら追加できるため true を返す
			if (data.SensorType == SENSOR_TYPE.POWER_METER && isPowerSendUnit)
			{
				return true;
			}

			// センサのタイプがライトだったら、
			// 他にチェック済みのライトのセンサーがあればチャンネルを共有できるため true を返す
			if (data.SensorType == SENSOR_TYPE.LIGHT)
			{
				if (this.UnregisteredList.Where(s => s != data && s.SensorType == SENSOR_TYPE.LIGHT).Any(s => s.IsChecked))
				{
					return true;
				}
			}
			// 以上の条件に当てはまらなければ false を返す
			return false;
		}

		/// <summary>
		/// Raised on connection changes; any state other than CONNECTED sends the user back. It is
		/// ignored while the wizard is moving to its next screen.
		/// </summary>
		private void ChangeConnectionStateCycleComputer(object sender, CycleComputerEventArgs e)
		{
			// ウィザードの次画面遷移処理中は処理しない
			if (WizardManage.IsWizardRunningDelayedClear)
			{
				return;
			}

			//サイクルコンピュータ接続エラー処理
			if (e.State != CacheDataProvider.DEVICE_STATUS.CONNECTED)
			{
				this.ShowDisconnectedAlert();
			}
		}

		private void ShowDisconnectedAlert()
		{
			// UI calls run on the main thread. After the alert is dismissed, the page pops back to
			// the screen before this one.
			Device.BeginInvokeOnMainThread(async () =>
			{
				await Application.Current.MainPage.DisplayAlert(string.Empty,
					AppResources.CycleComputerConnectionCut,
					AppResources.OK);

				// サイクルコンピュータ設定機能ごとの画面から戻る
				await NavigationU.SafePopAsync(this.Navigation, typeof(C023));
			});
		}
	}
}
