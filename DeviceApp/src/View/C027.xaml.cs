/*
 * Collects a Wi-Fi password for the SSID handed to the constructor and, on OK, saves the SSID and
 * password in Application.Current.Properties before popping itself. When the page appears it
 * checks the configured cycle computer's BLE link and leaves at once if the link is down. Outside
 * a running wizard it also listens for connection changes. On a drop it alerts, then pops this
 * page along with the one beneath it.
 */
using System;
using System.Net.Sockets;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DeviceApp.Model.CycleComputer;
using Plugin.BLE.Abstractions;
using System.Threading.Tasks;
using System.Timers;
using DeviceApp.Model;
using System.Runtime.CompilerServices;
using Plugin.BLE.Abstractions.Exceptions;
using DeviceApp.Resource;

namespace DeviceApp.View
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    /// <summary>
    /// wifi password screen
    /// </summary>
	public partial class C027 : CycleComputerWizardPage
	{
        /// <summary>
        /// Decision writes both keys; Cancel writes neither, so values from an earlier OK stay in
        /// place.
        /// </summary>
        public const string PropertyKeyWifiAccessPointSSID = "KeyWifiAccessPointSSID";
        public const string PropertyKeyWifiAccessPointPassword = "KeyWifiAccessPointPassword";

        private string TargetApSSID { get; set; }

        public C027 (string SSID)
		{
			InitializeComponent ();

			// The password always starts empty, even if the page is built again for the same SSID.
			EntryInputPassword.Text = string.Empty;
            this.TargetApSSID = SSID;
            SsidEntry.Text = this.TargetApSSID;

            // The SSID is placed into the resource format string, so the message names the access
            // point.
            LabelGuideMessage.Value = string.Format(AppResources.C027MessageEnterPassword, TargetApSSID);
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            EntryInputPassword.Focus();


            // BLE連接確保
            var device = Application.Current.Properties[PropertiesKey.ConfigurationTargetCycleComputer] as CycleComputer;
            // Any status other than CONNECTED ends the page here, and no connection handler is
            // attached.
            if (device.GetConnectionStatus() != CacheDataProvider.DEVICE_STATUS.CONNECTED)
            {
                await DisplayAlert(string.Empty, AppResources.CycleComputerConnectionCut, AppResources.OK);
                await NavigationU.SafePopAsync(this.Navigation, typeof(C027), null, true);
                await NavigationU.SafePopAsync(this.Navigation, typeof(C026), null, true);
                return;
            }


            // OnDisappearing detaches the handler under the same check, so the two calls pair up
            // only while IsWizardRunning keeps its value.
            if (!WizardManage.IsWizardRunning)
            {
                device.ChangeConnectionStateEvent += ChangeConnectionStateCycleComputer;
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            var device = Application.Current.Properties[PropertiesKey.ConfigurationTargetCycleComputer] as CycleComputer;
            if (!WizardManage.IsWizardRunning)
            {
                device.ChangeConnectionStateEvent -= ChangeConnectionStateCycleComputer;
            }
        }

        /// <summary>
        /// Event handler called when the device connection state changes
        /// </summary>
        /// <param name="sender">cycle compute value</param>
        /// <param name="e">data</param>
        void ChangeConnectionStateCycleComputer(object sender, CycleComputerEventArgs e)
        {
            // Connection changes are ignored while this flag is set.
            if (WizardManage.IsWizardRunningDelayedClear)
                return;

            if (e.State != CacheDataProvider.DEVICE_STATUS.CONNECTED)
            {
                // The event can be raised off the UI thread, so the alert and navigation are
                // marshalled to the main thread.
                Device.BeginInvokeOnMainThread(async () =>
                {

                    await DisplayAlert(string.Empty, AppResources.CycleComputerConnectionCut, AppResources.OK);

                    // The flag is set before the pop below starts.
                    C026.SuppressMessage = true;
                    await NavigationU.SafePopAsync(this.Navigation, typeof(C027), async() =>
                    {
                        // この画面の下に表示されていた、ウィザード先頭画面を表示
                        Navigation.RemovePage(Navigation.NavigationStack[Navigation.NavigationStack.Count - 2]);
                        await Task.CompletedTask;
                    }, true);


                });
            }
        }


        /// <summary>
        /// [ok] press processing
        /// </summary>
        /// <param name="sender">press target button</param>
        /// <param name="e">event data</param>
        private async void Decision(object sender, EventArgs e)
        {

            // The entry text is stored as typed, so an empty password is saved as an empty string.
            Application.Current.Properties[PropertyKeyWifiAccessPointSSID] = TargetApSSID;
            Application.Current.Properties[PropertyKeyWifiAccessPointPassword] = EntryInputPassword.Text;


            await NavigationU.SafePopAsync(this.Navigation, typeof(C027), null, true);
        }

        /// <summary>
        /// [Cancel] press processing
        /// </summary>
        /// <param name="sender">press target button</param>
        /// <param name="e">event data</param>
        private async void Cancel(object sender, EventArgs e)
        {
            // Leaves without touching the stored SSID or password.
            await NavigationU.SafePopAsync(this.Navigation, typeof(C027), null, true);
        }
	}
}
