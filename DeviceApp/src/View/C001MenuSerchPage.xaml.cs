/*
 * Lets the user search cycle-computer menu items by text and opens the screen for the tapped
 * result. Each text change rebuilds the list bound as BindingContext from
 * CycleComputerMenuSearcher.Search. A tap then passes three gates in order: device-state
 * restrictions, a firmware-version check that can redirect to screen "C016", and a gear-model
 * check. Only after all three does CreateDestScreen map the result's ScreenId to a page and push
 * it. The cycleComputer given to the constructor supplies the device status, the versions and the
 * bike configs for all of these steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CacheDataProvider;
using DeviceApp.Model;
using DeviceApp.Model.BLE.CycleComputer.Data;
using DeviceApp.Resource;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DeviceApp.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class C001MenuSerchPage : ControlAppContentPage
    {
        /// <summary>
        /// Device model given to the constructor; the status read, version checks and bike configs
        /// all come from it.
        /// </summary>
        DeviceApp.Model.CycleComputer.CycleComputer cycleComputer;

		public C001MenuSerchPage(DeviceApp.Model.CycleComputer.CycleComputer c)
        {
            InitializeComponent();
            cycleComputer = c;
            // The back button is hidden, so the Close toolbar item and the search bar losing focus
            // are the ways off this page.
            Xamarin.Forms.NavigationPage.SetHasBackButton(this, false);

            ToolbarItem close1 = new ToolbarItem()
            {
                Text = AppResources.Close,
                Priority = 1
            };
            // Close pops the page as a modal, while SearchBar_Unfocused pops it from the ordinary
            // navigation stack.
            close1.Clicked += async (s, e) => await NavigationU.SafePopModalAsync(this.Navigation, typeof(C001MenuSerchPage), true);
            this.ToolbarItems.Insert(0,close1);

            // Read runs once for each new page, before the user can type into the search bar and
            // trigger Search.
            CycleComputerMenuSearcher.Read();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Keyboard setup and focus run on the main thread after a 250 ms wait, not directly
            // inside OnAppearing.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await Task.Delay(250);
                searchBar.Keyboard = Keyboard.Plain;
                searchBar.Focus();
            });
        }


        /// <summary>
        /// Returns (allowed, message), where message is empty when allowed. The checks run in a
        /// fixed order: disconnected, then logging, then downloading. The first restriction that
        /// matches decides the message.
        /// </summary>
        async Task<(bool, string)> CheckCannotUseInXXAsync(MenuSearchResult result)
        {
            // A result with no restriction flags returns at once, without reading device status.
            if (!result.CannotUseInDisconnect && !result.CannotUseInDownloading && !result.CannotUseInLogging)
            {
                return (true, "");
            }

            // A null status means disconnected. With CannotUseInDisconnect false, a null status
            // passes every later check.
            StatusData deviceStatus = await cycleComputer.ReadDeviceStatusAsync();
            if (result.CannotUseInDisconnect && deviceStatus == null)
            {
                return (false, AppResources.CycleComputerConnectionCut);
            }
            if (result.CannotUseInLogging && deviceStatus != null && deviceStatus.IsLogging)
            {
                return (false, AppResources.CannotChangeInLogging);
            }
            // Only firmware and map downloads block. Any other DownloadingStatus falls through and
            // returns allowed.
            if (result.CannotUseInDownloading && deviceStatus != null)
            {
                if (deviceStatus.DownloadingStatus == DOWNLOADING_STATUS.FIRMWARE_DOWNLOADING)
                {
                    return (false, AppResources.C001FwDownloading);
                }
                if (deviceStatus.DownloadingStatus == DOWNLOADING_STATUS.MAP_DOWNLOADING)
                {
                    return (false, AppResources.C001MapDownloading);
                }
            }
            return (true, "");
        }

        /// <summary>
        /// True when the screen needs newer device firmware or protocol than the connected unit
        /// has. Screen ids not listed return false.
        /// </summary>
        bool NeedsFirmwareUpdate(MenuSearchResult result)
        {
            switch (result.ScreenId)
            {
                case "C002":
                    return cycleComputer.HasOlderdProtocolVersionThan(Properties.ProtocolVersionProperties.AutoCuePointAvailableProtocolVersion);
                case "C005":
                    // Only "C005" also requires a live connection. The other version checks read
                    // FirmwareVersion whatever the connection state.
                    return cycleComputer.IsConnected && FirmwareVersionChecker.IsOlder(cycleComputer.Value.FirmwareVersion, FirmwareVersionChecker.CA600Version.V_20190528_03);
                case "C006":
                case "C057":
                    return FirmwareVersionChecker.IsOlder(cycleComputer.Value.FirmwareVersion, FirmwareVersionChecker.CA600Version.V_20190131_03);
                case "C044":
                case "C045ChainRing":
                case "C045Sprocket":
                    return FirmwareVersionChecker.IsOlder(cycleComputer.Value.FirmwareVersion, FirmwareVersionChecker.CA600Version.V_20190320_03);
                case "C060":
                case "C061":
                    return cycleComputer.HasOlderdProtocolVersionThan(Properties.ProtocolVersionProperties.VirtualSettingAvailableProtocolVersion);
            }

            return false;
        }

        /// <summary>
        /// Builds a label such as "11-speed" from the gear count, or "11-speed(single)" when
        /// ChainOuter is 0. The label is computed for every result, but only the two C045 screens
        /// compare it against GearsDefinitionData.Models. An unlisted label there means the app
        /// cannot edit that gear setup.
        /// </summary>
        bool IsUnknownGearModel(MenuSearchResult result)
        {
            int gearModel = this.cycleComputer.CreateCurrentBike().CreateGearConfig().Value.GearModel;
            string currentGearModel = (this.cycleComputer.CreateCurrentBike().CreateChainRingConfig().Value.ChainOuter == 0) ?
                string.Format("{0}-speed(single)", gearModel) :
                string.Format("{0}-speed", gearModel);

            var gearsDifinitionData = new ViewModel.GearsDefinitionData();
            switch (result.ScreenId)
            {
                case "C045ChainRing":
                case "C045Sprocket":
                    if (!gearsDifinitionData.Models.Contains(currentGearModel))
                    {
                        return true;
                    }
                    break;
            }
            return false;
        }

        /// <summary>
        /// Gate order matters. A firmware redirect swaps ScreenId to "C016", so IsUnknownGearModel
        /// then sees "C016" and never blocks the redirected tap.
        /// </summary>
        private async void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            var eventData = (MenuSearchResult)e.Item;

            var can = await CheckCannotUseInXXAsync(eventData);
            if (!can.Item1)
            {
                // This restriction alert is shown on Application.Current.MainPage. The gear-model
                // alert below uses this page's own DisplayAlert.
                await Application.Current.MainPage.DisplayAlert("", can.Item2, AppResources.OK);
                return;
            }

            if (NeedsFirmwareUpdate(eventData))
            {
                var confirm = await Application.Current.MainPage.DisplayAlert("", AppResources.C001FwUpdateRequired, AppResources.OK, AppResources.Cancel);
                if (!confirm)
                {
                    return;
                }
                // The redirected result keeps ItemName and Breadcrumbs, so JumpTo later receives
                // the original item name on the "C016" page.
                eventData = new MenuSearchResult("C016", eventData.ItemName, eventData.Breadcrumbs);
            }

            if (IsUnknownGearModel(eventData))
            {
                await DisplayAlert(string.Empty, AppResources.AppUpdateRequired, AppResources.OK);
                return;
            }

            ContentPage dest = CreateDestScreen(eventData);
            // Ids that CreateDestScreen does not map produce no navigation and no message.
            if (dest == null)
            {
                return;
            }
            await NavigationU.SafePushAsync(this.Navigation, dest, true);
        }

        /// <summary>
        /// Maps ScreenId to a new page instance; only some constructors take the device or a
        /// current-bike config. Ids with no case, including an empty one, leave dest null, and the
        /// method returns null.
        /// </summary>
        ContentPage CreateDestScreen(MenuSearchResult result)
        {
            ControlAppContentPage dest = null;
            switch (result.ScreenId)
            {
				case "C002":
					dest = new C002();
					break;
				case "C003":
					dest = new C003(false);
					break;
                case "C005":
                    dest = new C005(this.cycleComputer);
                    break;
                case "C006":
                    dest = new C006();
                    break;
				case "C010":
					dest = new C010();
					break;
				case "C014":
					dest = new C014();
					break;
				case "C015":
					dest = new C015();
					break;
				case "C016":
					dest = new C016();
					break;
				case "C017":
                    dest = new C017();
					break;
				case "C020":
					dest = new C020();
					break;
				case "C026":
					dest = new C026(false, null);
					break;
                case "C040":
                    dest = new C040();
                    break;
				case "C042":
					dest = new C042(this.cycleComputer.CreateCurrentBike());
					break;
				case "C043":
					dest = new C043(this.cycleComputer.CreateCurrentBike());
					break;
                case "C044":
                    dest = new C044();
                    break;
                case "C045ChainRing":
                    dest = new C045ChainRing(this.cycleComputer.CreateCurrentBike().CreateChainRingConfig());
                    break;
                case "C045Sprocket":
                    dest = new C045Sprocket(this.cycleComputer.CreateCurrentBike().CreateGearConfig());
                    break;
				case "C046":
                    dest = new C046();
                    break;
				case "C047":
					dest = new C047();
					break;
				case "C048":
					dest = new C048();
					break;
				case "C049":
					dest = new C049();
					break;
				case "C050":
                    dest = new C050();
                    break;
				case "C051":
					dest = new C051();
					break;
                case "C052":
                    dest = new C052();
                    break;
				case "C053":
					dest = new C053();
					break;
				case "C054":
					dest = new C054();
					break;
				case "C055":
                    dest = new C055();
                    break;
				case "C056":
                    dest = new C056();
                    break;
				case "C057":
                    dest = new C057();
                    break;
                case "C060":
                    dest = new C060();
                    break;
                case "C061":
                    dest = new C061();
                    break;
            }

            if (dest == null)
            {
                return null;
            }

            // JumpTo's return value replaces dest, and it receives the tapped item name.
            dest = dest.JumpTo(result.ItemName);
            return dest;
        }

        /// <summary>
        /// Leaving the search bar pops this page off the navigation stack.
        /// </summary>
        async void SearchBar_Unfocused(object sender, EventArgs e)
        {
            await NavigationU.SafePopAsync(this.Navigation, typeof(C001MenuSerchPage), null, true);
        }

        /// <summary>
        /// Empty text sets BindingContext to null, which clears the list. Otherwise the list holds
        /// the matches, or a single "not found" row with an empty ScreenId.
        /// </summary>
        void SearchBar_TextChanged(object sender, EventArgs e)
        {
            List<MenuSearchResult> results = null;
            if (this.searchBar.Text != string.Empty)
            {
                results = CycleComputerMenuSearcher.Search(this.searchBar.Text);
                if (!results.Any())
                {
                    results.Add(new MenuSearchResult(string.Empty, AppResources.C039DidntFindResults, string.Empty));
                }

                // Once the text is non-empty, the list already holds at least one row, so on
                // Android the extra "Dummy" row with an empty ScreenId is always appended.
                if (Device.RuntimePlatform == Device.Android && results.Any())
                {
                    results.Add(new MenuSearchResult(string.Empty, "Dummy", string.Empty));
                }
            }

            this.BindingContext = results;
        }
	}
}
