/*
 * A wizard page that binds a C011ViewModel built from a continent code and forwards the appearing,
 * resume and disappearing calls to it. It also watches the cycle computer stored in the
 * application properties. When that device is not connected, the page shows an alert and then pops
 * itself. OnAppearing checks the connection once and then subscribes to connection-state changes,
 * and OnDisappearing unsubscribes.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using DeviceApp.Model;
using DeviceApp.Model.CycleComputer;
using DeviceApp.Resource;
using DeviceApp.View.Controls;
using DeviceApp.ViewModel;

using CacheDataProvider;

namespace DeviceApp.View {
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class C011 : CycleComputerWizardPage {


		/// <summary>
		/// The lifecycle overrides cast BindingContext back to C011ViewModel.
		/// </summary>
		public C011(string ContinentCode) {
			this.InitializeComponent();

			var view_model = new C011ViewModel(this.Navigation, ContinentCode);

			this.BindingContext = view_model;
		}


		protected override async void OnAppearing() {
			base.OnAppearing();


			// set disconnected event handler
			var cc = Xamarin.Forms.Application.Current.Properties[PropertiesKey.ConfigurationTargetCycleComputer] as DeviceApp.Model.CycleComputer.CycleComputer;

			// This check runs before the handler is attached, so a device that is already
			// disconnected is still caught.
			this.ViewCloseIfDisconnected();

			// The subscription below happens only after this await completes.
			await (this.BindingContext as C011ViewModel).OnAppearing();


			// 切断ハンドリング
			cc.ChangeConnectionStateEvent += this.ChangeConnectionStateCycleComputer;
		}

		public override void OnResume() {
			base.OnResume();

			( this.BindingContext as C011ViewModel ).OnResume();
		}

		private void ChangeConnectionStateCycleComputer(object sender, CycleComputerEventArgs e) {

			// Connection events are ignored while IsWizardRunningDelayedClear is set.
			if (WizardManage.IsWizardRunningDelayedClear) {
				return;
			}


			this.ViewCloseIfDisconnected();
		}

		private void ViewCloseIfDisconnected() {

			var cc = Xamarin.Forms.Application.Current.Properties[PropertiesKey.ConfigurationTargetCycleComputer] as DeviceApp.Model.CycleComputer.CycleComputer;
			var connection_status = cc.GetConnectionStatus();


			// Any status other than CONNECTED starts the close path.
			if (connection_status != CacheDataProvider.DEVICE_STATUS.CONNECTED) {
				// The alert and the pop are posted to the main thread, and the caller does not
				// wait for them.
				Device.BeginInvokeOnMainThread(async () => {

					// The alert text depends on whether a wizard is running.
					if (WizardManage.IsWizardRunning) {
						await this.DisplayAlert(
							string.Empty,
							AppResources.CA600DisconnectWizardEnds,
							AppResources.OK
						);

					} else {
						await this.DisplayAlert(
							string.Empty,
							AppResources.CycleComputerConnectionCut,
							AppResources.OK
						);
					}


					// The page is popped only after the user dismisses the alert.
					await NavigationU.SafePopModalAsync(this.Navigation, typeof(C011), true);


					return;
				});
			}
		}


		protected override void OnDisappearing() {
			base.OnDisappearing();


			// unset disconnected event handler
			var cc = Xamarin.Forms.Application.Current.Properties[PropertiesKey.ConfigurationTargetCycleComputer] as DeviceApp.Model.CycleComputer.CycleComputer;
			// This removes the handler added in OnAppearing, so a hidden page no longer reacts to
			// disconnects.
			cc.ChangeConnectionStateEvent -= this.ChangeConnectionStateCycleComputer;

			(this.BindingContext as C011ViewModel).OnDisappearing();
		}
	}
}
