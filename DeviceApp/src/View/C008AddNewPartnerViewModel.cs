/*
 * Runs the screen that adds a partner to one partner channel of the cycle computer held in the
 * application properties. It shows the partners already registered on channels 1 to 3, searches
 * live for new partners and lets the user check one to add. OnAttachView starts Refresh, which
 * checks the connection, subscribes to connection changes, loads the registered partners and
 * starts the search, whose discoveries fill PartnerList. OnDetachView stops the search and
 * unsubscribes. A disconnect at any point closes the processing popup, shows an alert and pops a
 * C008 page.
 */
using CacheDataProvider;
using DeviceApp.Common;
using DeviceApp.Model.CycleComputer;
using DeviceApp.Model.CycleComputer.Config.Partner;
using DeviceApp.Resource;
using DeviceApp.View.Popup;
using DeviceApp.ViewModel;
using DeviceApp.ViewModel.Types;
using Rg.Plugins.Popup.Services;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using ERROR_CODE = DeviceApp.Model.BLE.CycleComputer.ERROR_CODE;

namespace DeviceApp.View
{
	/// <summary>C00608_パートナー登録-パートナー選択のViewModel</summary>
	public class C008AddNewPartnerViewModel : NotifyPropertyChangedBase
	{
		/// <summary>表示先ページ</summary>
		private readonly Page page;

		/// <summary>表示するチャンネルID</summary>
		private readonly int channelId;

		/// <summary>名前（1人目）</summary>
		public string RegName1 => User1Visibility ? partner1.Value.Name : string.Empty;

		/// <summary>名前（2人目）</summary>
		public string RegName2 => User2Visibility ? partner2.Value.Name : string.Empty;

		/// <summary>名前（3人目）</summary>
		public string RegName3 => User3Visibility ? partner3.Value.Name : string.Empty;

		/// <summary>デバイスID（1人目）</summary>
		public string RegID1 => User1Visibility ? "#" + partner1.Value.DeviceNumberText : string.Empty;

		/// <summary>デバイスID（2人目）</summary>
		public string RegID2 => User2Visibility ? "#" + partner2.Value.DeviceNumberText : string.Empty;

		/// <summary>デバイスID（3人目）</summary>
		public string RegID3 => User3Visibility ? "#" + partner3.Value.DeviceNumberText : string.Empty;

		/// <summary>リスト行がタップされた際に発行</summary>
		public ICommand ListItemTappedCommand { get; private set; }

		/// <summary>追加ボタンがタップされた際に発行</summary>
		public ICommand ButtonCommand { get; private set; }

		/// <summary>ユーザーリストのコンテンツ有効化切り替え（1人目）</summary>
		public bool User1Visibility => partner1?.Value.Enable ?? false;

		/// <summary>ユーザーリストのコンテンツ有効化切り替え（2人目）</summary>
		public bool User2Visibility => partner2?.Value.Enable ?? false;

		/// <summary>ユーザーリストのコンテンツ有効化切り替え（3人目）</summary>
		public bool User3Visibility => partner3?.Value.Enable ?? false;

		/// <summary>追加優先候補リスト</summary>
		public ObservableCollection<C008AddNewPartnerData> PartnerList { get; } = new ObservableCollection<C008AddNewPartnerData>();

		/// <summary>パートナー追加ボタンの有効化</summary>
		public bool AddPartnerEnabled => PartnerList.Any(x => x.IsCheck);

		/// <summary>サイコン</summary>
		private readonly Model.CycleComputer.CycleComputer cycleComputer;
		/// <summary>
		/// Created once in the constructor from the cycle computer; it supplies the registered
		/// partner configs, runs the live search and raises DiscoveredPartnerEvent, which feeds
		/// PartnerList.
		/// </summary>
		private readonly LivePartners livePartners;

		/// <summary>追加対象とするパートナー(1人目)</summary>
		private LivePartner partner1;
		/// <summary>追加対象とするパートナー(2人目)</summary>
		private LivePartner partner2;
		/// <summary>追加対象とするパートナー(3人目)</summary>
		private LivePartner partner3;

		/// <summary>チャンネルへのイベントハンドラ登録済みか。不要な複数回登録を防ぐ</summary>
		private bool isAddHandler;

		/// <summary>Viewからアクティブか</summary>
		private bool isActive = false;

		/// <summary>切断を知らせるアラートの表示タスク</summary>
		private Task DisconnectedAlert = null;

		/// <summary>追加ダイアログ表示中の場合、そのページ</summary>
		private Rg.Plugins.Popup.Pages.PopupPage AddingPopup = null;

		public C008AddNewPartnerViewModel(Page p, int channelId)
		{
			page = p;
			this.channelId = channelId;
			// The application property must hold a CycleComputer before this view model is built;
			// with anything else the as-cast gives null and the next line throws.
			cycleComputer = Application.Current.Properties[PropertiesKey.ConfigurationTargetCycleComputer] as Model.CycleComputer.CycleComputer;
			livePartners = cycleComputer.CreateLivePartners();

			ListItemTappedCommand = new Command((sender) => OnListItemTapped(sender));
			ButtonCommand = new Command(async () => await OnAddPartnerBunttonTapped());
		}

		/// <summary>表示要求</summary>
		public Task OnAttachView()
		{
			// Per-display state is reset so that a new attach can show a fresh disconnect alert
			// even after an earlier one.
			isActive = true;
			DisconnectedAlert = null;
			AddingPopup = null;

			return Refresh();
		}

		/// <summary>表示解除要求</summary>
		public async void OnDetachView()
		{
			isActive = false;

			// The handler is removed before the search stops, so discoveries that arrive during
			// the stop are not added; removing a handler that was never added does nothing.
			livePartners.DiscoveredPartnerEvent -= OnDiscoveredPartner;
			// Because this method is async void, the caller regains control at this await, so the
			// stop and the unsubscribe below can finish after the page has gone.
			await livePartners.StopSearchLivePartnerAsync();

			if (isAddHandler)
			{
				cycleComputer.ChangeConnectionStateEvent -= ChangeConnectionStateCycleComputer;
				isAddHandler = false;
			}
		}

		/// <summary>ビューを作成する</summary>
		private async Task Refresh()
		{
			if (isActive == false)
			{
				return;
			}

			// 接続状態確認
			if (cycleComputer.GetConnectionStatus() != DEVICE_STATUS.CONNECTED)
			{
				// If an alert is already pending, this returns at once and Refresh carries on
				// while disconnected; otherwise it waits for the alert and the pop, after which
				// the view may have been detached.
				await ShowDisconnectedAlert();
				if (isActive == false)
				{
					return;
				}
			}
			// isAddHandler keeps the connection handler to one subscription across repeated
			// Refresh calls, such as the one after a failed add; OnDetachView removes the handler
			// and clears the flag.
			if (isAddHandler == false)
			{
				cycleComputer.ChangeConnectionStateEvent += ChangeConnectionStateCycleComputer;
				isAddHandler = true;
			}

			// パートナーチャンネルか確認
			var configPartners = await livePartners.GetLivePartnerConfigs();
			// Only PARTNER configs are placed, by ChannelID 1, 2 or 3, into partner1 to partner3;
			// other IDs are ignored, and a slot with no matching config keeps what it held before.
			foreach (var config in configPartners.Where(c => c.Value.Type == PARTNER_TYPE.PARTNER))
			{
				switch (config.Value.ChannelID)
				{
					case 1:
						partner1 = config;
						// The name, ID and visibility properties are computed from the slot, so
						// their changes are raised by hand; name and ID are empty unless the
						// slot's Enable is set, and the ID gets a "#" prefix, e.g. "123" shows as
						// "#123".
						OnPropertyChanged("User1Visibility");
						OnPropertyChanged("RegName1");
						OnPropertyChanged("RegID1");
						break;
					case 2:
						partner2 = config;
						OnPropertyChanged("User2Visibility");
						OnPropertyChanged("RegName2");
						OnPropertyChanged("RegID2");
						break;
					case 3:
						partner3 = config;
						OnPropertyChanged("User3Visibility");
						OnPropertyChanged("RegName3");
						OnPropertyChanged("RegID3");
						break;
				}
			}

			if (isActive == false)
			{
				return;
			}

			await StartSearchLivePartners();
		}

		/// <summary>リスト行タップ時のイベントを出力する。</summary>
		/// <param name="sender">タップされたItem</param>
		private void OnListItemTapped(object sender)
		{
			var item = (sender as C008AddNewPartnerData);
			if (item != null)
			{
				var isCheck = !item.IsCheck;
				item.IsCheck = isCheck; // Checkのバーディング先を明示的に指定しないため、ここで実行が必要
				if (item.IsCheck == true)
				{
					// 他の行のチェックを解除
					foreach (var loop in PartnerList)
					{
						// The loop stops at the first other checked row, so at most one other row
						// can be checked at that point.
						if (loop != item && loop.IsCheck == true)
						{
							loop.IsCheck = false;
							break;
						}
					}
				}
				// AddPartnerEnabled is computed from PartnerList, so its change is raised after
				// every toggle.
				OnPropertyChanged("AddPartnerEnabled");
			}
		}

		/// <summary>追加ボタンタップ時のイベント</summary>
		private async Task OnAddPartnerBunttonTapped()
		{
			var ret = ERROR_CODE.NO_ERROR;

			// 追加開始ダイアログ表示
			AddingPopup = new ProcessingPopup(AppResources.C008AddingNewPartnerExplain);
			// The popup is kept in AddingPopup so ShowDisconnectedAlert can close it if the
			// connection drops during the add.
			await PopupNavigation.Instance.PushAsync(AddingPopup, true);

			try
			{
				// The search is stopped and its handler removed before the channel is written; a
				// failed add reruns Refresh, which subscribes again.
				livePartners.DiscoveredPartnerEvent -= OnDiscoveredPartner;
				await livePartners.StopSearchLivePartnerAsync();

				// Single throws unless exactly one row is checked; the catch below turns that into
				// UNKNOWN_ERROR.
				var checkedPartner = PartnerList.Single(d => d.IsCheck).LivePartner;

				// The channel is switched to partner mode first, and the partner is added only if
				// that returns NO_ERROR; an error code from either step leads to the failure
				// alert.
				ret = await cycleComputer.CreateBLEChannelConfig().SetPartnerChannelAsync(channelId, true);
				if (ret == ERROR_CODE.NO_ERROR)
				{
					Logger.I($"Will add Partner{channelId}.");
					ret = await checkedPartner.AddAsync();
				}
			}
			catch
			{
				ret = ERROR_CODE.UNKNOWN_ERROR;
			}
			finally
			{
				// 追加開始ダイアログを閉じる
				if (AddingPopup != null)
				{
					// The field is nulled before the await, as ShowDisconnectedAlert also does, so
					// the same popup is not removed twice; it is already null if that path ran
					// first.
					var popup = AddingPopup;
					AddingPopup = null;
					await PopupNavigation.Instance.RemovePageAsync(popup, true);
				}
			}

			await ShowResultAlert(ret == ERROR_CODE.NO_ERROR);
		}

		/// <summary>パートナー発見時のイベント</summary>
		public void OnDiscoveredPartner(object sender, PartnerEventArgs e)
		{
			// ①操作画面に表示中のパートナーは追加しない
			if (PartnerList.Any(x => x.LivePartner.Address == e.Partner.Address))
			{
				// A partner already listed, matched by Address, is not listed again.
				return;
			}

			// ②表示中のパートナーチャンネルに登録場合には追加しない
			if ((partner1?.Value.DeviceNumber ?? 0) == e.Partner.Value.DeviceNumber) { return; }
			// Partners already registered in a slot are skipped by DeviceNumber; an empty slot
			// compares as 0, so while any slot is empty a discovered partner with DeviceNumber 0
			// is also skipped.
			if ((partner2?.Value.DeviceNumber ?? 0) == e.Partner.Value.DeviceNumber) { return; }
			if ((partner3?.Value.DeviceNumber ?? 0) == e.Partner.Value.DeviceNumber) { return; }

			// ③取得したパートナーを追加
			PartnerList.Add(new C008AddNewPartnerData(e.Partner));
		}

		/// <summary>サイコン接続状態変更イベント</summary>
		private void ChangeConnectionStateCycleComputer(object sender, CycleComputerEventArgs e)
		{
			if (e.State != DEVICE_STATUS.CONNECTED)
			{
				// The alert and the navigation are posted to the main thread whichever thread
				// raised the event; repeated events show one alert because of the
				// DisconnectedAlert guard.
				Device.BeginInvokeOnMainThread(async () => await ShowDisconnectedAlert());
			}
		}

		/// <summary>結果ダイアログを表示する。</summary>
		/// <param name="isSuccess">成功か</param>
		private async Task ShowResultAlert(bool isSuccess)
		{
			if (isSuccess == true)
			{
				await page.DisplayAlert(string.Empty, AppResources.C008AddNewPartnerComplete, AppResources.OK);
				await NavigationU.SafePopAsync(page.Navigation, typeof(C008));
			}
			else
			{
				await page.DisplayAlert(string.Empty, AppResources.C008AddNewPartnerFailed, AppResources.OK);

				// On failure the list is cleared and Refresh reruns, which reloads the slots and
				// restarts the search so the list refills.
				PartnerList.Clear();
				OnPropertyChanged("AddPartnerEnabled");
				await Refresh();
			}
		}

		/// <summary>パートナー検索を開始する。</summary>
		private Task StartSearchLivePartners()
		{
			livePartners.DiscoveredPartnerEvent += OnDiscoveredPartner;
			return livePartners.StartSearchLivePartnerAsync(channelId);
		}

		/// <summary>切断を知らせるダイアログを表示する</summary>
		private async Task ShowDisconnectedAlert()
		{
			// DisconnectedAlert stays set after the alert closes, so each attached period shows at
			// most one disconnect alert; OnAttachView clears it.
			if (DisconnectedAlert != null)
			{
				return;
			}

			// The task is stored before any await, so a second call arriving meanwhile stops at
			// the guard above.
			DisconnectedAlert = Application.Current.MainPage.DisplayAlert("", AppResources.CycleComputerConnectionCut, AppResources.OK);

			// An open processing popup is closed while the alert is shown, and nulled so the
			// finally block in the add handler does not remove it again.
			if (AddingPopup != null)
			{
				var popup = AddingPopup;
				AddingPopup = null;
				await PopupNavigation.Instance.RemovePageAsync(popup, true);
			}

			await DisconnectedAlert;
			// After the alert is dismissed, SafePopAsync pops the top page only if it is a C008.
			await NavigationU.SafePopAsync(page.Navigation, typeof(C008));
		}
	}
}
