/*
 * Shows the model name and connection state of a chosen pedalling sensor and its paired sensor in
 * left and right columns. The constructor binds a placeholder view model with blank fields and
 * hides the divider. OnAppearing sorts the sensor and its pair into the left and right slots,
 * subscribes to their connection-change events, fills in the device IDs and binds the real view
 * model. Connection events are moved onto the UI thread and redraw the status, and OnDisappearing
 * removes those subscriptions. The close toolbar button pops this modal page.
 */
using System;
using CacheDataProvider;
using DeviceApp.Common;
using DeviceApp.Model.PMS;
using Xamarin.Forms;

namespace DeviceApp.View
{
	//*********************************
	//PM/SSセンサ情報表示画面
	//*********************************
	public partial class S006DeviceInfo : View.ControlAppContentPage
	{
		PedallingMonitorSensorAccessor pmsAccessor = App.GetPedallingMonitorSensorAccessor();
		/// <summary>
		/// Sensor passed to the constructor; its pair supplies the other column.
		/// </summary>
		PedallingMonitorSensor pms;
		PedallingMonitorSensor PairPms;
		/// <summary>
		/// LeftPMS and RightPMS stay null until OnAppearing, and one of them stays null when the
		/// sensor has no pair.
		/// </summary>
		PedallingMonitorSensor LeftPMS;
		PedallingMonitorSensor RightPMS;

		public S006DeviceInfo(PedallingMonitorSensor p)
		{
			InitializeComponent();
			pms = p;
			PairPms = pms.pairPMS;
			//ダミーのViewModel
			ViewModel.S006ViewModel dummyViewModel = new ViewModel.S006ViewModel(null, null);
			dummyViewModel.ModelNumber = " ";
			dummyViewModel.SerialNumber = " ";
			dummyViewModel.HardwareVersion = " ";
			dummyViewModel.FirmwareVersion = " ";
			dummyViewModel.CurrentMode = " ";
			// This placeholder stays bound only until OnAppearing replaces it with a view model
			// built from the sorted sensors.
			this.BindingContext = dummyViewModel;
			var closeBtn = new ToolbarItem { Text = Resource.AppResources.Close, Priority = 1 };
			closeBtn.Clicked += async (s, e) =>
			{
				await NavigationU.SafePopModalAsync(this.Navigation, typeof(S006DeviceInfo), true, null);
			};
			this.ToolbarItems.Insert(0, closeBtn);
			boxLine.IsVisible = false;
		}

		protected override void OnSizeAllocated(double width, double height)
		{
			base.OnSizeAllocated(width, height);

			// The two columns share the page width minus 35, e.g. a width of 375 gives (375 - 35)
			// / 2 = 170 each.
			devLeft.WidthRequest = devRight.WidthRequest = (this.Width - 35) / 2;
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();

			//Pageの生成時にバインドするとバインドするで歪になるのでここで作る
			if (pms.SensorType == SENSOR_TYPE.PMS_L)
			{
				// Only PMS_L goes to the left slot; every other sensor type lands in the right
				// slot.
				LeftPMS = pms;
				if (pms.pairPMS != null)
				{
					RightPMS = pms.pairPMS;
				}
			}
			else
			{
				RightPMS = pms;
				if (pms.pairPMS != null)
				{
					LeftPMS = pms.pairPMS;
				}
			}

			// A lone left PW530 sensor has no mode row, so the mode item and its border are
			// hidden.
			if ((LeftPMS != null) && (RightPMS == null) && (LeftPMS.PMSModel == PMS_MODEL.PW530))
			{
				CurrentMode.IsVisible = false;
				UnnecessaryBorder.IsVisible = false;
			}

			// The status is drawn once before subscribing, so the page shows the current state
			// without waiting for an event.
			UpateConnectionStatus();

			if (RightPMS != null)
			{
				// Each subscription here is removed in OnDisappearing, so repeated appearances
				// don't stack handlers.
				RightPMS.ChangeConnectionStateEvent += OnChangeConnectionStatus;
				deviceRightID.Text = RightPMS?.DeviceID;
				devRight.IsVisible = true;
			}
			if (LeftPMS != null)
			{
				LeftPMS.ChangeConnectionStateEvent  += OnChangeConnectionStatus;
				deviceLeftID.Text = LeftPMS?.DeviceID;
				devLeft.IsVisible = true;
			}
			// Built after sorting, so the bound data matches the left and right columns.
			this.BindingContext = new ViewModel.S006ViewModel(LeftPMS, RightPMS);
			boxLine.IsVisible = true;
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();

			if (RightPMS != null)
			{
				RightPMS.ChangeConnectionStateEvent -= OnChangeConnectionStatus;
			}
			if (LeftPMS != null)
			{
				LeftPMS.ChangeConnectionStateEvent -= OnChangeConnectionStatus;
			}
		}

		private void OnChangeConnectionStatus(object sender, PedallingMonitorSensorEventArgs e)
		{
			//UIスレッドで実行
			Xamarin.Forms.Device.BeginInvokeOnMainThread(() => 
			{
				// Connection events may be raised off the UI thread, and labels must be updated on
				// the main thread.
				UpateConnectionStatus();
			});
		}

		private void UpateConnectionStatus()
		{
			if (LeftPMS != null)
			{
				// A sensor in DFU mode shows the firmware error text instead of its model name.
				modelNumLeft.Text = IsDFUMode(LeftPMS) == true ?
					 Resource.AppResources.FirmwareError : LeftPMS.PMSModel.ToModelName(LeftPMS.SensorType);

				if (LeftPMS.GetConnectionStatus() == DEVICE_STATUS.CONNECTED)
				{
					leftIcon.Source = "p0511_icon.png";
					leftIcon.IsVisible = true;
					leftState.Text = Resource.AppResources.Connected;
					leftIndicator.IsVisible = false;
				}
				else
				{
					leftIcon.Source = "p0513_icon.png";
					// When not connected, IsConnect true means a connection is being attempted, so
					// the spinner and Searching are shown instead of the icon.
					if (LeftPMS.IsConnect == true)
					{
						leftIcon.IsVisible = false;
						leftState.Text = Resource.AppResources.Searching;
						leftIndicator.IsVisible = true;
					}
					else
					{
						leftIcon.IsVisible = true;
						leftState.Text = Resource.AppResources.Disconnected;
						leftIndicator.IsVisible = false;
					}
				}
			}

			if (RightPMS != null)
			{
				modelNumRight.Text = IsDFUMode(RightPMS) == true ?
					 Resource.AppResources.FirmwareError : RightPMS.PMSModel.ToModelName(RightPMS.SensorType);

				if (RightPMS.GetConnectionStatus() == DEVICE_STATUS.CONNECTED)
				{
					rightIcon.Source = "p0511_icon.png";
					rightIcon.IsVisible = true;
					rightState.Text = Resource.AppResources.Connected;
					rightIndicator.IsVisible = false;
				}
				else
				{
					rightIcon.Source = "p0513_icon.png";
					if (RightPMS.IsConnect == true)
					{
						rightIcon.IsVisible = false;
						rightState.Text = Resource.AppResources.Searching;
						rightIndicator.IsVisible = true;
					}
					else
					{
						rightIcon.IsVisible = true;
						rightState.Text = Resource.AppResources.Disconnected;
						rightIndicator.IsVisible = false;
					}
				}
			}
		}

		/// <summary>
		/// DFUモード中か
		/// </summary>
		/// <returns></returns>
		private bool IsDFUMode(PedallingMonitorSensor pms)
		{
			// DFU mode is inferred when services are initialized and the sensor is connected, but
			// no maintenance info comes back. The check runs on every status redraw, so the log
			// line repeats while the sensor stays in this state.
			bool isDFU = pms.HasCompletedInitializeServices == true &&
						 pms.GetConnectionStatus() == DEVICE_STATUS.CONNECTED &&
						 pms.GetMaintenanceInfo(true) == null;

			if (isDFU == true)
			{
				Common.DebugModeUtility.WriteDLog($"DFU mode[{pms.DeviceID}]", false);
			}

			return isDFU;
		}
	}
}
